/*
 * Gives the partial Form1 static helpers, each taking arguments typed as object, casting them to a
 * concrete type (RegistryValues, RegistryKey, ListView, ComboBox, SQLite, BatchItem and others)
 * and making one call or property access. Callers hold settings, registry keys and controls as
 * object and reach them only through these methods, so a wrong runtime type shows up here as an
 * InvalidCastException. A null of the right kind passes the cast and then fails at the member
 * access. The helpers keep no state of their own; any order between them, such as opening a
 * registry key before reading it, is up to the caller. ComboBoxItem pairs a display text with a
 * value for combo boxes.
 */
using LiveCharts;
using LiveCharts.Wpf;
using Microsoft.Win32;
using Newtonsoft.Json;
using MbxMigLib;
using SIDCloner;
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.ServiceProcess;
using System.Timers;
using System.Windows.Forms;

namespace MbxMigConf
{
    //Custom classes to be used for several functionalities
    public class ComboBoxItem
    {
        /// <summary>
        /// Label shown in the list, because ToString returns it.
        /// </summary>
        public string Text { get; set; }
        /// <summary>
        /// Payload kept with the label; SetComboBoxItemValue only ever stores strings here, even
        /// though the type is object.
        /// </summary>
        public Object Value { get; set; }
        /// <summary>
        /// Extra data kept with the entry, such as the row number of an accepted domain.
        /// </summary>
        public object Tag { get; set; }
        /// <summary>
        /// A ComboBox with no DisplayMember shows each entry's ToString, so overriding it makes the
        /// list show Text rather than the type name.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
    }
    public partial class Form1 : Form
    {
        //Encrypt password 
        internal static string Encrypt(string plainText, String key)
        {
            // Both arguments are boxed and cast back to string unchanged, so CryptoHelper gets
            // exactly the caller's text and key; Decrypt reverses it only when given the same key.
            object text = plainText;
            object secret = key;
            return CryptoHelper.Encrypt((string)text, (string)secret);
        }

        /// <summary>
        /// Constant result, so a caller that needs a bool from a method call always gets true.
        /// </summary>
        internal static bool ReturnTrue()
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Constant result; the counterpart of ReturnTrue that always yields false.
        /// </summary>
        internal static bool ReturnFalse()
        {
            bool result = false;
            return result;
        }
        //Decrypt password
        internal static string Decrypt(string cipherText, String key)
        {
            // Mirror of Encrypt; the key must match the one used to encrypt, and any failure
            // raised by CryptoHelper reaches the caller unchanged.
            object text = cipherText;
            object secret = key;
            return CryptoHelper.Decrypt((string)text, (string)secret);
        }

        /// <summary>
        /// Calls an external static routine with no arguments and no result; whatever it throws
        /// goes straight to the caller.
        /// </summary>
        internal static void RunStartupCheck()
        {
            RjLZDnUApRo8lJuD7GM.I918M4UUEctlvDXeBhM.U0URySez19R6a();
        }

        /// <summary>
        /// Turns the form's maximize button on or off; the form is cast from object, so a non-Form
        /// argument throws here.
        /// </summary>
        internal static void SetMaximizeButton(Form form, bool enabled)
        {
            object target = form;
            bool value = enabled;
            ((Form)target).MaximizeBox = value;
        }

        /// <summary>
        /// The int id is boxed and unboxed unchanged before it reaches the external lookup, and the
        /// string that lookup returns is passed back as it is.
        /// </summary>
        internal static string DecodeString(int id)
        {
            object value = id;
            return LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom((int)value);
        }
        //utility function to notify user
        internal static void NotifyUserMessage(object parent, string message, bool error, bool trayIcon, string details)
        {
            // The owner must really be a Parent, since NotifyMe is called on the cast result; the
            // message flags and details are passed through unchanged.
            object owner = parent;
            object text = message;
            bool isError = error;
            bool showInTray = trayIcon;
            object extra = details;
            ((Parent)owner).NotifyMe((string)text, isError, showInTray, (string)extra);
        }

