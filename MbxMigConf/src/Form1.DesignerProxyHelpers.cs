using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using LiveCharts;
using LiveCharts.Wpf;
using MbxMigConf;
using MbxMigLib;
using Newtonsoft.Json;
using Application = System.Windows.Forms.Application;
using Color = System.Drawing.Color;
using ComboBox = System.Windows.Forms.ComboBox;
using ComboBoxItem = MbxMigConf.ComboBoxItem;
using Point = System.Drawing.Point;
using ProgressBar = System.Windows.Forms.ProgressBar;
using Size = System.Drawing.Size;
using Timer = System.Windows.Forms.Timer;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Every helper here takes its target as object and casts it. A target of the wrong type
        /// throws InvalidCastException, and a null target throws NullReferenceException. A null o
        /// is stored as null; a non-string o throws.
        /// </summary>
        internal static void SetUsageLocation(object e, object o) => ((AcceptedDomainDetailItem)e).UsageLocation = (string)o;

        internal static void SetDefaultUserLicense(object e, object o) => ((AcceptedDomainDetailItem)e).DefaultUserLicense = (string)o;

        /// <summary>
        /// The bool result comes straight from SQLite.SetAcceptedDomainDetail. Both o and p must be
        /// strings or null.
        /// </summary>
        internal static bool SetAcceptedDomainDetail(object e, object o, object p) => ((SQLite)e).SetAcceptedDomainDetail((string)o, (string)p);

        /// <summary>
        /// The four object arguments are cast to string the same way, while bt passes through
        /// uncast.
        /// </summary>
        internal static bool AddMailboxEx(object e, object o, object p, object @as, _MoveStatus bt, object bu) => ((SQLite)e).AddMailboxEx((string)o, (string)p, (string)@as, bt, (string)bu);

        /// <summary>
        /// The enumerator comes back boxed as object, so the caller must cast it to IEnumerator
        /// before use.
        /// </summary>
        internal static object GetComboItemsEnumerator(object e) => ((ComboBox.ObjectCollection)e).GetEnumerator();

        /// <summary>
        /// Dispose(bool) is protected and is reachable here only because this helper is inside
        /// Form1. Passing true also releases managed resources.
        /// </summary>
        internal static void DisposeForm(object e, bool o) => ((Form1)e).Dispose(o);

        /// <summary>
        /// Must be balanced by a ResumeLayout on the same control, or layout stays suspended.
        /// </summary>
        internal static void SuspendLayoutOf(object e) => ((Control)e).SuspendLayout();

        /// <summary>
        /// Must be paired with EndInitOf on the same object, or initialisation is never completed.
        /// </summary>
        internal static void BeginInitOf(object e) => ((ISupportInitialize)e).BeginInit();

        internal static void SuspendChildLayout(object e) => ((Control)e).SuspendLayout();

        internal static object GetControls(object e) => ((Control)e).Controls;

        internal static void AddControl(object e, object o) => ((Control.ControlCollection)e).Add((Control)o);

        internal static void SetControlName(object e, object o) => ((Control)e).Name = (string)o;

        internal static void SetSize(object e, Size o) => ((Control)e).Size = o;

        internal static void SetTabIndex(object e, int o) => ((Control)e).TabIndex = o;

        internal static void SetGroupBoxTabStop(object e, bool o) => ((GroupBox)e).TabStop = o;

        internal static void SetAutoSize(object e, bool o) => ((Control)e).AutoSize = o;

        internal static void SetFont(object e, object o) => ((Control)e).Font = (Font)o;

        internal static void SetLinkLabelTabStop(object e, bool o) => ((LinkLabel)e).TabStop = o;

        /// <summary>
        /// This and every other event adder ignore a null handler, since adding null to an event
        /// does nothing. A delegate of another type throws InvalidCastException.
        /// </summary>
        internal static void AddLinkClicked(object e, object o) => ((LinkLabel)e).LinkClicked += (LinkLabelLinkClickedEventHandler)o;

        internal static void SetDropDownStyle(object e, ComboBoxStyle o) => ((ComboBox)e).DropDownStyle = o;

        internal static void SetFormattingEnabled(object e, bool o) => ((ListControl)e).FormattingEnabled = o;

        internal static void AddSelectedIndexChanged(object e, object o) => ((ComboBox)e).SelectedIndexChanged += (EventHandler)o;

        /// <summary>
        /// o must be exactly a ColumnHeader[]. A list or other sequence throws
        /// InvalidCastException.
        /// </summary>
        internal static void AddColumnHeaders(object e, object o) => ((ListView.ColumnHeaderCollection)e).AddRange((ColumnHeader[])o);

        internal static void SetFullRowSelect(object e, bool o) => ((ListView)e).FullRowSelect = o;

        internal static void SetGridLines(object e, bool o) => ((ListView)e).GridLines = o;

        internal static void SetHeaderStyle(object e, ColumnHeaderStyle o) => ((ListView)e).HeaderStyle = o;

        internal static void SetHideSelection(object e, bool o) => ((ListView)e).HideSelection = o;

        internal static void SetMultiSelect(object e, bool o) => ((ListView)e).MultiSelect = o;

        internal static void SetTabStop(object e, bool o) => ((Control)e).TabStop = o;

        internal static void SetUseCompatibleStateImageBehavior(object e, bool o) => ((ListView)e).UseCompatibleStateImageBehavior = o;

        internal static void SetView(object e, View o) => ((ListView)e).View = o;

        internal static void AddClick(object e, object o) => ((Control)e).Click += (EventHandler)o;

        internal static void AddMouseMove(object e, object o) => ((Control)e).MouseMove += (MouseEventHandler)o;

        internal static void SetColumnHeaderText(object e, object o) => ((ColumnHeader)e).Text = (string)o;

        /// <summary>
        /// A ListView column width of -1 sizes the column to its content, and -2 sizes it to the
        /// header.
        /// </summary>
        internal static void SetColumnHeaderWidth(object e, int o) => ((ColumnHeader)e).Width = o;

        internal static void SetColumnHeaderTextAlign(object e, HorizontalAlignment o) => ((ColumnHeader)e).TextAlign = o;

        /// <summary>
        /// o must be an object[]; an array of strings also passes, because arrays are covariant.
        /// </summary>
        internal static void AddComboItems(object e, object o) => ((ComboBox.ObjectCollection)e).AddRange((object[])o);

        internal static void AddTextChanged(object e, object o) => ((Control)e).TextChanged += (EventHandler)o;

        internal static void SetColumnHeadersHeightSizeMode(object e, DataGridViewColumnHeadersHeightSizeMode o) => ((DataGridView)e).ColumnHeadersHeightSizeMode = o;

        /// <summary>
        /// o must be a DataGridViewColumn[] for AddRange to accept it.
        /// </summary>
        internal static void AddGridColumns(object e, object o) => ((DataGridViewColumnCollection)e).AddRange((DataGridViewColumn[])o);

        internal static void SetGridReadOnly(object e, bool o) => ((DataGridView)e).ReadOnly = o;

        internal static void SetRowHeadersWidthSizeMode(object e, DataGridViewRowHeadersWidthSizeMode o) => ((DataGridView)e).RowHeadersWidthSizeMode = o;

        internal static void SetGridColumnHeaderText(object e, object o) => ((DataGridViewColumn)e).HeaderText = (string)o;

        internal static void SetGridColumnName(object e, object o) => ((DataGridViewColumn)e).Name = (string)o;

        internal static void SetBandReadOnly(object e, bool o) => ((DataGridViewBand)e).ReadOnly = o;

        internal static void SetBandResizable(object e, DataGridViewTriState o) => ((DataGridViewBand)e).Resizable = o;

        internal static void SetGridColumnWidth(object e, int o) => ((DataGridViewColumn)e).Width = o;

        internal static void SetUseVisualStyleBackColor(object e, bool o) => ((ButtonBase)e).UseVisualStyleBackColor = o;

        /// <summary>
        /// The Draw event is raised only while OwnerDraw is true, so a handler added by
        /// AddToolTipDraw does nothing until this is set.
        /// </summary>
        internal static void SetToolTipOwnerDraw(object e, bool o) => ((ToolTip)e).OwnerDraw = o;

        internal static void AddToolTipDraw(object e, object o) => ((ToolTip)e).Draw += (DrawToolTipEventHandler)o;

        /// <summary>
        /// Setting true starts the ticks, just as Start() would.
        /// </summary>
        internal static void SetTimerEnabled(object e, bool o) => ((Timer)e).Enabled = o;

        /// <summary>
        /// The interval is in milliseconds and must be at least 1. Zero or less throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        internal static void SetTimerInterval(object e, int o) => ((Timer)e).Interval = o;

        internal static void AddTimerTick(object e, object o) => ((Timer)e).Tick += (EventHandler)o;

        internal static void AddKeyPress(object e, object o) => ((Control)e).KeyPress += (KeyPressEventHandler)o;

        internal static void AddLeave(object e, object o) => ((Control)e).Leave += (EventHandler)o;

        internal static void SetAutoScaleDimensions(object e, SizeF o) => ((ContainerControl)e).AutoScaleDimensions = o;

        internal static void SetAutoScaleMode(object e, AutoScaleMode o) => ((ContainerControl)e).AutoScaleMode = o;

        internal static void SetClientSize(object e, Size o) => ((Form)e).ClientSize = o;

        internal static object GetFormControls(object e) => ((Control)e).Controls;

        internal static void SetFormBorderStyle(object e, FormBorderStyle o) => ((Form)e).FormBorderStyle = o;

        internal static void SetFormName(object e, object o) => ((Control)e).Name = (string)o;

#if DUP_REMOVED // built once, from Form1.ControlProxyHelpers.cs
        internal static void SetStartPosition(object e, FormStartPosition o) => ((Form)e).StartPosition = o;
#endif

        internal static void AddShown(object e, object o) => ((Form)e).Shown += (EventHandler)o;

        /// <summary>
        /// Passing false leaves pending layout for a later PerformLayout call, while true runs it
        /// at once.
        /// </summary>
        internal static void ResumeChildLayout(object e, bool o) => ((Control)e).ResumeLayout(o);

        internal static void PerformChildLayout(object e) => ((Control)e).PerformLayout();

        internal static void EndInitOf(object e) => ((ISupportInitialize)e).EndInit();

        internal static void ResumeLayoutOf(object e, bool o) => ((Control)e).ResumeLayout(o);

        internal static void PerformLayoutOf(object e) => ((Control)e).PerformLayout();
    }
}
