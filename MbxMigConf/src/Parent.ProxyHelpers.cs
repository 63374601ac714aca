/*
 * Static one-line forwarders on the main form that take their arguments as object, cast each one
 * to a concrete type, and pass it to a single member of the framework, the registry, SQLite, the
 * crypto helper or the RegistryValues settings object. The cast decides the real parameter type,
 * so a wrong argument fails with InvalidCastException before any work is done. A null reference
 * passes a cast to a reference type, so the failure then comes from the member it reaches. Each
 * result is handed back as object, and the helpers can be chained, e.g. an entry assembly to its
 * location to a process name.
 */
using System;
using System.Diagnostics;
using System.DirectoryServices;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.ServiceProcess;
using System.IO;
using System.Reflection;
using System.Net;
using System.Drawing;
using Microsoft.Win32;
using MbxMigLib;
using WinTools;

namespace MbxMigConf
{
    public partial class Parent : Form
    {
		/// <summary>
		/// The object is unboxed to string here, so CryptoHelper sees the same text and key types
		/// it would with direct calls, and DecryptText can be paired with it on the same key.
		/// </summary>
		internal static object EncryptText(object text, object key)
		{
			return CryptoHelper.Encrypt((string)text, (string)key);
		}

		internal static object DecryptText(object text, object key)
		{
			return CryptoHelper.Decrypt((string)text, (string)key);
		}

		/// <summary>
		/// The RegistryValues getters and setters below only read or write one property of the
		/// instance they get, and nothing is written to the registry until SetRegistryValue is
		/// called.
		/// </summary>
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

		/// <summary>
		/// The database is cast on every call, so the db argument must be the SQLite instance
		/// itself and the other arguments must be strings or null.
		/// </summary>
		internal static void AddColumnToTable(object db, object table, object column, object type)
		{
			((SQLite)db).AddColumn2Table((string)table, (string)column, (string)type);
		}

		internal static void AddRowToTable(object db, object arg1, object arg2, object arg3, object arg4, object arg5)
		{
			((SQLite)db).AddRow2Table((string)arg1, (string)arg2, (string)arg3, (string)arg4, (string)arg5);
		}

		internal static void CreateTable(object db, object table, object columns)
		{
			((SQLite)db).CreateTable((string)table, (string)columns);
		}

		internal static void CloseDatabase(object db)
		{
			((SQLite)db).Close();
		}

		internal static object GetReleaseDate(object values)
		{
			return ((RegistryValues)values).ReleaseDate;
		}

		/// <summary>
		/// Casting both sides to string picks the string operator, which compares characters, not
		/// references: "ab" and a separately built "ab" are equal, and null equals only null.
		/// </summary>
		internal static bool StringsDiffer(object left, object right)
		{
			return (string)left != (string)right;
		}

		/// <summary>
		/// string.Concat treats a null part as empty, so ConcatStrings(null, "x") returns "x".
		/// </summary>
		internal static object ConcatStrings(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}

		internal static void SetControlText(object control, object text)
		{
			((Control)control).Text = (string)text;
		}

		internal static object GetSourceDC(object values)
		{
			return ((RegistryValues)values).SourceDC;
		}

		/// <summary>
		/// Unlike IsNullOrEmpty further down, a null text throws here instead of giving 0.
		/// </summary>
		internal static int GetStringLength(object text)
		{
			return ((string)text).Length;
		}

		internal static object GetTargetDC(object values)
		{
			return ((RegistryValues)values).TargetDC;
		}

		internal static void SetNotifyIconText(object notifyIcon, object text)
		{
			((NotifyIcon)notifyIcon).Text = (string)text;
		}

		internal static object GetTrayIcon()
		{
			return Properties.Resources.TrayIcon;
		}

		internal static void SetNotifyIconIcon(object notifyIcon, object icon)
		{
			((NotifyIcon)notifyIcon).Icon = (Icon)icon;
		}

		/// <summary>
		/// Each call adds the handler again, so registering it twice runs it twice for every
		/// mouse-down on the icon.
		/// </summary>
		internal static void AddNotifyIconMouseDown(object notifyIcon, object handler)
		{
			((NotifyIcon)notifyIcon).MouseDown += (MouseEventHandler)handler;
		}

		internal static void SetNotifyIconVisible(object notifyIcon, bool visible)
		{
			((NotifyIcon)notifyIcon).Visible = visible;
		}