        internal static int GetSelectedIndex(object control)
        {
            // Returns -1 when nothing is selected, so callers must check for it before using the
            // value as an index.
            return ((ListControl)control).SelectedIndex;
        }

        internal static object GetInstallationPath(object values)
        {
            return ((RegistryValues)values).InstallationPath;
        }

        internal static object GetLogType(object values)
        {
            return ((RegistryValues)values).LogType;
        }

        internal static object GetLogPath(object values)
        {
            return ((RegistryValues)values).LogPath;
        }

        internal static object GetSelectedItem(object comboBox)
        {
            return ((ComboBox)comboBox).SelectedItem;
        }

        /// <summary>
        /// Asks the SQLite wrapper whether the named item is updated; the name must be a string or
        /// the cast throws.
        /// </summary>
        internal static bool IsDatabaseUpdated(object database, object name)
        {
            return ((SQLite)database).IsUpdated((string)name);
        }

        internal static object GetSelectedIndices(object listView)
        {
            return ((ListView)listView).SelectedIndices;
        }

        /// <summary>
        /// Position counts within the selection, not within the list: with rows 2 and 5 selected,
        /// position 0 gives 2 and position 1 gives 5. A position past the selection throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static int GetSelectedIndexAt(object indices, int position)
        {
            return ((ListView.SelectedIndexCollection)indices)[position];
        }

        internal static object GetControlText(object control)
        {
            return ((Control)control).Text;
        }

        internal static object GetSelectedItems(object listView)
        {
            return ((ListView)listView).SelectedItems;
        }

        /// <summary>
        /// Same indexing rule as GetSelectedIndexAt, but returns the selected ListViewItem itself.
        /// </summary>
        internal static object GetSelectedItemAt(object items, int position)
        {
            return ((ListView.SelectedListViewItemCollection)items)[position];
        }

        internal static object GetSubItems(object item)
        {
            return ((ListViewItem)item).SubItems;
        }

        internal static object GetSubItemAt(object subItems, int position)
        {
            // Position 0 is the item's own first column and later positions are the further
            // columns; an out-of-range position throws.
            return ((ListViewItem.ListViewSubItemCollection)subItems)[position];
        }

        internal static object GetSubItemText(object subItem)
        {
            return ((ListViewItem.ListViewSubItem)subItem).Text;
        }

        /// <summary>
        /// Uses string == on the cast values, so text is compared by content, two nulls count as
        /// equal, and a non-string argument throws InvalidCastException.
        /// </summary>
        internal static bool StringEquals(object first, object second)
        {
            return (string)first == (string)second;
        }

        internal static void CloseDatabase(object database)
        {
            ((SQLite)database).Close();
        }

        /// <summary>
        /// OpenSubKey gives null when the subkey doesn't exist, so callers must check the result
        /// before passing it on. This overload opens the key read-only.
        /// </summary>
        internal static object OpenRegistrySubKey(object key, object name)
        {
            return ((RegistryKey)key).OpenSubKey((string)name);
        }

        internal static object GetRegistryValue(object key, object name)
        {
            // Returns null when the value is missing; the result is whatever registry type was
            // stored, so later casts depend on the stored kind.
            return ((RegistryKey)key).GetValue((string)name);
        }

        internal static void SetReleaseDate(object values, object value)
        {
            ((RegistryValues)values).ReleaseDate = (string)value;
        }

        internal static void SetGuid(object values, object value)
        {
            ((RegistryValues)values).GUID = (string)value;
        }

        internal static void SetLogPath(object values, object value)
        {
            ((RegistryValues)values).LogPath = (string)value;
        }

        internal static void SetLogType(object values, object value)
        {
            ((RegistryValues)values).LogType = (string)value;
        }

        internal static void SetInstallationPath(object values, object value)
        {
            ((RegistryValues)values).InstallationPath = (string)value;
        }

        internal static object GetGuid(object values)
        {
            return ((RegistryValues)values).GUID;
        }

        /// <summary>
        /// Writable overload; a key opened with writable false cannot take SetRegistryValue, which
        /// throws on a read-only key.
        /// </summary>
        internal static object OpenRegistrySubKey(object key, object name, bool writable)
        {
            return ((RegistryKey)key).OpenSubKey((string)name, writable);
        }

