/*
 * Gives Form3 a set of static setters, getters and event-wiring helpers that take untyped objects,
 * cast them to Windows Forms types and apply one designer-style step each, such as setting a
 * property, attaching a handler or adding children. Collection getters return the live collection
 * as object, so a caller chains them: GetListViewColumns feeds AddColumnHeaders and GetControls
 * feeds AddControl. A wrong type makes the cast throw InvalidCastException, and a null target
 * throws NullReferenceException on member access. NoInlining makes each helper a real call frame
 * instead of being folded into its caller by the JIT. The nested delegate types declare signatures
 * for callbacks into the form's controls.
 */
using MbxMigLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Form3 : Form
    {
        /// <summary>
        /// Callback signature that receives only the combo box to act on.
        /// </summary>
        private delegate void ComboBoxCallback(ComboBox control);

        private delegate void SetComboBoxIndexCallback(ComboBox control, int index);

        /// <summary>
        /// Callback signature that carries an outcome flag, the list row to update, and status and
        /// detail text for it.
        /// </summary>
        private delegate void UpdateItemStatusCallback(bool errorSuccess, ListViewItem lvi, string status, string info);

        private delegate void SetImageListCallback(ImageList imageList);

        private delegate void AddComboBoxItemCallback(ComboBox control, ComboBoxItem item);

        private delegate void AddListViewItemCallback(ListViewItem item);

        /// <summary>
        /// Unlike the other callbacks this one returns a value, the list row at the given position.
        /// </summary>
        private delegate ListViewItem GetListViewItemCallback(int index);

        private delegate void SetTextCallback(string text);

        private delegate void EnableControlsCallback(bool enable);

        /// <summary>
        /// Same shape as UpdateItemStatusCallback plus a list of mailbox dependency items for the
        /// row.
        /// </summary>
        private delegate void UpdateItemDependenciesCallback(bool errorSuccess, ListViewItem lvi, string status, string info, List<MailboxDependencyItem> msg);

        /// <summary>
        /// The cast to Control lets this work for any control type; a PictureBox also has
        /// SetPictureBoxTabIndex, which casts more narrowly.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabIndex(object e, int o)
        {
            ((Control)e).TabIndex = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddEnterHandler(object e, object o)
        {
            ((Control)e).Enter += (EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoSize(object e, bool o)
        {
            ((Control)e).AutoSize = o;
        }

        /// <summary>
        /// Returns the ListView's own column collection, not a copy, so AddColumnHeaders changes
        /// the list view directly when handed this result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListViewColumns(object e)
        {
            return ((ListView)e).Columns;
        }

        /// <summary>
        /// Expects a ColumnHeader array; an array of another element type fails the cast before
        /// anything is added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddColumnHeaders(object e, object o)
        {
            ((ListView.ColumnHeaderCollection)e).AddRange((ColumnHeader[])o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFullRowSelect(object e, bool o)
        {
            ((ListView)e).FullRowSelect = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetGridLines(object e, bool o)
        {
            ((ListView)e).GridLines = o;
        }

        /// <summary>
        /// With ColumnHeaderStyle.Nonclickable, clicking a header raises no ColumnClick event; with
        /// None, no header row is drawn.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHeaderStyle(object e, ColumnHeaderStyle o)
        {
            ((ListView)e).HeaderStyle = o;
        }

        /// <summary>
        /// When false, the selected rows stay highlighted after the list view loses focus.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetHideSelection(object e, bool o)
        {
            ((ListView)e).HideSelection = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMultiSelect(object e, bool o)
        {
            ((ListView)e).MultiSelect = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabStop(object e, bool o)
        {
            ((Control)e).TabStop = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseCompatibleStateImageBehavior(object e, bool o)
        {
            ((ListView)e).UseCompatibleStateImageBehavior = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListViewView(object e, View o)
        {
            ((ListView)e).View = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddClickHandler(object e, object o)
        {
            ((Control)e).Click += (EventHandler)o;
        }

        /// <summary>
        /// The cast requires a MouseEventHandler; a plain EventHandler passed here throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddMouseMoveHandler(object e, object o)
        {
            ((Control)e).MouseMove += (MouseEventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetColumnHeaderText(object e, object o)
        {
            ((ColumnHeader)e).Text = (string)o;
        }

        /// <summary>
        /// Width is in pixels, so passing 120 gives a column 120 pixels wide.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetColumnHeaderWidth(object e, int o)
        {
            ((ColumnHeader)e).Width = o;
        }

        /// <summary>
        /// Casting to ButtonBase covers Button, CheckBox and RadioButton alike.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseVisualStyleBackColor(object e, bool o)
        {
            ((ButtonBase)e).UseVisualStyleBackColor = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDropDownStyle(object e, ComboBoxStyle o)
        {
            ((ComboBox)e).DropDownStyle = o;
        }

        /// <summary>
        /// Casting to ListControl lets this apply to both ComboBox and ListBox.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormattingEnabled(object e, bool o)
        {
            ((ListControl)e).FormattingEnabled = o;
        }

        /// <summary>
        /// Casts to the Windows Forms timer, whose Tick runs on the UI thread; other timer types
        /// fail the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTimerTickHandler(object e, object o)
        {
            ((System.Windows.Forms.Timer)e).Tick += (EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddCheckedChangedHandler(object e, object o)
        {
            ((CheckBox)e).CheckedChanged += (EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCheckBoxChecked(object e, bool o)
        {
            ((CheckBox)e).Checked = o;
        }

        /// <summary>
        /// Setting CheckState to Indeterminate also makes Checked return true, so this and
        /// SetCheckBoxChecked overlap.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCheckState(object e, CheckState o)
        {
            ((CheckBox)e).CheckState = o;
        }

        /// <summary>
        /// Reads the current system colour for control faces, so the value follows the user's theme
        /// instead of being a fixed colour.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetControlColor()
        {
            return SystemColors.Control;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBackColor(object e, Color o)
        {
            ((Control)e).BackColor = o;
        }

        /// <summary>
        /// Returns the live child collection; pass it to AddControl to parent a new control here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControls(object e)
        {
            return ((Control)e).Controls;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControl(object e, object o)
        {
            ((Control.ControlCollection)e).Add((Control)o);
        }

        /// <summary>
        /// Same effect as SetTabStop, but the cast to GroupBox rejects any other control type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetGroupBoxTabStop(object e, bool o)
        {
            ((GroupBox)e).TabStop = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTextAlign(object e, HorizontalAlignment o)
        {
            ((TextBox)e).TextAlign = o;
        }

        /// <summary>
        /// Expects a ComboBox.ObjectCollection, that is a combo box's Items, and an object array;
        /// each element becomes one entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddComboBoxItems(object e, object o)
        {
            ((ComboBox.ObjectCollection)e).AddRange((object[])o);
        }

        /// <summary>
        /// Result is returned as object and becomes an Image only when SetPictureBoxImage casts it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceImage()
        {
            return Properties.Resources.TURYhujCFy();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxImage(object e, object o)
        {
            ((PictureBox)e).Image = (Image)o;
        }

        /// <summary>
        /// Modes such as StretchImage or Zoom resize the picture to the box; Normal draws it at its
        /// own size from the top-left.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxSizeMode(object e, PictureBoxSizeMode o)
        {
            ((PictureBox)e).SizeMode = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxTabIndex(object e, int o)
        {
            ((PictureBox)e).TabIndex = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxTabStop(object e, bool o)
        {
            ((PictureBox)e).TabStop = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDoubleClickHandler(object e, object o)
        {
            ((Control)e).DoubleClick += (EventHandler)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddLeaveHandler(object e, object o)
        {
            ((Control)e).Leave += (EventHandler)o;
        }

        /// <summary>
        /// The Checked value has a visible effect only when ShowCheckBox is true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDateTimePickerChecked(object e, bool o)
        {
            ((DateTimePicker)e).Checked = o;
        }

        /// <summary>
        /// The custom pattern is used only when the picker's Format is DateTimePickerFormat.Custom,
        /// set through SetDateTimePickerFormat.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCustomFormat(object e, object o)
        {
            ((DateTimePicker)e).CustomFormat = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDateTimePickerFormat(object e, DateTimePickerFormat o)
        {
            ((DateTimePicker)e).Format = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetShowCheckBox(object e, bool o)
        {
            ((DateTimePicker)e).ShowCheckBox = o;
        }

        /// <summary>
        /// The design-time scale base; at runtime Windows Forms compares it with the current font
        /// or DPI under the mode set by SetAutoScaleMode to rescale children.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleDimensions(object e, SizeF o)
        {
            ((ContainerControl)e).AutoScaleDimensions = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(object e, AutoScaleMode o)
        {
            ((ContainerControl)e).AutoScaleMode = o;
        }

        /// <summary>
        /// ClientSize excludes borders and title bar, so the outer window ends up larger than the
        /// size given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClientSize(object e, Size o)
        {
            ((Form)e).ClientSize = o;
        }

        /// <summary>
        /// Behaves the same as GetControls; both return the Controls collection of whatever control
        /// is passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFormControls(object e)
        {
            return ((Control)e).Controls;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormBorderStyle(object e, FormBorderStyle o)
        {
            ((Form)e).FormBorderStyle = o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetName(object e, object o)
        {
            ((Control)e).Name = (string)o;
        }

        /// <summary>
        /// Passing false ends layout suspension without running pending layout;
        /// PerformControlLayout then runs it once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object e, bool o)
        {
            ((Control)e).ResumeLayout(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object e)
        {
            ((Control)e).PerformLayout();
        }

        /// <summary>
        /// Ends batch initialisation on a component implementing ISupportInitialize; other types
        /// fail the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EndInit(object e)
        {
            ((System.ComponentModel.ISupportInitialize)e).EndInit();
        }

        /// <summary>
        /// Same body as ResumeControlLayout, used for the form itself; it is usually followed by
        /// PerformFormLayout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeFormLayout(object e, bool o)
        {
            ((Control)e).ResumeLayout(o);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformFormLayout(object e)
        {
            ((Control)e).PerformLayout();
        }
    }
}