		/// <summary>
		/// The entry assembly is null when no managed entry point started the process, and
		/// GetAssemblyLocation would then fail on the cast result.
		/// </summary>
		internal static object GetEntryAssembly()
		{
			return Assembly.GetEntryAssembly();
		}

		internal static object GetAssemblyLocation(object assembly)
		{
			return ((Assembly)assembly).Location;
		}

		/// <summary>
		/// Strips folder and extension, "C:\\Tools\\App.exe" giving "App", which is the form
		/// GetProcessesByName below expects for a process name.
		/// </summary>
		internal static object GetFileNameWithoutExtension(object path)
		{
			return Path.GetFileNameWithoutExtension((string)path);
		}

		/// <summary>
		/// Returns a Process array, empty when nothing matches, including the current process if
		/// its name matches.
		/// </summary>
		internal static object GetProcessesByName(object name)
		{
			return Process.GetProcessesByName((string)name);
		}

		internal static object GetAllWindows()
		{
			return Window.GetAllWindows();
		}

		internal static bool StringsEqual(object left, object right)
		{
			return (string)left == (string)right;
		}

		internal static object GetCurrentProcess()
		{
			return Process.GetCurrentProcess();
		}

		internal static void KillProcess(object process)
		{
			((Process)process).Kill();
		}

		/// <summary>
		/// Opens the subkey read-only and returns null when it does not exist, so the result must
		/// be checked before GetRegistryValue or CloseRegistryKey.
		/// </summary>
		internal static object OpenRegistrySubKey(object key, object name)
		{
			return ((RegistryKey)key).OpenSubKey((string)name);
		}

		/// <summary>
		/// Returns null for a value name that is not present, and ToInt32 turns that null into 0.
		/// </summary>
		internal static object GetRegistryValue(object key, object name)
		{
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
		/// Passing writable as true is required before SetRegistryValue, as a key opened read-only
		/// refuses writes.
		/// </summary>
		internal static object OpenRegistrySubKey(object key, object name, bool writable)
		{
			return ((RegistryKey)key).OpenSubKey((string)name, writable);
		}

		internal static Guid NewGuid()
		{
			return Guid.NewGuid();
		}

		/// <summary>
		/// The registry value kind follows the runtime type of value: a string is stored as a
		/// string value and a boxed int as a DWORD.
		/// </summary>
		internal static void SetRegistryValue(object key, object name, object value)
		{
			((RegistryKey)key).SetValue((string)name, value);
		}

		/// <summary>
		/// The machine name and the DNS host name are read from separate sources and need not
		/// match.
		/// </summary>
		internal static object GetMachineName()
		{
			return Environment.MachineName;
		}

		internal static object GetHostName()
		{
			return Dns.GetHostName();
		}

		/// <summary>
		/// Fails with a SocketException when the host cannot be resolved, rather than returning an
		/// empty array.
		/// </summary>
		internal static object GetHostAddresses(object host)
		{
			return Dns.GetHostAddresses((string)host);
		}

		internal static bool MoveNext(object enumerator)
		{
			return ((System.Collections.IEnumerator)enumerator).MoveNext();
		}

		internal static void DisposeObject(object disposable)
		{
			((IDisposable)disposable).Dispose();
		}

		/// <summary>
		/// Returns a Type for the CLSID, and CreateInstance then asks COM for the object, which is
		/// where a class that is not registered shows up as an error.
		/// </summary>
		internal static Type GetTypeFromClsid(Guid clsid)
		{
			return Marshal.GetTypeFromCLSID(clsid);
		}

		internal static object CreateInstance(Type type)
		{
			return Activator.CreateInstance(type);
		}

		/// <summary>
		/// Only the placeholders {0} and {1} can be filled; a format naming {2} throws
		/// FormatException.
		/// </summary>
		internal static object FormatString(object format, object arg0, object arg1)
		{
			return string.Format((string)format, arg0, arg1);
		}

		/// <summary>
		/// Any nonzero value is true: 0 gives false, while 1 or -1 gives true.
		/// </summary>
		internal static bool ToBoolean(short value)
		{
			return Convert.ToBoolean(value);
		}

		internal static void CloseRegistryKey(object key)
		{
			((RegistryKey)key).Close();
		}