        /// <summary>
        /// Creates a fresh random Guid on each call, so two calls never share a value by design.
        /// </summary>
        internal static Guid CreateGuid()
        {
            return Guid.NewGuid();
        }

        /// <summary>
        /// The value is stored as its runtime type, so a string and an int produce different
        /// registry value kinds.
        /// </summary>
        internal static void SetRegistryValue(object key, object name, object value)
        {
            ((RegistryKey)key).SetValue((string)name, value);
        }

        internal static object GetMachineName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// Returns the DNS host name, which can differ from GetMachineName's NetBIOS name in length
        /// and case.
        /// </summary>
        internal static object GetHostName()
        {
            return Dns.GetHostName();
        }

        internal static object GetHostAddresses(object hostName)
        {
            // Resolves the name through DNS and may return several addresses (IPv4 and IPv6);
            // failure to resolve throws a SocketException.
            return Dns.GetHostAddresses((string)hostName);
        }

        internal static bool MoveNext(object enumerator)
        {
            // Used with DisposeObject for manual enumeration: call MoveNext until it returns
            // false, then dispose the enumerator.
            return ((System.Collections.IEnumerator)enumerator).MoveNext();
        }

        internal static void DisposeObject(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }

        internal static Type GetTypeFromClsid(Guid clsid)
        {
            // Maps a COM class id to a Type; CreateInstance then activates it, and activation
            // throws if the class can't be created.
            return System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(clsid);
        }

        internal static object CreateInstance(Type type)
        {
            return Activator.CreateInstance(type);
        }

        internal static object FormatString(object format, object first, object second)
        {
            // Fills {0} and {1} in the format with the two values: format "{0}-{1}" with "a" and
            // "b" gives "a-b". A format asking for {2} throws FormatException.
            return string.Format((string)format, first, second);
        }

        internal static bool ToBoolean(short value)
        {
            // Any nonzero short gives true and only 0 gives false, so 1 and -1 both read as true.
            return Convert.ToBoolean(value);
        }

        internal static void CloseRegistryKey(object key)
        {
            ((RegistryKey)key).Close();
        }

        internal static int ToInt32(object value)
        {
            // Convert.ToInt32 on object gives 0 for null, converts boxed numbers, and parses
            // strings, so a registry value stored as text or as a number both work.
            return Convert.ToInt32(value);
        }

        internal static void SetSourceServerType(object values, int value)
        {
            ((RegistryValues)values).SourceServerType = value;
        }

        internal static void SetSourceMfa(object values, int value)
        {
            ((RegistryValues)values).SourceMFA = value;
        }

        internal static void SetSourceDc(object values, object value)
        {
            ((RegistryValues)values).SourceDC = (string)value;
        }

        internal static void SetSourceDcAdmin(object values, object value)
        {
            ((RegistryValues)values).SourceDCadmin = (string)value;
        }

        internal static object GetSourceDcAdmin(object values)
        {
            return ((RegistryValues)values).SourceDCadmin;
        }

        /// <summary>
        /// Forwards to Encrypt after casting both arguments to string; the first is the text and
        /// the second the key.
        /// </summary>
        internal static object CallHelper(object first, object second)
        {
            return Encrypt((string)first, (string)second);
        }

        internal static void SetSourceDcAdminPassword(object values, object value)
        {
            ((RegistryValues)values).SourceDCadminPwd = (string)value;
        }

        internal static void SetSourceExchange(object values, object value)
        {
            ((RegistryValues)values).SourceExchange = (string)value;
        }

        internal static void SetSourceCredentialsSame(object values, int value)
        {
            ((RegistryValues)values).SourceCredentialsSame = value;
        }

        internal static void SetMigrateSid(object values, int value)
        {
            ((RegistryValues)values).MigrateSID = value;
        }

        internal static void SetSourceExchangeAdmin(object values, object value)
        {
            ((RegistryValues)values).SourceExchangeAdmin = (string)value;
        }

