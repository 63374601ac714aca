/*
 * Static helpers on Form1 that take loosely typed object arguments, cast each one to a concrete
 * WinForms, System.Drawing, MbxMigLib, SQLite or LiveCharts type, and then make a single call or
 * read or set a single property. None of these methods touches a field of the form or calls
 * another helper. The caller chains them: for example, GetMousePosition feeds PointToClientOf,
 * then HitTestListView, then GetHitItem or GetHitSubItem, and GetGridColumns feeds
 * GetCollectionEnumerator and then GetEnumeratorCurrent. A wrong runtime type throws
 * InvalidCastException at the cast. A null argument passes the cast but throws at the member
 * access, except where a method notes otherwise.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
  public partial class Form1 : Form
  {
    #region Text helpers
    /// <summary>
    /// Substring throws ArgumentOutOfRangeException when start plus length runs past the end, so
    /// for "abc" the arguments (1, 3) fail while (1, 2) returns "bc".
    /// </summary>
    internal static object SubstringOf(object text, int start, int length)
    {
      return ((string)text).Substring(start, length);
    }

    /// <summary>
    /// A null argument casts to string without error, so null and "" both return true here and no
    /// exception is raised.
    /// </summary>
    internal static bool IsNullOrEmptyString(object text)
    {
      return string.IsNullOrEmpty((string)text);
    }

    /// <summary>
    /// args must be an object array at runtime. A string[] also passes the cast through array
    /// covariance. Placeholders beyond the array length, such as {2} with two arguments, throw
    /// FormatException.
    /// </summary>
    internal static object FormatWithArgs(object format, object args)
    {
      return string.Format((string)format, (object[])args);
    }

    /// <summary>
    /// The argument is passed as a single value, so a "{0}" placeholder receives arg itself, even
    /// when arg is an array.
    /// </summary>
    internal static object FormatSingle(object format, object arg)
    {
      return string.Format((string)format, arg);
    }

    /// <summary>
    /// ToLower() with no arguments uses the current culture, so the result can differ between
    /// machines with different locale settings.
    /// </summary>
    internal static object ToLowerString(object text)
    {
      return ((string)text).ToLower();
    }

    /// <summary>
    /// Same call as ToLowerString, so both return identical results for the same input.
    /// </summary>
    internal static object ToLowerText(object text)
    {
      return ((string)text).ToLower();
    }

    /// <summary>
    /// The string overload of IndexOf compares with the current culture. It returns -1 when value
    /// is absent and 0 when value is empty.
    /// </summary>
    internal static int IndexOfText(object text, object value)
    {
      return ((string)text).IndexOf((string)value);
    }

    /// <summary>
    /// Throws FormatException for non-numeric text such as "12a" and OverflowException for values
    /// outside the int range, for example "3000000000".
    /// </summary>
    internal static int ParseInt(object text)
    {
      return int.Parse((string)text);
    }
    #endregion

    #region Colors and cursors
    internal static Color GetRedColor()
    {
      return Color.Red;
    }

    internal static Color GetWhiteColor()
    {
      return Color.White;
    }

    internal static Color GetLightGrayColor()
    {
      return Color.LightGray;
    }

    internal static Color GetSnowColor()
    {
      return Color.Snow;
    }

    internal static Color GetGreenColor()
    {
      return Color.Green;
    }

    /// <summary>
    /// Each component must be in 0 to 255, or ArgumentException is thrown. Alpha is fixed at 255,
    /// fully opaque.
    /// </summary>
    internal static Color ColorFromRgb(int red, int green, int blue)
    {
      return Color.FromArgb(red, green, blue);
    }

    /// <summary>
    /// The alpha channel sits in the high byte of the 32-bit value, so a value whose top byte is
    /// zero gives a fully transparent color.
    /// </summary>
    internal static Color ColorFromArgbValue(int argb)
    {
      return Color.FromArgb(argb);
    }

    /// <summary>
    /// Color equality also compares whether a color is named, so Color.Red compared with
    /// ColorFromRgb(255, 0, 0) is false even though the ARGB values match.
    /// </summary>
    internal static bool ColorsEqual(Color first, Color second)
    {
      return first == second;
    }

    internal static object GetHandCursor()
    {
      return Cursors.Hand;
    }

    internal static object GetDefaultCursor()
    {
      return Cursors.Default;
    }

    /// <summary>
    /// Returns screen coordinates. PointToClientOf converts them before a point is passed to
    /// HitTestListView.
    /// </summary>
    internal static Point GetMousePosition()
    {
      return Control.MousePosition;
    }
    #endregion

    #region MbxMigLib items
    internal static object GetAcceptedDomainName(object item)
    {
      return ((AcceptedDomainItem)item).AcceptedDomain;
    }

    /// <summary>
    /// The cast needs exactly List&lt;AcceptedDomainItem&gt;. A list of any other element type
    /// fails the cast, even if it holds the same data.
    /// </summary>
    internal static int GetAcceptedDomainCount(object list)
    {
      return ((List<AcceptedDomainItem>)list).Count;
    }

    /// <summary>
    /// Like GetAcceptedDomainCount, this needs the exact List&lt;DatabaseItem&gt; type.
    /// </summary>
    internal static int GetDatabaseCount(object list)
    {
      return ((List<DatabaseItem>)list).Count;
    }

    internal static object GetDatabaseName(object item)
    {
      return ((DatabaseItem)item).MailboxDatabase;
    }

    internal static bool IsDatabaseMounted(object item)
    {
      return ((DatabaseItem)item).IsMounted;
    }

    internal static object GetDatabaseSize(object item)
    {
      return ((DatabaseItem)item).DatabaseSize;
    }

    internal static object GetArchiveDatabase(object parameters)
    {
      return ((BatchParameters)parameters).ArchiveDatabase;
    }

    internal static object GetMoveStatusDetail(object mailbox)
    {
      return ((MailboxItem)mailbox).MoveStatusDetail;
    }

    internal static object GetMailboxName(object mailbox)
    {
      return ((MailboxItem)mailbox).Mailbox;
    }

    internal static object GetMailboxDisplayName(object mailbox)
    {
      return ((MailboxItem)mailbox).DisplayName;
    }

    /// <summary>
    /// Returns the text from MailboxItem.GetMoveStatus, whereas GetMailboxMoveStatus returns the
    /// raw _MoveStatus value.
    /// </summary>
    internal static object GetMailboxMoveStatusText(object mailbox)
    {
      return ((MailboxItem)mailbox).GetMoveStatus();
    }

    /// <summary>
    /// Text form of the status. GetMailboxSystemStatus returns the _SystemStatus value itself.
    /// </summary>
    internal static object GetMailboxSystemStatusText(object mailbox)
    {
      return ((MailboxItem)mailbox).GetSystemStatus();
    }

    internal static _SystemStatus GetMailboxSystemStatus(object mailbox)
    {
      return ((MailboxItem)mailbox).SystemStatus;
    }

    internal static _MoveStatus GetMailboxMoveStatus(object mailbox)
    {
      return ((MailboxItem)mailbox).MoveStatus;
    }

    internal static int GetMailboxBatchId(object mailbox)
    {
      return ((MailboxItem)mailbox).BatchId;
    }

    internal static _JobStatus GetMailboxJobStatus(object mailbox)
    {
      return ((MailboxItem)mailbox).JobStatus;
    }

    internal static object GetMailboxDatabase(object mailbox)
    {
      return ((MailboxItem)mailbox).MailboxDatabase;
    }

    internal static object GetJobStatusDetail(object mailbox)
    {
      return ((MailboxItem)mailbox).JobStatusDetail;
    }

    internal static object GetSamAccountName(object mailbox)
    {
      return ((MailboxItem)mailbox).SAMaccountName;
    }

    internal static object GetMoveParameters(object mailbox)
    {
      return ((MailboxItem)mailbox).MoveParameters;
    }

    /// <summary>
    /// Takes the MoveStatusDetail object returned by GetMoveStatusDetail, not the mailbox item.
    /// </summary>
    internal static object GetStatusDetail(object detail)
    {
      return ((MoveStatusDetail)detail).StatusDetail;
    }

    internal static object GetPercentComplete(object detail)
    {
      return ((MoveStatusDetail)detail).PercentComplete;
    }

    internal static object GetTotalMailboxSize(object detail)
    {
      return ((MoveStatusDetail)detail).TotalMailboxSize;
    }
    #endregion

    #region SQLite calls
    /// <summary>
    /// Reads the error reported by the SQLite wrapper, for use after a call such as
    /// DeleteAcceptedDomain returns false.
    /// </summary>
    internal static object GetSqliteError(object sqlite)
    {
      return ((SQLite)sqlite).GetError();
    }

    internal static bool DeleteAcceptedDomain(object sqlite, object domain)
    {
      return ((SQLite)sqlite).DeleteAcceptedDomain((string)domain);
    }

    internal static object GetAcceptedDomainExceptions(object sqlite, object domain)
    {
      return ((SQLite)sqlite).GetAcceptedDomainExceptions((string)domain);
    }

    /// <summary>
    /// Both the domain and the exceptions are cast to string, so a null exceptions argument passes
    /// through to SetAcceptedDomainExceptions unchanged.
    /// </summary>
    internal static bool SetAcceptedDomainExceptions(object sqlite, object domain, object exceptions)
    {
      return ((SQLite)sqlite).SetAcceptedDomainExceptions((string)domain, (string)exceptions);
    }

    /// <summary>
    /// The two string keys are passed on in the same order they are received.
    /// </summary>
    internal static object GetBatchParameters(object sqlite, object first, object second)
    {
      return ((SQLite)sqlite).GetBatchParameters((string)first, (string)second);
    }

    internal static object GetBatchTargetDatabase(object sqlite, object first, object second)
    {
      return ((SQLite)sqlite).GetBatchTargetDatabase((string)first, (string)second);
    }
    #endregion

    #region ListView helpers
    /// <summary>
    /// The sub-item color shows only when UseItemStyleForSubItems on the owning item is false.
    /// Otherwise the item's own style is drawn.
    /// </summary>
    internal static void SetSubItemForeColor(object subItem, Color color)
    {
      ((ListViewItem.ListViewSubItem)subItem).ForeColor = color;
    }

    internal static Color GetSubItemForeColor(object subItem)
    {
      return ((ListViewItem.ListViewSubItem)subItem).ForeColor;
    }

    /// <summary>
    /// Set this to false before applying per-sub-item colors with SetSubItemForeColor.
    /// </summary>
    internal static void SetUseItemStyleForSubItems(object item, bool value)
    {
      ((ListViewItem)item).UseItemStyleForSubItems = value;
    }

    internal static void SetItemBackColor(object item, Color color)
    {
      ((ListViewItem)item).BackColor = color;
    }

    internal static void SetItemForeColor(object item, Color color)
    {
      ((ListViewItem)item).ForeColor = color;
    }

    /// <summary>
    /// The point must be in the list view's client coordinates. A point from GetMousePosition has
    /// to go through PointToClientOf first.
    /// </summary>
    internal static object HitTestListView(object listView, Point point)
    {
      return ((ListView)listView).HitTest(point);
    }

    /// <summary>
    /// Is null when the point lies outside any sub-item, so check the result before passing it to
    /// IndexOfSubItem.
    /// </summary>
    internal static object GetHitSubItem(object hitInfo)
    {
      return ((ListViewHitTestInfo)hitInfo).SubItem;
    }

    internal static object GetHitItem(object hitInfo)
    {
      return ((ListViewHitTestInfo)hitInfo).Item;
    }

    /// <summary>
    /// Returns the zero-based column position of the sub-item, or -1 when it is not in the
    /// collection.
    /// </summary>
    internal static int IndexOfSubItem(object subItems, object subItem)
    {
      return ((ListViewItem.ListViewSubItemCollection)subItems).IndexOf((ListViewItem.ListViewSubItem)subItem);
    }

    internal static void RemoveListViewItem(object items, object item)
    {
      ((ListView.ListViewItemCollection)items).Remove((ListViewItem)item);
    }
    #endregion

    #region ToolTip helpers
    internal static object GetToolTipText(object toolTip, object control)
    {
      return ((ToolTip)toolTip).GetToolTip((Control)control);
    }

    /// <summary>
    /// window must be the same control the tip was shown on with ShowToolTip, or the visible tip
    /// stays up.
    /// </summary>
    internal static void HideToolTip(object toolTip, object window)
    {
      ((ToolTip)toolTip).Hide((IWin32Window)window);
    }

    internal static void SetToolTipUseFading(object toolTip, bool value)
    {
      ((ToolTip)toolTip).UseFading = value;
    }

    internal static void SetToolTipUseAnimation(object toolTip, bool value)
    {
      ((ToolTip)toolTip).UseAnimation = value;
    }

    /// <summary>
    /// Delay values here and in the next two setters are milliseconds.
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

    internal static void SetToolTipBackColor(object toolTip, Color color)
    {
      ((ToolTip)toolTip).BackColor = color;
    }

    internal static void SetToolTipForeColor(object toolTip, Color color)
    {
      ((ToolTip)toolTip).ForeColor = color;
    }

    internal static void SetToolTipIsBalloon(object toolTip, bool value)
    {
      ((ToolTip)toolTip).IsBalloon = value;
    }

    /// <summary>
    /// x and y are relative to window's client area, and duration is in milliseconds.
    /// </summary>
    internal static void ShowToolTip(object toolTip, object text, object window, int x, int y, int duration)
    {
      ((ToolTip)toolTip).Show((string)text, (IWin32Window)window, x, y, duration);
    }

    /// <summary>
    /// These three draw calls are used inside a Draw event handler, which the ToolTip raises when
    /// OwnerDraw is enabled. Calling them in this order paints the background, then the border,
    /// then the text on top.
    /// </summary>
    internal static void DrawToolTipBackground(object args)
    {
      ((DrawToolTipEventArgs)args).DrawBackground();
    }

    internal static void DrawToolTipBorder(object args)
    {
      ((DrawToolTipEventArgs)args).DrawBorder();
    }

    internal static void DrawToolTipText(object args)
    {
      ((DrawToolTipEventArgs)args).DrawText();
    }
    #endregion

    #region Control helpers
    internal static Point GetMouseLocation(object args)
    {
      return ((MouseEventArgs)args).Location;
    }

    internal static void SetControlCursor(object control, object cursor)
    {
      ((Control)control).Cursor = (Cursor)cursor;
    }

    internal static Point PointToClientOf(object control, Point point)
    {
      return ((Control)control).PointToClient(point);
    }

    /// <summary>
    /// With copy true the data stays on the clipboard after the application exits. The clipboard
    /// call needs an STA thread.
    /// </summary>
    internal static void SetClipboardData(object data, bool copy)
    {
      Clipboard.SetDataObject(data, copy);
    }

    internal static DialogResult ShowMessageBox(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
      return MessageBox.Show((string)text, (string)caption, buttons, icon);
    }

    /// <summary>
    /// index is zero-based. Out-of-range values throw ArgumentOutOfRangeException, and the same
    /// applies to RemoveComboBoxItemAt.
    /// </summary>
    internal static object GetComboBoxItem(object items, int index)
    {
      return ((ComboBox.ObjectCollection)items)[index];
    }

    internal static void RemoveComboBoxItemAt(object items, int index)
    {
      ((ComboBox.ObjectCollection)items).RemoveAt(index);
    }

    internal static int GetComboBoxItemCount(object items)
    {
      return ((ComboBox.ObjectCollection)items).Count;
    }

    internal static void SetMaximizeBox(object form, bool value)
    {
      ((Form)form).MaximizeBox = value;
    }

    internal static void SetStartPosition(object form, FormStartPosition position)
    {
      ((Form)form).StartPosition = position;
    }

    /// <summary>
    /// Blocks until the dialog closes and returns its DialogResult.
    /// </summary>
    internal static DialogResult ShowFormDialog(object form)
    {
      return ((Form)form).ShowDialog();
    }

    internal static void SetControlText(object control, object text)
    {
      ((Control)control).Text = (string)text;
    }

    internal static void SetControlEnabled(object control, bool value)
    {
      ((Control)control).Enabled = value;
    }

    internal static void SetControlVisible(object control, bool value)
    {
      ((Control)control).Visible = value;
    }

    internal static void SetControlLocation(object control, Point location)
    {
      ((Control)control).Location = location;
    }

    internal static Point GetControlLocation(object control)
    {
      return ((Control)control).Location;
    }
    #endregion

    #region DataGridView helpers
    internal static object GetGridRows(object grid)
    {
      return ((DataGridView)grid).Rows;
    }

    internal static void ClearGridRows(object rows)
    {
      ((DataGridViewRowCollection)rows).Clear();
    }

    internal static void SetGridScrollBars(object grid, ScrollBars scrollBars)
    {
      ((DataGridView)grid).ScrollBars = scrollBars;
    }

    internal static void SetEnableHeadersVisualStyles(object grid, bool value)
    {
      ((DataGridView)grid).EnableHeadersVisualStyles = value;
    }

    internal static object GetGridColumns(object grid)
    {
      return ((DataGridView)grid).Columns;
    }

    /// <summary>
    /// DataGridViewColumnCollection derives from BaseCollection, so the result of GetGridColumns
    /// can be passed here.
    /// </summary>
    internal static object GetCollectionEnumerator(object collection)
    {
      return ((BaseCollection)collection).GetEnumerator();
    }

    /// <summary>
    /// Current is valid only after MoveNext on the enumerator has returned true.
    /// </summary>
    internal static object GetEnumeratorCurrent(object enumerator)
    {
      return ((IEnumerator)enumerator).Current;
    }

    internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
    {
      return Type.GetTypeFromHandle(handle);
    }

    internal static void SetColumnValueType(object column, Type type)
    {
      ((DataGridViewColumn)column).ValueType = type;
    }

    internal static object GetBandDefaultCellStyle(object band)
    {
      return ((DataGridViewBand)band).DefaultCellStyle;
    }

    internal static void SetCellStyleAlignment(object style, DataGridViewContentAlignment alignment)
    {
      ((DataGridViewCellStyle)style).Alignment = alignment;
    }

    internal static object GetColumnHeaderCell(object column)
    {
      return ((DataGridViewColumn)column).HeaderCell;
    }

    internal static object GetCellStyle(object cell)
    {
      return ((DataGridViewCell)cell).Style;
    }

    internal static void SetColumnSortMode(object column, DataGridViewColumnSortMode sortMode)
    {
      ((DataGridViewColumn)column).SortMode = sortMode;
    }

    internal static object GetColumnHeaderText(object column)
    {
      return ((DataGridViewColumn)column).HeaderText;
    }

    internal static void SetCellStyleBackColor(object style, Color color)
    {
      ((DataGridViewCellStyle)style).BackColor = color;
    }

    /// <summary>
    /// values is one row's cell values in column order. The return value is the index of the new
    /// row.
    /// </summary>
    internal static int AddGridRow(object rows, object values)
    {
      return ((DataGridViewRowCollection)rows).Add((object[])values);
    }

    internal static int GetGridRowCount(object rows)
    {
      return ((DataGridViewRowCollection)rows).Count;
    }

    /// <summary>
    /// Returns null when the grid has no current cell, so check the result before passing it to
    /// SetCellSelected.
    /// </summary>
    internal static object GetCurrentCell(object grid)
    {
      return ((DataGridView)grid).CurrentCell;
    }

    internal static void SetCellSelected(object cell, bool value)
    {
      ((DataGridViewCell)cell).Selected = value;
    }
    #endregion

    #region Chart helpers
    /// <summary>
    /// Casts to the WPF Series type of LiveCharts, so a series object from another chart library
    /// fails the cast.
    /// </summary>
    internal static void SetSeriesTitle(object series, object title)
    {
      ((LiveCharts.Wpf.Series)series).Title = (string)title;
    }
    #endregion
  }
}
