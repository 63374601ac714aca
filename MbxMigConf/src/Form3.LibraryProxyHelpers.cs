/*
 * Gives the rest of Form3 static helpers that take loosely typed object arguments, cast each to a
 * concrete type and forward it to a single member or operator. The helpers cover database lookups,
 * mailbox move and batch parameter setters, licensing reads, and Windows Forms control, dialog,
 * cursor and clipboard calls. Every helper is marked NoInlining, so the JIT keeps each one as a
 * separate call. None holds state: the caller owns each object passed in and sets the call order,
 * such as getting an enumerator before calling MoveNext and Current.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using ElvoTra;
using MbxMigLib;

namespace MbxMigConf
{
	public partial class Form3 : Form
	{
		/// <summary>
		/// The SQLite lookup receives the second argument after a string cast. The detail comes
		/// back as object, so callers must cast it before passing it to the two
		/// AcceptedDomainDetailItem getters below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object DbGetAcceptedDomainDetail(object e, object o)
		{
			return ((SQLite)e).GetAcceptedDomainDetail((string)o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDomainDetailUsageLocation(object e)
		{
			return ((AcceptedDomainDetailItem)e).UsageLocation;
		}

		/// <summary>
		/// Three strings and two flags are passed in the same order to SetUsageLocation, and its
		/// bool result is returned unchanged. A null in o, p or as passes the string cast as null
		/// instead of throwing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool OpsSetUsageLocation(object e, object o, object p, object @as, bool bt, bool bu)
		{
			return ((MbxMigOperations)e).SetUsageLocation((string)o, (string)p, (string)@as, bt, bu);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDomainDetailDefaultUserLicense(object e)
		{
			return ((AcceptedDomainDetailItem)e).DefaultUserLicense;
		}

		/// <summary>
		/// Takes its arguments in the same order as OpsSetUsageLocation, so callers can fill both
		/// calls the same way.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool OpsSetUserDefaultLicense(object e, object o, object p, object @as, bool bt, bool bu)
		{
			return ((MbxMigOperations)e).SetUserDefaultLicense((string)o, (string)p, (string)@as, bt, bu);
		}

		/// <summary>
		/// The argument must be a Windows Forms timer. A System.Threading or System.Timers timer
		/// fails the cast.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StopTimer(object e)
		{
			((System.Windows.Forms.Timer)e).Stop();
		}

		/// <summary>
		/// IsAlive is only a snapshot: the thread can end right after this returns true.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ThreadIsAlive(object e)
		{
			return ((Thread)e).IsAlive;
		}

		/// <summary>
		/// Returns a non-generic enumerator that callers drive with EnumeratorMoveNext and
		/// EnumeratorCurrent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetComboBoxItemsEnumerator(object e)
		{
			return ((ComboBox.ObjectCollection)e).GetEnumerator();
		}

		/// <summary>
		/// Current is only valid after a MoveNext call that returned true. Reading it before the
		/// first MoveNext, or after MoveNext returns false, breaks the IEnumerator contract.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object EnumeratorCurrent(object e)
		{
			return ((IEnumerator)e).Current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool EnumeratorMoveNext(object e)
		{
			return ((IEnumerator)e).MoveNext();
		}

		/// <summary>
		/// Accepts any IDisposable, such as an enumerator or stream from the helpers here. A null
		/// argument throws NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeResource(object e)
		{
			((IDisposable)e).Dispose();
		}

		/// <summary>
		/// Focus returns false when the control cannot take input focus, for example when it is
		/// hidden or disabled.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool FocusOnControl(object e)
		{
			return ((Control)e).Focus();
		}

		/// <summary>
		/// The first argument is the input and the second is the pattern. For example, "a1" with
		/// "^[a-z]\d$" matches. A null in either throws ArgumentNullException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool RegexIsMatch(object e, object o)
		{
			return Regex.IsMatch((string)e, (string)o);
		}

		/// <summary>
		/// Shows a box with only an OK button and no caption or icon.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageText(object e)
		{
			return MessageBox.Show((string)e);
		}

		/// <summary>
		/// A negative start throws ArgumentOutOfRangeException. Callers combine this with
		/// GetTextLength and SetSelectionLength to position the caret or select text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSelectionStart(object e, int o)
		{
			((TextBoxBase)e).SelectionStart = o;
		}

		/// <summary>
		/// Takes a string, not a control. For "abc" it returns 3, and passing that 3 to
		/// SetSelectionStart puts the caret after the last character. A null string throws
		/// NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetTextLength(object e)
		{
			return ((string)e).Length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSelectionLength(object e, int o)
		{
			((TextBoxBase)e).SelectionLength = o;
		}

		/// <summary>
		/// BadItemLimit, LargeItemLimit, Priority and ArchiveDatabase are set as strings, so
		/// numbers arrive as text. No parsing happens here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMoveParamBadItemLimit(object e, object o)
		{
			((MoveParameters)e).BadItemLimit = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMoveParamLargeItemLimit(object e, object o)
		{
			((MoveParameters)e).LargeItemLimit = (string)o;
		}

		/// <summary>
		/// The boolean move options are assigned directly, with no check against the string limits
		/// set above.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMoveParamAllowLargeItems(object e, bool o)
		{
			((MoveParameters)e).AllowLargeItems = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMoveParamPriority(object e, object o)
		{
			((MoveParameters)e).Priority = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMoveParamForceOffline(object e, bool o)
		{
			((MoveParameters)e).ForceOffline = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMoveParamChangePasswordAtNextLogon(object e, bool o)
		{
			((MoveParameters)e).ChangePasswordAtNextLogon = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMoveParamArchiveDatabase(object e, object o)
		{
			((MoveParameters)e).ArchiveDatabase = (string)o;
		}

		/// <summary>
		/// GetDateTimePickerValue returns Value whether or not the picker is checked. This flag is
		/// the only sign here that the user chose a time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsDateTimePickerChecked(object e)
		{
			return ((DateTimePicker)e).Checked;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime GetDateTimePickerValue(object e)
		{
			return ((DateTimePicker)e).Value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMoveParamStartAfter(object e, DateTime o)
		{
			((MoveParameters)e).StartAfter = o;
		}

		/// <summary>
		/// Parses with the current culture, so the day and month order of the text depends on the
		/// machine. A null string gives DateTime.MinValue, and text that cannot be parsed throws
		/// FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DateTime StringToDateTime(object e)
		{
			return Convert.ToDateTime((string)e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetMoveParamCompleteAfter(object e, DateTime o)
		{
			((MoveParameters)e).CompleteAfter = o;
		}

		/// <summary>
		/// Both keys are cast to string and passed in order. The bool result comes back unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool DbMailboxExists(object e, object o, object p)
		{
			return ((SQLite)e).MailboxExists((string)o, (string)p);
		}

		/// <summary>
		/// Text comes first and caption second, followed by the button set and icon. The result
		/// tells which button closed the box.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageBoxWithIcon(object e, object o, MessageBoxButtons p, MessageBoxIcon @as)
		{
			return MessageBox.Show((string)e, (string)o, p, @as);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearListViewItemCollection(object e)
		{
			((ListView.ListViewItemCollection)e).Clear();
		}

		/// <summary>
		/// Returns the raw integer type code with no mapping.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetRegistrySourceServerType(object e)
		{
			return ((RegistryValues)e).SourceServerType;
		}

		/// <summary>
		/// Location is in the client coordinates of the control that raised the event, so it can go
		/// straight into ListViewHitTest.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Point GetMouseEventLocation(object e)
		{
			return ((MouseEventArgs)e).Location;
		}

		/// <summary>
		/// HitTest expects client coordinates. On the returned info, Item and SubItem are null
		/// where no row or cell lies under the point.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ListViewHitTest(object e, Point o)
		{
			return ((ListView)e).HitTest(o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetHitTestSubItem(object e)
		{
			return ((ListViewHitTestInfo)e).SubItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetHitTestItem(object e)
		{
			return ((ListViewHitTestInfo)e).Item;
		}

		/// <summary>
		/// The result is usually compared with AreColorsEqual to tell one kind of cell from
		/// another.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetListViewSubItemForeColor(object e)
		{
			return ((ListViewItem.ListViewSubItem)e).ForeColor;
		}

		/// <summary>
		/// Color equality checks more than the ARGB value. Color.Blue and Color.FromArgb(255, 0, 0,
		/// 255) compare unequal here, even though they look the same.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AreColorsEqual(Color e, Color o)
		{
			return e == o;
		}

		/// <summary>
		/// Callers pass this to SetControlMouseCursor and restore the cursor with GetCursorDefault.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCursorHand()
		{
			return Cursors.Hand;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlMouseCursor(object e, object o)
		{
			((Control)e).Cursor = (Cursor)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCursorDefault()
		{
			return Cursors.Default;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedListViewItems(object e)
		{
			return ((ListView)e).SelectedItems;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetSelectedListViewItemCount(object e)
		{
			return ((ListView.SelectedListViewItemCollection)e).Count;
		}

		/// <summary>
		/// MousePosition is in screen coordinates. Pass it through ControlPointToClient before
		/// using it with ListViewHitTest.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Point GetControlMousePosition()
		{
			return Control.MousePosition;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Point ControlPointToClient(object e, Point o)
		{
			return ((Control)e).PointToClient(o);
		}

		/// <summary>
		/// Returns -1 if the subitem is not in this row's collection. Index 0 is the item's own
		/// first column.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetSubItemIndex(object e, object o)
		{
			return ((ListViewItem.ListViewSubItemCollection)e).IndexOf((ListViewItem.ListViewSubItem)o);
		}

		/// <summary>
		/// o must be between 0 and the count from GetSelectedListViewItemCount minus one. Otherwise
		/// the indexer throws ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedListViewItem(object e, int o)
		{
			return ((ListView.SelectedListViewItemCollection)e)[o];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewSubItemText(object e)
		{
			return ((ListViewItem.ListViewSubItem)e).Text;
		}

		/// <summary>
		/// When o is true, the data stays on the clipboard after the application exits. The call
		/// must run on an STA thread, and it throws ExternalException if another process holds the
		/// clipboard.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetClipboardDataObject(object e, bool o)
		{
			Clipboard.SetDataObject(e, o);
		}

		/// <summary>
		/// Returns whatever object was stored on the row. Callers cast it to the type they stored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewRowTag(object e)
		{
			return ((ListViewItem)e).Tag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFormMaximizeBox(object e, bool o)
		{
			((Form)e).MaximizeBox = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFormStartPosition(object e, FormStartPosition o)
		{
			((Form)e).StartPosition = o;
		}

		/// <summary>
		/// Blocks until the form closes. Calling SetFormDialogResult on that form ends the dialog
		/// and sets the value returned here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowFormAsDialog(object e)
		{
			return ((Form)e).ShowDialog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCursorWait()
		{
			return Cursors.WaitCursor;
		}

		/// <summary>
		/// Used with GetCursorWait and GetCursorDefault to mark the start and end of a long
		/// operation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCursorCurrent(object e)
		{
			Cursor.Current = (Cursor)e;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRegistrySourceExchange(object e)
		{
			return ((RegistryValues)e).SourceExchange;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRegistrySourceExchangeAdmin(object e)
		{
			return ((RegistryValues)e).SourceExchangeAdmin;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRegistrySourceExchangeAdminPwd(object e)
		{
			return ((RegistryValues)e).SourceExchangeAdminPwd;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsControlVisible(object e)
		{
			return ((Control)e).Visible;
		}

		/// <summary>
		/// Passes effect, msec and angle unchanged to Util.Animate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AnimateControl(object e, Util.Effect effect, int msec, int angle)
		{
			Util.Animate((Control)e, effect, msec, angle);
		}

		/// <summary>
		/// DataSource accepts an IList or IListSource. Any other type throws ArgumentException, and
		/// null detaches the binding.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListDataSource(object e, object o)
		{
			((ListControl)e).DataSource = o;
		}

		/// <summary>
		/// Choose a multiple selection mode here when callers will read GetListBoxSelectedIndices.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListBoxSelectionMode(object e, SelectionMode o)
		{
			((ListBox)e).SelectionMode = o;
		}

		/// <summary>
		/// Returns null when nothing is selected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedValue(object e)
		{
			return ((ListControl)e).SelectedValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListBoxSelectedIndices(object e)
		{
			return ((ListBox)e).SelectedIndices;
		}

		/// <summary>
		/// Yields boxed int indices, which callers pass to GetListBoxItemAt to fetch the selected
		/// items.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectedIndicesEnumerator(object e)
		{
			return ((ListBox.SelectedIndexCollection)e).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListBoxItems(object e)
		{
			return ((ListBox)e).Items;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListBoxItemAt(object e, int o)
		{
			return ((ListBox.ObjectCollection)e)[o];
		}

		/// <summary>
		/// Splitting "a;;b" on {";"} gives {"a","b"} with RemoveEmptyEntries and {"a","","b"} with
		/// None. Callers cast the result to string[].
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SplitStringWithOptions(object e, object o, StringSplitOptions p)
		{
			return ((string)e).Split((string[])o, p);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DbGetTotalMailboxCount(object e)
		{
			return ((SQLite)e).GetTotalMailboxCount();
		}

		/// <summary>
		/// Looks up the COM class for the GUID. CreateInstanceOfType then creates the object, and
		/// an unregistered class causes an error at that step.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetComTypeFromClsid(Guid e)
		{
			return Marshal.GetTypeFromCLSID(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CreateInstanceOfType(Type e)
		{
			return Activator.CreateInstance(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRegistryGuid(object e)
		{
			return ((RegistryValues)e).GUID;
		}

		/// <summary>
		/// Zero gives false and any other value gives true, so both -1 and 1 become true. The short
		/// licensing flags below are read through this.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ShortToBoolean(short e)
		{
			return Convert.ToBoolean(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short GetIsDemoLicense(object e)
		{
			return ((ILicensing)e).IsDemoLicense;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short GetIsDemoExpired(object e)
		{
			return ((ILicensing)e).IsDemoExpired;
		}

		/// <summary>
		/// Returned as a raw short count and not converted to a bool.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short GetDemoExpiredRemainingDays(object e)
		{
			return ((ILicensing)e).DemoExpiredRemainingDays;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short GetIsLocallyActivated(object e)
		{
			return ((ILicensing)e).IsLocallyActivated;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static short GetIsMigrationEnabled(object e)
		{
			return ((ILicensing)e).IsMigrationEnabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetMigrationUsers(object e)
		{
			return ((ILicensing)e).MigrationUsers;
		}

		/// <summary>
		/// Formats only placeholder {0}. For example, "{0} mailboxes" with 5 gives "5 mailboxes",
		/// and a {1} in the format string throws FormatException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatStringWithArg(object e, object o)
		{
			return string.Format((string)e, o);
		}

		/// <summary>
		/// Like the move parameters, the batch limits, retry count, maximum migrations and
		/// incremental syncs are set as strings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamBadItemLimit(object e, object o)
		{
			((BatchParameters)e).BadItemLimit = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamLargeItemLimit(object e, object o)
		{
			((BatchParameters)e).LargeItemLimit = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamAutoStart(object e, bool o)
		{
			((BatchParameters)e).AutoStart = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamAutoRetryCount(object e, object o)
		{
			((BatchParameters)e).AutoRetryCount = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamAutoComplete(object e, bool o)
		{
			((BatchParameters)e).AutoComplete = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamChangePasswordAtNextLogon(object e, bool o)
		{
			((BatchParameters)e).ChangePasswordAtNextLogon = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamMaxMigrations(object e, object o)
		{
			((BatchParameters)e).MaxMigrations = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamIncrementalSyncs(object e, object o)
		{
			((BatchParameters)e).IncrementalSyncs = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamArchiveDatabase(object e, object o)
		{
			((BatchParameters)e).ArchiveDatabase = (string)o;
		}

		/// <summary>
		/// StartAfter and CompleteAfter take DateTime values, often from StringToDateTime or
		/// GetDateTimePickerValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamStartAfter(object e, DateTime o)
		{
			((BatchParameters)e).StartAfter = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBatchParamCompleteAfter(object e, DateTime o)
		{
			((BatchParameters)e).CompleteAfter = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListViewItemsEnumerator(object e)
		{
			return ((ListView.ListViewItemCollection)e).GetEnumerator();
		}

		/// <summary>
		/// The strings and the int keep their positions, with the int fourth. The int result from
		/// CreateBatch comes back unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int DbCreateBatch(object e, object o, object p, int @as, object bt, object bu)
		{
			return ((SQLite)e).CreateBatch((string)o, (string)p, @as, (string)bt, (string)bu);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFormDialogResult(object e, DialogResult o)
		{
			((Form)e).DialogResult = o;
		}

		/// <summary>
		/// A form shown with ShowDialog is hidden, not disposed, when closed. A modeless form is
		/// disposed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CloseForm(object e)
		{
			((Form)e).Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFileDialogInitialDirectory(object e, object o)
		{
			((FileDialog)e).InitialDirectory = (string)o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFileDialogFilter(object e, object o)
		{
			((FileDialog)e).Filter = (string)o;
		}

		/// <summary>
		/// FilterIndex is 1-based: 1 selects the first description and pattern pair in Filter.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFileDialogFilterIndex(object e, int o)
		{
			((FileDialog)e).FilterIndex = o;
		}

		/// <summary>
		/// When true, the dialog puts the process's current directory back after it closes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFileDialogRestoreDirectory(object e, bool o)
		{
			((FileDialog)e).RestoreDirectory = o;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowCommonDialogBox(object e)
		{
			return ((CommonDialog)e).ShowDialog();
		}

		/// <summary>
		/// Read this only after the dialog returns OK. Otherwise the name may be empty or left over
		/// from an earlier use.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileDialogFileName(object e)
		{
			return ((FileDialog)e).FileName;
		}

		/// <summary>
		/// Returns a read-only Stream. It has to be wrapped in a TextReader before ReadReaderToEnd
		/// can read it, and the caller disposes both.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object OpenFileDialogFile(object e)
		{
			return ((OpenFileDialog)e).OpenFile();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ReadReaderToEnd(object e)
		{
			return ((TextReader)e).ReadToEnd();
		}

		/// <summary>
		/// Dispose(bool) is protected, so this is reachable only from inside Form3. Passing true
		/// also frees managed resources.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void DisposeForm3(object e, bool o)
		{
			((Form3)e).Dispose(o);
		}

		/// <summary>
		/// The body is the same as SuspendFormLayout. Each call needs a matching ResumeLayout, or
		/// layout stays suspended.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SuspendChildControlLayout(object e)
		{
			((Control)e).SuspendLayout();
		}

		/// <summary>
		/// Each BeginInit needs a matching EndInit once the component's properties are set.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void BeginSupportInit(object e)
		{
			((ISupportInitialize)e).BeginInit();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SuspendFormLayout(object e)
		{
			((Control)e).SuspendLayout();
		}

		/// <summary>
		/// Name is the control's identifier, not its displayed text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlNameProperty(object e, object o)
		{
			((Control)e).Name = (string)o;
		}
	}
}