        internal static object GetSourceExchangeAdmin(object values)
        {
            return ((RegistryValues)values).SourceExchangeAdmin;
        }

        internal static void SetSourceExchangeAdminPassword(object values, object value)
        {
            ((RegistryValues)values).SourceExchangeAdminPwd = (string)value;
        }

        internal static void SetSourceHostName(object values, object value)
        {
            ((RegistryValues)values).SourceHostName = (string)value;
        }

        internal static void SetSourceDomain(object values, object value)
        {
            ((RegistryValues)values).SourceDomain = (string)value;
        }

        internal static void SetSourceSmtp(object values, object value)
        {
            ((RegistryValues)values).SourceSMTP = (string)value;
        }

        /// <summary>
        /// Returns the stored int directly, unlike most getters here, which return object.
        /// </summary>
        internal static int GetSourceServerType(object values)
        {
            return ((RegistryValues)values).SourceServerType;
        }

        internal static object GetSourceHostName(object values)
        {
            return ((RegistryValues)values).SourceHostName;
        }

        internal static object GetSourceDomain(object values)
        {
            return ((RegistryValues)values).SourceDomain;
        }

        internal static void DisposeOperations(object operations)
        {
            ((MbxMigOperations)operations).Dispose();
        }

        internal static void SetTargetServerType(object values, int value)
        {
            ((RegistryValues)values).TargetServerType = value;
        }

        internal static void SetTargetMfa(object values, int value)
        {
            ((RegistryValues)values).TargetMFA = value;
        }

        internal static void SetTargetDc(object values, object value)
        {
            ((RegistryValues)values).TargetDC = (string)value;
        }

        internal static void SetTargetDcAdmin(object values, object value)
        {
            ((RegistryValues)values).TargetDCadmin = (string)value;
        }

        internal static object GetTargetDcAdmin(object values)
        {
            return ((RegistryValues)values).TargetDCadmin;
        }

        internal static void SetTargetDcAdminPassword(object values, object value)
        {
            ((RegistryValues)values).TargetDCadminPwd = (string)value;
        }

        internal static void SetTargetExchange(object values, object value)
        {
            ((RegistryValues)values).TargetExchange = (string)value;
        }

        internal static void SetTargetCredentialsSame(object values, int value)
        {
            ((RegistryValues)values).TargetCredentialsSame = value;
        }

        internal static void SetTargetExchangeAdmin(object values, object value)
        {
            ((RegistryValues)values).TargetExchangeAdmin = (string)value;
        }

        internal static object GetTargetExchangeAdmin(object values)
        {
            return ((RegistryValues)values).TargetExchangeAdmin;
        }

        internal static void SetTargetExchangeAdminPassword(object values, object value)
        {
            ((RegistryValues)values).TargetExchangeAdminPwd = (string)value;
        }

        internal static void SetTargetPes(object values, object value)
        {
            ((RegistryValues)values).TargetPES = (string)value;
        }

        internal static void SetTargetAdmtExe(object values, object value)
        {
            ((RegistryValues)values).TargetADMTexe = (string)value;
        }

        internal static void SetTargetHostName(object values, object value)
        {
            ((RegistryValues)values).TargetHostName = (string)value;
        }

        internal static void SetTargetDomain(object values, object value)
        {
            ((RegistryValues)values).TargetDomain = (string)value;
        }

        internal static void SetTargetSmtp(object values, object value)
        {
            ((RegistryValues)values).TargetSMTP = (string)value;
        }

        internal static int GetTargetServerType(object values)
        {
            return ((RegistryValues)values).TargetServerType;
        }

        internal static object GetTargetHostName(object values)
        {
            return ((RegistryValues)values).TargetHostName;
        }

        internal static object GetTargetDomain(object values)
        {
            return ((RegistryValues)values).TargetDomain;
        }

        /// <summary>
        /// Exact negation of StringEquals, with the same by-content comparison and the same null
        /// handling.
        /// </summary>
        internal static bool StringNotEquals(object first, object second)
        {
            return (string)first != (string)second;
        }

