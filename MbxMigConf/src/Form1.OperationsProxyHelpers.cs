/*
 * Static adapters that take loosely typed object arguments, cast each one to a concrete type and
 * forward to a single member. The targets are LiveCharts and WinForms objects, the SQLite store,
 * MbxMigOperations, RegistryValues, ILicensing, SidCloner, Json.NET and a few framework statics,
 * and the member's result is passed straight back. The helpers keep no state and never call one
 * another, so they can run in any order, but the caller must supply the live chart, control,
 * database, operations, registry or licensing object on every call. An argument of the wrong type
 * fails at the cast with InvalidCastException, and a null target object fails on the member access
 * with NullReferenceException. Null string or SecureString arguments pass through the casts and
 * reach the callee as null.
 */
using LiveCharts;
using LiveCharts.Wpf;
using System;
using System.Drawing;
using System.Security;
using System.Threading;
using System.Windows.Forms;

using MbxMigLib;
using Newtonsoft.Json;

using ElvoTra;
using WinTools;
using SIDCloner;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Returns a WPF System.Windows.Media.Color rather than System.Drawing.Color, which is also
        /// in scope, hence the full qualification; it matches the WPF brushes that LiveCharts.Wpf
        /// series use.
        /// </summary>
        internal static System.Windows.Media.Color GetSteelBlueColor()
        {
            return System.Windows.Media.Colors.SteelBlue;
        }

        /// <summary>
        /// The series must be a LiveCharts.Wpf Series and the brush a WPF Brush, for example a
        /// SolidColorBrush made from one of the color helpers here; a System.Drawing brush fails
        /// the second cast.
        /// </summary>
        internal static void SetSeriesFill(object series, object brush)
        {
            ((Series)series).Fill = (System.Windows.Media.Brush)brush;
        }

        /// <summary>
        /// Values must implement IChartValues, as ChartValues&lt;T&gt; does; assigning replaces the
        /// whole value set the series draws.
        /// </summary>
        internal static void SetSeriesValues(object series, object values)
        {
            ((Series)series).Values = (IChartValues)values;
        }

        internal static void SetSeriesDataLabels(object series, bool dataLabels)
        {
            ((Series)series).DataLabels = dataLabels;
        }

        internal static void SetSeriesFontSize(object series, double fontSize)
        {
            ((Series)series).FontSize = fontSize;
        }

        internal static System.Windows.Media.Color GetSeaGreenColor()
        {
            return System.Windows.Media.Colors.SeaGreen;
        }

        internal static System.Windows.Media.Color GetIndianRedColor()
        {
            return System.Windows.Media.Colors.IndianRed;
        }

        /// <summary>
        /// Swaps the entire SeriesCollection on the WinForms pie chart host in one assignment, not
        /// series by series.
        /// </summary>
        internal static void SetPieChartSeries(object chart, object series)
        {
            ((LiveCharts.WinForms.PieChart)chart).Series = (SeriesCollection)series;
        }

        internal static void SetPieChartLegendLocation(object chart, LegendLocation location)
        {
            ((LiveCharts.WinForms.PieChart)chart).LegendLocation = location;
        }

        /// <summary>
        /// DataTooltip comes back typed as object so it can be handed to SetTooltipBulletSize.
        /// </summary>
        internal static object GetPieChartDataTooltip(object chart)
        {
            return ((LiveCharts.WinForms.PieChart)chart).DataTooltip;
        }

        /// <summary>
        /// The cast to DefaultTooltip holds only while the chart still uses its default tooltip;
        /// once a different tooltip control has been assigned, this throws InvalidCastException.
        /// </summary>
        internal static void SetTooltipBulletSize(object tooltip, double size)
        {
            ((DefaultTooltip)tooltip).BulletSize = size;
        }

        internal static object GetMenuItemText(object menuItem)
        {
            return ((MenuItem)menuItem).Text;
        }

        /// <summary>
        /// Registry helpers read a property already held by the RegistryValues instance; no
        /// registry access happens here, so values reflect whatever that object last loaded.
        /// </summary>
        internal static object GetRegistryTargetDC(object registry)
        {
            return ((RegistryValues)registry).TargetDC;
        }

        internal static int DatabaseGetTotalMailboxCount(object database)
        {
            return ((SQLite)database).GetTotalMailboxCount();
        }

        /// <summary>
        /// The licensing helpers return short, not bool, exactly as ILicensing reports it, so
        /// callers compare the numbers themselves; no conversion is done here.
        /// </summary>
        internal static short LicensingIsDemoLicense(object licensing)
        {
            return ((ILicensing)licensing).IsDemoLicense;
        }

        internal static short LicensingIsDemoExpired(object licensing)
        {
            return ((ILicensing)licensing).IsDemoExpired;
        }

        internal static short LicensingDemoExpiredRemainingDays(object licensing)
        {
            return ((ILicensing)licensing).DemoExpiredRemainingDays;
        }

        internal static short LicensingIsLocallyActivated(object licensing)
        {
            return ((ILicensing)licensing).IsLocallyActivated;
        }

        internal static short LicensingIsMigrationEnabled(object licensing)
        {
            return ((ILicensing)licensing).IsMigrationEnabled;
        }

        internal static int LicensingMigrationUsers(object licensing)
        {
            return ((ILicensing)licensing).MigrationUsers;
        }

        /// <summary>
        /// Cursor.Position is in screen coordinates, not relative to any form or control.
        /// </summary>
        internal static System.Drawing.Point GetCursorPosition()
        {
            return Cursor.Position;
        }

        /// <summary>
        /// ContextMenu.Show takes the position relative to the given control's client area, so a
        /// screen point from GetCursorPosition lands at the cursor only after conversion with that
        /// control's PointToClient.
        /// </summary>
        internal static void ShowContextMenu(object menu, object control, System.Drawing.Point position)
        {
            ((ContextMenu)menu).Show((Control)control, position);
        }

        /// <summary>
        /// The collection finds the item by Equals; if it is not present, Remove leaves the list
        /// unchanged instead of throwing.
        /// </summary>
        internal static void RemoveComboBoxItem(object items, object item)
        {
            ((ComboBox.ObjectCollection)items).Remove(item);
        }

        /// <summary>
        /// Zero-based: "abcdef" with 2 gives "cdef", a start equal to the length gives "", and a
        /// negative start or one past the length throws ArgumentOutOfRangeException.
        /// </summary>
        internal static object GetSubstring(object text, int startIndex)
        {
            return ((string)text).Substring(startIndex);
        }

        /// <summary>
        /// Index is -1 while the item is not attached to a ListView.
        /// </summary>
        internal static int GetListViewItemIndex(object item)
        {
            return ((System.Windows.Forms.ListViewItem)item).Index;
        }

        /// <summary>
        /// Converting an int to an int returns the argument unchanged, so 42 comes back as 42.
        /// </summary>
        internal static int ConvertToInt32(int value)
        {
            return Convert.ToInt32(value);
        }

        /// <summary>
        /// The cast is to the Menu base type, so a ContextMenu, MainMenu or MenuItem is accepted;
        /// the stored Tag is read back by GetMenuTag.
        /// </summary>
        internal static void SetMenuTag(object menu, object tag)
        {
            ((Menu)menu).Tag = tag;
        }

        /// <summary>
        /// Sub-item bounds are relative to the owning ListView's client area, not to the form.
        /// </summary>
        internal static Rectangle GetSubItemBounds(object subItem)
        {
            return ((System.Windows.Forms.ListViewItem.ListViewSubItem)subItem).Bounds;
        }

        internal static object GetListViewColumns(object listView)
        {
            return ((System.Windows.Forms.ListView)listView).Columns;
        }

        /// <summary>
        /// Column index is zero-based; an index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static object GetColumnHeaderAt(object columns, int index)
        {
            return ((System.Windows.Forms.ListView.ColumnHeaderCollection)columns)[index];
        }

        internal static int GetColumnHeaderWidth(object column)
        {
            return ((System.Windows.Forms.ColumnHeader)column).Width;
        }

        internal static int GetControlWidth(object control)
        {
            return ((System.Windows.Forms.Control)control).Width;
        }

        internal static int GetControlTop(object control)
        {
            return ((System.Windows.Forms.Control)control).Top;
        }

        internal static int GetControlLeft(object control)
        {
            return ((System.Windows.Forms.Control)control).Left;
        }

        /// <summary>
        /// Setting Bounds moves and resizes in one step, in the parent's client coordinates.
        /// </summary>
        internal static void SetControlBounds(object control, Rectangle bounds)
        {
            ((System.Windows.Forms.Control)control).Bounds = bounds;
        }

        /// <summary>
        /// Passing true opens the drop-down list and false closes it.
        /// </summary>
        internal static void SetComboBoxDroppedDown(object comboBox, bool droppedDown)
        {
            ((ComboBox)comboBox).DroppedDown = droppedDown;
        }

        /// <summary>
        /// Moves the control to the top of its parent's z-order so it draws over siblings that
        /// overlap it.
        /// </summary>
        internal static void BringControlToFront(object control)
        {
            ((System.Windows.Forms.Control)control).BringToFront();
        }

        /// <summary>
        /// Focus returns false when the control cannot take input focus, for instance while it is
        /// hidden or disabled.
        /// </summary>
        internal static bool FocusControl(object control)
        {
            return ((System.Windows.Forms.Control)control).Focus();
        }

        internal static object DatabaseGetMailboxJobTagDetail(object database, object first, object second)
        {
            return ((SQLite)database).GetMailboxJobTagDetail((string)first, (string)second);
        }

        internal static object GetMenuTag(object menu)
        {
            return ((System.Windows.Forms.Menu)menu).Tag;
        }

        /// <summary>
        /// Cursors.WaitCursor is a shared instance, so the returned object must not be disposed.
        /// </summary>
        internal static object GetWaitCursor()
        {
            return Cursors.WaitCursor;
        }

        /// <summary>
        /// WinForms restores the per-control cursor once messages are processed again, so a call to
        /// ProcessPendingEvents can undo a wait cursor set here.
        /// </summary>
        internal static void SetCurrentCursor(object cursor)
        {
            Cursor.Current = (Cursor)cursor;
        }

        internal static int GetRegistryMigrateSID(object registry)
        {
            return ((RegistryValues)registry).MigrateSID;
        }

        /// <summary>
        /// Zero maps to false and any other value to true, so a MigrateSID of 1 or -1 both give
        /// true.
        /// </summary>
        internal static bool ConvertToBoolean(int value)
        {
            return Convert.ToBoolean(value);
        }

        internal static object GetListViewItemTag(object item)
        {
            return ((System.Windows.Forms.ListViewItem)item).Tag;
        }

        /// <summary>
        /// The value is returned exactly as RegistryValues holds it, typed as object; nothing is
        /// decoded here.
        /// </summary>
        internal static object GetRegistrySourceDCAdminPassword(object registry)
        {
            return ((RegistryValues)registry).SourceDCadminPwd;
        }

        /// <summary>
        /// Zero-based; an index outside 0..Length-1 throws IndexOutOfRangeException.
        /// </summary>
        internal static char GetCharAt(object text, int index)
        {
            return ((string)text)[index];
        }

        /// <summary>
        /// With GetStringLength and GetCharAt this lets a string be copied into a SecureString one
        /// character at a time: for "ab", length 2, append index 0 then index 1. AppendChar throws
        /// InvalidOperationException once the SecureString is read-only, ObjectDisposedException
        /// after disposal, and ArgumentOutOfRangeException beyond 65,536 characters.
        /// </summary>
        internal static void AppendSecureChar(object secureString, char value)
        {
            ((SecureString)secureString).AppendChar(value);
        }

        internal static int GetStringLength(object text)
        {
            return ((string)text).Length;
        }

        internal static object GetRegistryTargetDCAdminPassword(object registry)
        {
            return ((RegistryValues)registry).TargetDCadminPwd;
        }

        internal static object GetRegistrySourceDC(object registry)
        {
            return ((RegistryValues)registry).SourceDC;
        }

        /// <summary>
        /// Ten arguments are forwarded to SidCloner.CloneSid by position: the fifth and tenth must
        /// be SecureString and the rest strings, so a plain string in either password slot fails
        /// its cast. Nothing is returned.
        /// </summary>
        internal static void CloneAccountSid(object arg1, object arg2, object arg3, object arg4, object password1, object arg6, object arg7, object arg8, object arg9, object password2)
        {
            SidCloner.CloneSid((string)arg1, (string)arg2, (string)arg3, (string)arg4, (SecureString)password1, (string)arg6, (string)arg7, (string)arg8, (string)arg9, (SecureString)password2);
        }

        /// <summary>
        /// Only Message is returned; the inner exception and the stack trace are dropped.
        /// </summary>
        internal static object GetExceptionMessage(object exception)
        {
            return ((Exception)exception).Message;
        }

        /// <summary>
        /// The bool result is the callee's success flag; OperationsGetError reads GetError from the
        /// same MbxMigOperations instance when more detail is needed.
        /// </summary>
        internal static bool OperationsEnableUser(object operations, object first, object second)
        {
            return ((MbxMigOperations)operations).EnableUser((string)first, (string)second);
        }

        internal static object OperationsGetError(object operations)
        {
            return ((MbxMigOperations)operations).GetError();
        }

        internal static object DatabaseGetMoveParameters(object database, object first, object second)
        {
            return ((SQLite)database).GetMoveParameters((string)first, (string)second);
        }

        /// <summary>
        /// MoveParameters and BatchParameters both expose ChangePasswordAtNextLogon but are
        /// separate types, so passing one to the other's helper fails the cast.
        /// </summary>
        internal static bool MoveParametersChangePasswordAtNextLogon(object parameters)
        {
            return ((MoveParameters)parameters).ChangePasswordAtNextLogon;
        }

        internal static bool BatchParametersChangePasswordAtNextLogon(object parameters)
        {
            return ((BatchParameters)parameters).ChangePasswordAtNextLogon;
        }

        internal static bool OperationsChangePasswordAtNextLogon(object operations, object first, object second)
        {
            return ((MbxMigOperations)operations).ChangePasswordAtNextLogon((string)first, (string)second);
        }

        internal static bool DatabaseEnableMailbox(object database, object first, object second)
        {
            return ((SQLite)database).EnableMailbox((string)first, (string)second);
        }

        internal static object OperationsGetDetailMessage(object operations, object first, object second, bool flag)
        {
            return ((MbxMigOperations)operations).GetDetailMessage((string)first, (string)second, flag);
        }

        internal static bool OperationsRemoveMailbox(object operations, object first, object second, bool flag)
        {
            return ((MbxMigOperations)operations).RemoveMailbox((string)first, (string)second, flag);
        }

        /// <summary>
        /// The _MoveStatus value is passed to UpdateMailbox unchanged.
        /// </summary>
        internal static bool DatabaseUpdateMailbox(object database, object first, object second, _MoveStatus status)
        {
            return ((SQLite)database).UpdateMailbox((string)first, (string)second, status);
        }

        internal static bool DatabaseRemoveMailboxJob(object database, object first, object second)
        {
            return ((SQLite)database).RemoveMailboxJob((string)first, (string)second);
        }

        internal static bool DatabaseDeleteMailbox(object database, object first, object second)
        {
            return ((SQLite)database).DeleteMailbox((string)first, (string)second);
        }

        internal static bool DatabaseResetMailboxCurrentJob(object database, object first, object second)
        {
            return ((SQLite)database).ResetMailboxCurrentJob((string)first, (string)second);
        }

        internal static object GetRegistryTargetPES(object registry)
        {
            return ((RegistryValues)registry).TargetPES;
        }

        internal static object GetRegistryTargetADMTexe(object registry)
        {
            return ((RegistryValues)registry).TargetADMTexe;
        }

        internal static object DatabaseGetSAMaccountName(object database, object first, object second)
        {
            return ((SQLite)database).GetSAMaccountName((string)first, (string)second);
        }

        /// <summary>
        /// The five strings are forwarded in the order given; the helper does not check or reorder
        /// them.
        /// </summary>
        internal static bool OperationsMigratePasswordUsingADMT(object operations, object arg1, object arg2, object arg3, object arg4, object arg5)
        {
            return ((MbxMigOperations)operations).MigratePasswordUsingADMT((string)arg1, (string)arg2, (string)arg3, (string)arg4, (string)arg5);
        }

        /// <summary>
        /// Six strings, a MoveParameters object and two flags go through in order; MoveMailboxEx
        /// below takes the same list plus a third flag.
        /// </summary>
        internal static bool OperationsMoveMailbox(object operations, object arg1, object arg2, object arg3, object arg4, object arg5, object arg6, object parameters, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).MoveMailbox((string)arg1, (string)arg2, (string)arg3, (string)arg4, (string)arg5, (string)arg6, (MoveParameters)parameters, flag1, flag2);
        }

        internal static int GetRegistrySourceMFA(object registry)
        {
            return ((RegistryValues)registry).SourceMFA;
        }

        internal static bool OperationsMoveMailboxEx(object operations, object arg1, object arg2, object arg3, object arg4, object arg5, object arg6, object parameters, bool flag1, bool flag2, bool flag3)
        {
            return ((MbxMigOperations)operations).MoveMailboxEx((string)arg1, (string)arg2, (string)arg3, (string)arg4, (string)arg5, (string)arg6, (MoveParameters)parameters, flag1, flag2, flag3);
        }

        internal static bool DatabaseMoveMailbox(object database, object first, object second)
        {
            return ((SQLite)database).MoveMailbox((string)first, (string)second);
        }

        internal static bool OperationsDeleteX500FromSourceMailbox(object operations, object arg1, object arg2, object arg3)
        {
            return ((MbxMigOperations)operations).DeleteX500FromSourceMailbox((string)arg1, (string)arg2, (string)arg3);
        }

        internal static bool OperationsRemoveUser(object operations, object first, object second)
        {
            return ((MbxMigOperations)operations).RemoveUser((string)first, (string)second);
        }

        /// <summary>
        /// DoEvents runs every queued message on the calling thread before returning, so other
        /// event handlers of the form can execute re-entrantly in the middle of the caller's work.
        /// </summary>
        internal static void ProcessPendingEvents()
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Blocks the calling thread, and on the UI thread the form stops repainting for that long.
        /// Zero yields the rest of the time slice, -1 (Timeout.Infinite) never returns, and any
        /// other negative value throws ArgumentOutOfRangeException.
        /// </summary>
        internal static void SleepMilliseconds(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        internal static object DatabaseGetAcceptedDomainDetail(object database, object domain)
        {
            return ((SQLite)database).GetAcceptedDomainDetail((string)domain);
        }

        /// <summary>
        /// The detail must be an AcceptedDomainDetailItem; a null detail throws
        /// NullReferenceException here rather than returning null.
        /// </summary>
        internal static object GetAcceptedDomainUsageLocation(object detail)
        {
            return ((AcceptedDomainDetailItem)detail).UsageLocation;
        }

        internal static int GetRegistryTargetMFA(object registry)
        {
            return ((RegistryValues)registry).TargetMFA;
        }

        internal static bool OperationsSetUsageLocation(object operations, object arg1, object arg2, object arg3, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).SetUsageLocation((string)arg1, (string)arg2, (string)arg3, flag1, flag2);
        }

        internal static object GetAcceptedDomainDefaultUserLicense(object detail)
        {
            return ((AcceptedDomainDetailItem)detail).DefaultUserLicense;
        }

        internal static bool OperationsSetUserDefaultLicense(object operations, object arg1, object arg2, object arg3, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).SetUserDefaultLicense((string)arg1, (string)arg2, (string)arg3, flag1, flag2);
        }

        /// <summary>
        /// Only ComboBoxItem instances pass this cast; a plain string added to the combo box items
        /// throws InvalidCastException.
        /// </summary>
        internal static object GetComboBoxItemValue(object item)
        {
            return ((ComboBoxItem)item).Value;
        }

        internal static bool DatabaseSetBatchMoveDatabase(object database, object arg1, object arg2, object arg3)
        {
            return ((SQLite)database).SetBatchMoveDatabase((string)arg1, (string)arg2, (string)arg3);
        }

        /// <summary>
        /// Mutates the caller's BatchParameters object in place, so later readers of that same
        /// instance see the new ArchiveDatabase.
        /// </summary>
        internal static void SetBatchArchiveDatabase(object parameters, object archiveDatabase)
        {
            ((BatchParameters)parameters).ArchiveDatabase = (string)archiveDatabase;
        }

        /// <summary>
        /// Uses Json.NET's default settings; a null value serializes to the text "null", and the
        /// result is a string typed as object.
        /// </summary>
        internal static object SerializeToJson(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        internal static bool DatabaseSetBatchMoveParameters(object database, object arg1, object arg2, object arg3)
        {
            return ((SQLite)database).SetBatchMoveParameters((string)arg1, (string)arg2, (string)arg3);
        }

        internal static bool OperationsStartBatch(object operations, object first, object second, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).StartBatch((string)first, (string)second, flag1, flag2);
        }

        internal static bool OperationsStartBatchEx(object operations, object first, object second, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).StartBatchEx((string)first, (string)second, flag1, flag2);
        }

        internal static bool DatabaseMoveBatch(object database, object arg1, object arg2, object arg3, object arg4)
        {
            return ((SQLite)database).MoveBatch((string)arg1, (string)arg2, (string)arg3, (string)arg4);
        }

        /// <summary>
        /// The endpoint and batch helpers take BatchParameters, while the mailbox move helpers take
        /// MoveParameters; the two are not interchangeable.
        /// </summary>
        internal static bool OperationsMigrationEndpoint(object operations, object first, object second, object parameters, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).MigrationEndpoint((string)first, (string)second, (BatchParameters)parameters, flag1, flag2);
        }

        internal static bool OperationsMigrationEndpointEx(object operations, object first, object second, object parameters, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).MigrationEndpointEx((string)first, (string)second, (BatchParameters)parameters, flag1, flag2);
        }

        internal static bool OperationsMigrationBatch(object operations, object arg1, object arg2, object arg3, object arg4, object arg5, object arg6, object parameters, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).MigrationBatch((string)arg1, (string)arg2, (string)arg3, (string)arg4, (string)arg5, (string)arg6, (BatchParameters)parameters, flag1, flag2);
        }

        internal static bool OperationsMigrationBatchEx(object operations, object arg1, object arg2, object arg3, object arg4, object arg5, object arg6, object parameters, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).MigrationBatchEx((string)arg1, (string)arg2, (string)arg3, (string)arg4, (string)arg5, (string)arg6, (BatchParameters)parameters, flag1, flag2);
        }

        internal static bool OperationsCompleteBatch(object operations, object first, object second, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).CompleteBatch((string)first, (string)second, flag1, flag2);
        }

        internal static bool OperationsCompleteBatchEx(object operations, object first, object second, bool flag1, bool flag2)
        {
            return ((MbxMigOperations)operations).CompleteBatchEx((string)first, (string)second, flag1, flag2);
        }

        internal static bool DatabaseSetMailboxMoveDatabase(object database, object arg1, object arg2, object arg3)
        {
            return ((SQLite)database).SetMailboxMoveDatabase((string)arg1, (string)arg2, (string)arg3);
        }

        internal static void SetSubItemText(object subItem, object text)
        {
            ((System.Windows.Forms.ListViewItem.ListViewSubItem)subItem).Text = (string)text;
        }

        /// <summary>
        /// Only KeyPressEventArgs is accepted; KeyEventArgs from KeyDown or KeyUp fails the cast.
        /// </summary>
        internal static char GetKeyChar(object args)
        {
            return ((KeyPressEventArgs)args).KeyChar;
        }

        internal static object GetListViewItemText(object item)
        {
            // A ListViewItem's Text is the text shown in its first column, the same as its first
            // sub-item.
            return ((System.Windows.Forms.ListViewItem)item).Text;
        }
    }
}