		/// <summary>
		/// Convert.ToInt32 returns a boxed int as is, parses a string such as "12" to 12, and maps
		/// null to 0.
		/// </summary>
		internal static int ToInt32(object value)
		{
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

		internal static void SetSourceDC(object values, object value)
		{
			((RegistryValues)values).SourceDC = (string)value;
		}

		internal static void SetSourceDCadmin(object values, object value)
		{
			((RegistryValues)values).SourceDCadmin = (string)value;
		}

		internal static object GetSourceDCadmin(object values)
		{
			return ((RegistryValues)values).SourceDCadmin;
		}

		/// <summary>
		/// Wraps EncryptText with the same text and key, so its result can be decrypted by
		/// DecryptText.
		/// </summary>
		internal static object GetEncryptedSecret(object text, object key)
		{
			return EncryptText(text, key);
		}

		internal static void SetSourceDCadminPwd(object values, object value)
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

		internal static void SetSourceExchangeAdminPwd(object values, object value)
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

		internal static void SetTargetDC(object values, object value)
		{
			((RegistryValues)values).TargetDC = (string)value;
		}

		internal static void SetTargetDCadmin(object values, object value)
		{
			((RegistryValues)values).TargetDCadmin = (string)value;
		}

		internal static object GetTargetDCadmin(object values)
		{
			return ((RegistryValues)values).TargetDCadmin;
		}

		internal static void SetTargetDCadminPwd(object values, object value)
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

		internal static void SetTargetExchangeAdminPwd(object values, object value)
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

		internal static void SetMenuItemText(object item, object text)
		{
			((ToolStripItem)item).Text = (string)text;
		}

		internal static void SetMenuItemEnabled(object item, bool enabled)
		{
			((ToolStripItem)item).Enabled = enabled;
		}

		/// <summary>
		/// ServiceController keeps the status it first read, so a caller polling this needs Refresh
		/// on the controller to see a change.
		/// </summary>
		internal static ServiceControllerStatus GetServiceStatus(object service)
		{
			return ((ServiceController)service).Status;
		}

		internal static object GetMenuItemText(object item)
		{
			return ((ToolStripItem)item).Text;
		}

		/// <summary>
		/// An index of -1 clears the selection, and one past the last item throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static void SetComboSelectedIndex(object comboBox, int index)
		{
			((ToolStripComboBox)comboBox).SelectedIndex = index;
		}

		/// <summary>
		/// The timeout is in milliseconds and the icon picks the balloon's symbol.
		/// </summary>
		internal static void ShowBalloonTip(object notifyIcon, int timeout, object title, object text, ToolTipIcon icon)
		{
			((NotifyIcon)notifyIcon).ShowBalloonTip(timeout, (string)title, (string)text, icon);
		}

		internal static object GetToolTipText(object toolTip, object control)
		{
			return ((ToolTip)toolTip).GetToolTip((Control)control);
		}

		internal static bool IsNullOrEmpty(object text)
		{
			return string.IsNullOrEmpty((string)text);
		}

		/// <summary>
		/// Hides the tip shown for that window, so the window passed must be the one the tip was
		/// shown on.
		/// </summary>
		internal static void HideToolTip(object toolTip, object window)
		{
			((ToolTip)toolTip).Hide((IWin32Window)window);
		}

		internal static void SetToolTipFading(object toolTip, bool value)
		{
			((ToolTip)toolTip).UseFading = value;
		}

		internal static void SetToolTipAnimation(object toolTip, bool value)
		{
			((ToolTip)toolTip).UseAnimation = value;
		}

		/// <summary>
		/// The delay setters take milliseconds: AutoPopDelay is how long the tip stays,
		/// InitialDelay the wait before it first appears and ReshowDelay the wait when moving
		/// between controls.
		/// </summary>
		internal static void SetToolTipAutoPopDelay(object toolTip, int value)
		{
			((ToolTip)toolTip).AutoPopDelay = value;
		}

		internal static void SetToolTipInitialDelay(object toolTip, int value)
		{
			((ToolTip)toolTip).InitialDelay = value;
		}

		internal static void SetToolTipReshowDelay(object toolTip, int value)
		{
			((ToolTip)toolTip).ReshowDelay = value;
		}

		/// <summary>
		/// The two colours are returned as values for SetToolTipBackColor, so the caller decides
		/// which one becomes the tip's background.
		/// </summary>
		internal static Color GetRedColor()
		{
			return Color.Red;
		}

		internal static void SetToolTipBackColor(object toolTip, Color color)
		{
			((ToolTip)toolTip).BackColor = color;
		}

		internal static Color GetSnowColor()
		{
			return Color.Snow;
		}
	}
}