        internal static object GetListViewItems(object listView)
        {
            return ((ListView)listView).Items;
        }

        internal static void ClearListViewItems(object items)
        {
            ((ListView.ListViewItemCollection)items).Clear();
        }

        internal static object GetTopItem(object listView)
        {
            // Returns the first visible row; with an empty list it can be null, so callers must
            // check before using it.
            return ((ListView)listView).TopItem;
        }

        internal static int ParseInt32(object text)
        {
            // Parses text as an int; null gives 0, and text such as "12a" throws FormatException.
            return Convert.ToInt32((string)text);
        }

        internal static int GetListViewItemCount(object items)
        {
            return ((ListView.ListViewItemCollection)items).Count;
        }

        internal static void SetItemTag(object item, object tag)
        {
            ((ListViewItem)item).Tag = tag;
        }

        internal static object AddListViewItem(object items, object item)
        {
            // Returns the ListViewItem that was added, so the caller can set its Tag or select it
            // afterwards.
            return ((ListView.ListViewItemCollection)items).Add((ListViewItem)item);
        }

        internal static object GetBatchName(object batch)
        {
            return ((BatchItem)batch).BatchName;
        }

        internal static object GetBatchStatus(object batch)
        {
            return ((BatchItem)batch).Status;
        }

        internal static object GetBatchEndpoint(object batch)
        {
            return ((BatchItem)batch).Endpoint;
        }

        internal static int GetBatchTotal(object batch)
        {
            return ((BatchItem)batch).Total;
        }

        internal static int GetBatchSynced(object batch)
        {
            return ((BatchItem)batch).Synced;
        }

        internal static int GetBatchFinalized(object batch)
        {
            return ((BatchItem)batch).Finalized;
        }

        internal static int GetBatchFailed(object batch)
        {
            return ((BatchItem)batch).Failed;
        }

        /// <summary>
        /// The collection must really be a List of BatchItem; any other list type fails the cast.
        /// </summary>
        internal static int GetBatchCount(object batches)
        {
            return ((List<BatchItem>)batches).Count;
        }

        internal static object GetListViewItemAt(object items, int position)
        {
            return ((ListView.ListViewItemCollection)items)[position];
        }

        internal static void SetItemSelected(object item, bool selected)
        {
            ((ListViewItem)item).Selected = selected;
        }

        internal static void SelectControl(object control)
        {
            ((Control)control).Select();
        }

        /// <summary>
        /// Scrolls the list so the row at that position comes into view; an out-of-range position
        /// throws.
        /// </summary>
        internal static void EnsureItemVisible(object listView, int position)
        {
            ((ListView)listView).EnsureVisible(position);
        }

        /// <summary>
        /// Setting -1 clears the selection; any value below -1 or at least the item count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static void SetSelectedIndex(object control, int position)
        {
            ((ListControl)control).SelectedIndex = position;
        }

        internal static object GetComboBoxItems(object comboBox)
        {
            return ((ComboBox)comboBox).Items;
        }

        internal static void ClearComboBoxItems(object items)
        {
            ((ComboBox.ObjectCollection)items).Clear();
        }

        internal static void SetComboBoxItemText(object item, object text)
        {
            ((ComboBoxItem)item).Text = (string)text;
        }

        /// <summary>
        /// Casts to string before storing, so a non-string value throws here rather than being kept
        /// as object.
        /// </summary>
        internal static void SetComboBoxItemValue(object item, object value)
        {
            ((ComboBoxItem)item).Value = (string)value;
        }

        internal static int AddComboBoxItem(object items, object item)
        {
            // Returns the position the item got in the list, which a caller can pass to
            // SetSelectedIndex.
            return ((ComboBox.ObjectCollection)items).Add(item);
        }

        internal static object GetRootOu(object domain)
        {
            return ((AcceptedDomainItem)domain).RootOU;
        }

        internal static int IndexOfChar(object text, char value)
        {
            // Returns the position of the first match, or -1 when the character is absent: "a\b"
            // searched for '\' gives 1.
            return ((string)text).IndexOf(value);
        }
    }
}
