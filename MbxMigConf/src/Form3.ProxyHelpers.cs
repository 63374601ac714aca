/*
 * Holds Form3 state fields used across the partial class, plus static helpers that each take
 * untyped object arguments. Each helper casts them to a concrete Windows Forms, Newtonsoft.Json or
 * MbxMigLib type and performs one property read, property write or method call. Because parameters
 * are object, type checks happen at run time. A wrong type throws InvalidCastException at the
 * cast, and a null target throws NullReferenceException at the member access, while null string
 * arguments are passed on unchanged. The helpers keep no state and never call one another, so
 * callers chain them, for example fetching a ComboBox's Items collection with GetComboBoxItems and
 * handing it to AddComboBoxItem or GetComboBoxItemCount.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;
using System.Security.Principal;
using System.DirectoryServices;
using System.Linq;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using System.Security.Cryptography.X509Certificates;
using System.Diagnostics.Eventing.Reader;
using System.IO.Pipes;

namespace MbxMigConf
{
    public partial class Form3 : Form
    {
        /// <summary>
        /// Plain ints; IntToBoolean below maps any nonzero value to true, so an int read through
        /// GetSourceMFA or GetTargetMFA can be tested as a flag.
        /// </summary>
        int currentSourceMFA = 0;
        int currentTargetMFA = 0;

        /// <summary>
        /// Instance fields shared by the other parts of Form3; the static helpers here never read
        /// or write them.
        /// </summary>
        string selectedTenant;
        string selectedTenantLicense;
        private Color _mouseDownBackColor;
        private Color _mouseOverBackColor;
        /// <summary>
        /// Starts at 30 and is only changed by code elsewhere in the class.
        /// </summary>
        int trialDays = 30;
        int DevRemainingDays;
        bool devTrial = false;
        string logHeader;
        /// <summary>
        /// Initialized to an empty list so a count taken before it is filled reads 0 rather than
        /// throwing.
        /// </summary>
        List<MbxMigLib.DatabaseItem> databaseItems = new List<MbxMigLib.DatabaseItem>();
        string selectedSource;
        string selectedTarget;
        bool error = false;

        /// <summary>
        /// Accepts any object but works only on a Control; a ComboBox, ListView or Form all
        /// qualify.
        /// </summary>
        internal static void SetControlEnabled(object control, bool enabled)
        {
            ((Control)control).Enabled = enabled;
        }

        internal static void SetControlVisible(object control, bool visible)
        {
            ((Control)control).Visible = visible;
        }

        internal static void SetControlSize(object control, Size size)
        {
            ((Control)control).Size = size;
        }

        /// <summary>
        /// The text is cast to string, so a non-string value throws InvalidCastException instead of
        /// being converted with ToString.
        /// </summary>
        internal static void SetControlText(object control, object text)
        {
            ((Control)control).Text = (string)text;
        }

        /// <summary>
        /// Reads an int property, so the result is returned by value with no boxing.
        /// </summary>
        internal static int GetTargetServerType(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).TargetServerType;
        }

        internal static void SetControlFont(object control, object font)
        {
            ((Control)control).Font = (Font)font;
        }

        /// <summary>
        /// Assigning Parent moves the control into the parent's Controls collection and removes it
        /// from its previous container.
        /// </summary>
        internal static void SetControlParent(object control, object parent)
        {
            ((Control)control).Parent = (Control)parent;
        }

        /// <summary>
        /// Changes only z-order among sibling controls, so the control then draws above overlapping
        /// siblings in the same parent.
        /// </summary>
        internal static void BringControlToFront(object control)
        {
            ((Control)control).BringToFront();
        }

        /// <summary>
        /// Location is a Point struct, so the caller gets a copy; changing it has no effect until
        /// passed back through SetControlLocation.
        /// </summary>
        internal static Point GetControlLocation(object control)
        {
            return ((Control)control).Location;
        }

        internal static void SetControlLocation(object control, Point location)
        {
            ((Control)control).Location = location;
        }

        /// <summary>
        /// The registry helpers return the property as object and leave any cast to the caller.
        /// </summary>
        internal static object GetInstallationPath(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).InstallationPath;
        }

        internal static object GetLogType(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).LogType;
        }

        internal static object GetLogPath(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).LogPath;
        }

        /// <summary>
        /// Takes the MbxMigLib.SQLite wrapper, the same type used by GetAcceptedDomainExceptions
        /// and AddMailboxToDatabase.
        /// </summary>
        internal static void CloseDatabase(object database)
        {
            ((MbxMigLib.SQLite)database).Close();
        }

        /// <summary>
        /// The container must be a ContainerControl such as a Form; a plain Control throws
        /// InvalidCastException here.
        /// </summary>
        internal static void SetActiveControl(object container, object control)
        {
            ((ContainerControl)container).ActiveControl = (Control)control;
        }

        /// <summary>
        /// Expects a List of DatabaseItem specifically; an array or other collection of the same
        /// items fails the cast.
        /// </summary>
        internal static int GetDatabaseItemCount(object items)
        {
            return ((List<MbxMigLib.DatabaseItem>)items).Count;
        }

        internal static void SetComboBoxItemText(object item, object text)
        {
            ((ComboBoxItem)item).Text = (string)text;
        }

        internal static void SetComboBoxItemValue(object item, object value)
        {
            ((ComboBoxItem)item).Value = (string)value;
        }

        /// <summary>
        /// Returns the live ObjectCollection, not a copy, so the add, clear and count helpers act
        /// directly on the combo box.
        /// </summary>
        internal static object GetComboBoxItems(object comboBox)
        {
            return ((ComboBox)comboBox).Items;
        }

        /// <summary>
        /// Returns the zero-based index at which the item landed in the collection.
        /// </summary>
        internal static int AddComboBoxItem(object items, object item)
        {
            return ((ComboBox.ObjectCollection)items).Add(item);
        }

        internal static bool IsDatabaseMounted(object databaseItem)
        {
            return ((MbxMigLib.DatabaseItem)databaseItem).IsMounted;
        }

        internal static object GetMailboxDatabase(object databaseItem)
        {
            return ((MbxMigLib.DatabaseItem)databaseItem).MailboxDatabase;
        }

        internal static object GetDatabaseSize(object databaseItem)
        {
            return ((MbxMigLib.DatabaseItem)databaseItem).DatabaseSize;
        }

        /// <summary>
        /// Both arguments go to string.Format as objects, so value types arrive boxed; a format
        /// referencing an index above 1 throws FormatException.
        /// </summary>
        internal static object FormatString(object format, object arg0, object arg1)
        {
            return string.Format((string)format, arg0, arg1);
        }

        /// <summary>
        /// Setting -1 clears the selection; any value below -1 or at least the item count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static void SetSelectedIndex(object listControl, int index)
        {
            ((ListControl)listControl).SelectedIndex = index;
        }

        /// <summary>
        /// Returns null when nothing is selected, which the caller must check before passing it to
        /// GetComboBoxItemValue.
        /// </summary>
        internal static object GetSelectedItem(object comboBox)
        {
            return ((ComboBox)comboBox).SelectedItem;
        }

        internal static object GetComboBoxItemValue(object item)
        {
            return ((ComboBoxItem)item).Value;
        }

        /// <summary>
        /// A Thread can be started once; starting it again throws ThreadStateException.
        /// </summary>
        internal static void StartThread(object thread)
        {
            ((System.Threading.Thread)thread).Start();
        }

        /// <summary>
        /// The value is in milliseconds and must be greater than zero, otherwise
        /// ArgumentOutOfRangeException is thrown.
        /// </summary>
        internal static void SetTimerInterval(object timer, int interval)
        {
            ((System.Windows.Forms.Timer)timer).Interval = interval;
        }

        /// <summary>
        /// A Windows Forms Timer raises Tick on the UI thread through the message loop, so ticks
        /// only arrive while that loop is running.
        /// </summary>
        internal static void StartTimer(object timer)
        {
            ((System.Windows.Forms.Timer)timer).Start();
        }

        /// <summary>
        /// True when called from a thread other than the one that created the control's handle;
        /// callers then route the work through InvokeOnControl.
        /// </summary>
        internal static bool IsInvokeRequired(object control)
        {
            return ((Control)control).InvokeRequired;
        }

        /// <summary>
        /// Blocks the calling thread until the delegate has run on the control's UI thread and
        /// returns the delegate's result; args must be an object array matching the delegate's
        /// parameters.
        /// </summary>
        internal static object InvokeOnControl(object control, object method, object args)
        {
            return ((Control)control).Invoke((Delegate)method, (object[])args);
        }

        internal static void ClearComboBoxItems(object items)
        {
            ((ComboBox.ObjectCollection)items).Clear();
        }

        /// <summary>
        /// False removes the title-bar control box, including the close button.
        /// </summary>
        internal static void SetFormControlBox(object form, bool controlBox)
        {
            ((Form)form).ControlBox = controlBox;
        }

        internal static object GetTargetExchange(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).TargetExchange;
        }

        internal static object GetTargetExchangeAdmin(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).TargetExchangeAdmin;
        }

        internal static object GetTargetExchangeAdminPwd(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).TargetExchangeAdminPwd;
        }

        /// <summary>
        /// Uses the current culture's casing rules, so results can differ between machines with
        /// different regional settings.
        /// </summary>
        internal static object ToLowerString(object value)
        {
            return ((string)value).ToLower();
        }

        /// <summary>
        /// Uses the string equality operator: ordinal, case-sensitive, and true when both sides are
        /// null.
        /// </summary>
        internal static bool StringEquals(object left, object right)
        {
            return (string)left == (string)right;
        }

        internal static int GetComboBoxItemCount(object items)
        {
            return ((ComboBox.ObjectCollection)items).Count;
        }

        internal static void DisposeOperations(object operations)
        {
            ((MbxMigLib.MbxMigOperations)operations).Dispose();
        }

        /// <summary>
        /// Must be set to false before the sub-item color helpers below have any visible effect;
        /// while true, every sub-item takes the item's own style.
        /// </summary>
        internal static void SetUseItemStyleForSubItems(object item, bool useItemStyle)
        {
            ((ListViewItem)item).UseItemStyleForSubItems = useItemStyle;
        }

        internal static void SetItemImageIndex(object item, int imageIndex)
        {
            ((ListViewItem)item).ImageIndex = imageIndex;
        }

        internal static object GetSubItems(object item)
        {
            return ((ListViewItem)item).SubItems;
        }

        /// <summary>
        /// Returns the newly created ListViewSubItem, so its colors can be set without indexing
        /// back into the collection.
        /// </summary>
        internal static object AddSubItem(object subItems, object text)
        {
            return ((ListViewItem.ListViewSubItemCollection)subItems).Add((string)text);
        }

        /// <summary>
        /// Processes pending window messages on the calling thread, so event handlers, including
        /// timer ticks and clicks, can run before this returns.
        /// </summary>
        internal static void ProcessEvents()
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Suspends the calling thread for the given milliseconds; when that is the UI thread, the
        /// window does not repaint or respond in the meantime.
        /// </summary>
        internal static void SleepThread(int milliseconds)
        {
            System.Threading.Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// The ImageList supplies the pictures that SetItemImageIndex refers to by position.
        /// </summary>
        internal static void SetSmallImageList(object listView, object imageList)
        {
            ((ListView)listView).SmallImageList = (ImageList)imageList;
        }

        internal static object GetListViewItems(object listView)
        {
            return ((ListView)listView).Items;
        }

        internal static object AddListViewItem(object items, object item)
        {
            return ((ListView.ListViewItemCollection)items).Add((ListViewItem)item);
        }

        /// <summary>
        /// Index is zero-based; an index outside 0 to count minus one throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static object GetListViewItem(object items, int index)
        {
            return ((ListView.ListViewItemCollection)items)[index];
        }

        /// <summary>
        /// Index 0 is the item's own text; added sub-items start at index 1.
        /// </summary>
        internal static object GetSubItem(object subItems, int index)
        {
            return ((ListViewItem.ListViewSubItemCollection)subItems)[index];
        }

        internal static void SetSubItemText(object subItem, object text)
        {
            ((ListViewItem.ListViewSubItem)subItem).Text = (string)text;
        }

        internal static Color GetWhiteColor()
        {
            return Color.White;
        }

        internal static void SetSubItemBackColor(object subItem, Color color)
        {
            ((ListViewItem.ListViewSubItem)subItem).BackColor = color;
        }

        internal static Color GetRedColor()
        {
            return Color.Red;
        }

        internal static Color GetGreenColor()
        {
            return Color.Green;
        }

        internal static void SetSubItemForeColor(object subItem, Color color)
        {
            ((ListViewItem.ListViewSubItem)subItem).ForeColor = color;
        }

        internal static object GetControlText(object control)
        {
            return ((Control)control).Text;
        }

        internal static object GetImageListImages(object imageList)
        {
            return ((ImageList)imageList).Images;
        }

        /// <summary>
        /// Images are appended, so each added image's index equals the collection count before the
        /// add.
        /// </summary>
        internal static void AddImage(object images, object image)
        {
            ((ImageList.ImageCollection)images).Add((Image)image);
        }

        /// <summary>
        /// The three flags are forwarded positionally to MailboxExists unchanged.
        /// </summary>
        internal static bool OpsMailboxExists(object operations, object mailbox, object server, bool flag1, bool flag2, bool flag3)
        {
            return ((MbxMigLib.MbxMigOperations)operations).MailboxExists((string)mailbox, (string)server, flag1, flag2, flag3);
        }

        internal static int GetListViewItemCount(object items)
        {
            return ((ListView.ListViewItemCollection)items).Count;
        }

        /// <summary>
        /// Returns whatever the operations object reports from GetError, still typed as object.
        /// </summary>
        internal static object OpsGetError(object operations)
        {
            return ((MbxMigLib.MbxMigOperations)operations).GetError();
        }

        internal static object GetAcceptedDomain(object domainItem)
        {
            return ((MbxMigLib.AcceptedDomainItem)domainItem).AcceptedDomain;
        }

        internal static object GetRootOU(object domainItem)
        {
            return ((MbxMigLib.AcceptedDomainItem)domainItem).RootOU;
        }

        internal static int GetAcceptedDomainItemCount(object items)
        {
            return ((List<MbxMigLib.AcceptedDomainItem>)items).Count;
        }

        internal static bool OpsUserExists(object operations, object user, object server, object domain, bool flag1, bool flag2)
        {
            return ((MbxMigLib.MbxMigOperations)operations).UserExists((string)user, (string)server, (string)domain, flag1, flag2);
        }

        internal static bool OpsMailUserExists(object operations, object user, object server, bool flag1, bool flag2)
        {
            return ((MbxMigLib.MbxMigOperations)operations).MailUserExists((string)user, (string)server, flag1, flag2);
        }

        internal static bool OpsEnableMailUser(object operations, object user, object server)
        {
            return ((MbxMigLib.MbxMigOperations)operations).EnableMailUser((string)user, (string)server);
        }

        /// <summary>
        /// The domain is passed as a string and the result is returned untyped.
        /// </summary>
        internal static object GetAcceptedDomainExceptions(object database, object domain)
        {
            return ((MbxMigLib.SQLite)database).GetAcceptedDomainExceptions((string)domain);
        }

        /// <summary>
        /// With a null or empty separator array, String.Split breaks on whitespace.
        /// </summary>
        internal static object SplitString(object value, object separators)
        {
            return ((string)value).Split((char[])separators);
        }

        internal static object GetDependencyMailbox(object dependencyItem)
        {
            return ((MbxMigLib.MailboxDependencyItem)dependencyItem).Mailbox;
        }

        internal static void SetAlreadyMoved(object dependencyItem, bool alreadyMoved)
        {
            ((MbxMigLib.MailboxDependencyItem)dependencyItem).AlreadyMoved = alreadyMoved;
        }

        internal static object GetSourceSMTP(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).SourceSMTP;
        }

        internal static bool StringNotEquals(object left, object right)
        {
            return (string)left != (string)right;
        }

        /// <summary>
        /// Mailbox, address and server are all cast to string before the call.
        /// </summary>
        internal static bool OpsAddSMTP2SourceMailbox(object operations, object mailbox, object smtp, object server)
        {
            return ((MbxMigLib.MbxMigOperations)operations).AddSMTP2SourceMailbox((string)mailbox, (string)smtp, (string)server);
        }

        internal static bool IsCheckBoxChecked(object checkBox)
        {
            return ((CheckBox)checkBox).Checked;
        }

        internal static bool OpsPrepareMailbox(object operations, object mailbox, object server, object domain)
        {
            return ((MbxMigLib.MbxMigOperations)operations).PrepareMailbox((string)mailbox, (string)server, (string)domain);
        }

        /// <summary>
        /// String.Concat treats null parts as empty, so ("a", null, "c") yields "ac".
        /// </summary>
        internal static object ConcatStrings(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        internal static int GetSelectedIndex(object listControl)
        {
            return ((ListControl)listControl).SelectedIndex;
        }

        /// <summary>
        /// Uses Newtonsoft.Json default settings; a null value serializes to the text null.
        /// </summary>
        internal static object SerializeToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        /// <summary>
        /// Status and batch are typed parameters, so only the string arguments are checked at run
        /// time.
        /// </summary>
        internal static bool AddMailboxToDatabase(object database, object mailbox, object source, object target, MbxMigLib._MoveStatus status, object details, int batch)
        {
            return ((MbxMigLib.SQLite)database).AddMailbox((string)mailbox, (string)source, (string)target, status, (string)details, batch);
        }

        internal static object GetTargetPES(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).TargetPES;
        }

        internal static object GetTargetADMTexe(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).TargetADMTexe;
        }

        /// <summary>
        /// Five strings are forwarded in order to MigratePasswordUsingADMT.
        /// </summary>
        internal static bool OpsMigratePasswordUsingADMT(object operations, object user, object sourceDomain, object targetDomain, object pes, object admtExe)
        {
            return ((MbxMigLib.MbxMigOperations)operations).MigratePasswordUsingADMT((string)user, (string)sourceDomain, (string)targetDomain, (string)pes, (string)admtExe);
        }

        /// <summary>
        /// The parameters object must be an MbxMigLib.MoveParameters; the two flags are forwarded
        /// unchanged.
        /// </summary>
        internal static bool OpsMoveMailbox(object operations, object mailbox, object source, object target, object targetDatabase, object admin, object password, object parameters, bool flag1, bool flag2)
        {
            return ((MbxMigLib.MbxMigOperations)operations).MoveMailbox((string)mailbox, (string)source, (string)target, (string)targetDatabase, (string)admin, (string)password, (MbxMigLib.MoveParameters)parameters, flag1, flag2);
        }

        internal static int GetSourceMFA(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).SourceMFA;
        }

        /// <summary>
        /// Convert.ToBoolean on an int returns false only for 0, so 1, -1 or 2 all give true.
        /// </summary>
        internal static bool IntToBoolean(int value)
        {
            return Convert.ToBoolean(value);
        }

        internal static bool OpsEnableMailUserEx(object operations, object user, object server)
        {
            return ((MbxMigLib.MbxMigOperations)operations).EnableMailUserEx((string)user, (string)server);
        }

        /// <summary>
        /// The returned value stays untyped and can go straight to OpsCheckAndUpdateMailboxGUIDex.
        /// </summary>
        internal static object OpsGetExchangeMailboxGUIDEx(object operations, object mailbox, object server, object domain, bool flag1, bool flag2)
        {
            return ((MbxMigLib.MbxMigOperations)operations).GetExchangeMailboxGUIDEx((string)mailbox, (string)server, (string)domain, flag1, flag2);
        }

        internal static bool OpsPrepareMailboxEx(object operations, object mailbox, object server, object domain)
        {
            return ((MbxMigLib.MbxMigOperations)operations).PrepareMailboxEx((string)mailbox, (string)server, (string)domain);
        }

        /// <summary>
        /// The guid argument is the one parameter passed without a cast, so whatever the GUID
        /// helpers returned is handed on as-is.
        /// </summary>
        internal static bool OpsCheckAndUpdateMailboxGUIDex(object operations, object mailbox, object server, object guid, object domain, bool flag1, bool flag2, bool flag3)
        {
            return ((MbxMigLib.MbxMigOperations)operations).CheckAndUpdateMailboxGUIDex((string)mailbox, (string)server, guid, (string)domain, flag1, flag2, flag3);
        }

        internal static bool OpsDisableUser(object operations, object user, object server)
        {
            return ((MbxMigLib.MbxMigOperations)operations).DisableUser((string)user, (string)server);
        }

        internal static int GetTargetMFA(object registryValues)
        {
            return ((MbxMigLib.RegistryValues)registryValues).TargetMFA;
        }

        /// <summary>
        /// Two-argument form of the GUID lookup, with no domain or flags.
        /// </summary>
        internal static object OpsGetExchangeMailboxGUID(object operations, object mailbox, object server)
        {
            return ((MbxMigLib.MbxMigOperations)operations).GetExchangeMailboxGUID((string)mailbox, (string)server);
        }

        /// <summary>
        /// Overload of OpsPrepareMailbox without the domain argument; the argument count chooses
        /// which library overload is called.
        /// </summary>
        internal static bool OpsPrepareMailbox(object operations, object mailbox, object server)
        {
            return ((MbxMigLib.MbxMigOperations)operations).PrepareMailbox((string)mailbox, (string)server);
        }
    }
}
