/*
 * Static one-line helpers on the Target form. Each takes its arguments as object, casts them to a
 * concrete type (a WinForms control, ToolTip, RegistryKey, RegistryValues, MbxMigOperations or
 * string), then reads or writes one member or makes one call. Callers can therefore drive the
 * form's controls, the persisted target and source settings, registry access and connectivity
 * checks through these methods alone. Every helper is marked NoInlining, so each stays a separate
 * call in the stack trace. A wrong argument type throws InvalidCastException at the cast, and a
 * null argument throws NullReferenceException at the member access.
 */
using MbxMigLib;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using MbxMigConf.Properties;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace MbxMigConf
{
    public partial class Target : Form
    {
        /// <summary>
        /// Casts both arguments to string and forwards them unchanged to CryptoHelper.Encrypt,
        /// returning its result boxed as object; how null or empty text is handled is left to
        /// CryptoHelper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object EncryptString(object text, object key)
        {
            return CryptoHelper.Encrypt((string)text, (string)key);
        }

        /// <summary>
        /// Returns the constant true and reads no state, so the result does not depend on any
        /// input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        /// <summary>
        /// Returns the constant false and reads no state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// Forwards to a static method of RjLZDnUApRo8lJuD7GM.I918M4UUEctlvDXeBhM with no arguments
        /// and no result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeRuntime()
        {
            RjLZDnUApRo8lJuD7GM.I918M4UUEctlvDXeBhM.U0URySez19R6a();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetVisible(object control, bool visible)
        {
            ((Control)control).Visible = visible;
        }

        /// <summary>
        /// Passes the integer id straight to LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom and
        /// returns whatever it yields as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetHiddenString(int id)
        {
            return LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom(id);
        }

        /// <summary>
        /// Setting Control.Text raises TextChanged when the value differs, so handlers on the
        /// control run synchronously inside this call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTextValue(object control, object text)
        {
            ((Control)control).Text = (string)text;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFont(object control, object font)
        {
            ((Control)control).Font = (Font)font;
        }

        /// <summary>
        /// Location is a value-type Point, so the caller receives a copy; changing it has no effect
        /// until it is passed back through SetLocation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point GetLocation(object control)
        {
            return ((Control)control).Location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Size GetSize(object control)
        {
            return ((Control)control).Size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocation(object control, Point location)
        {
            ((Control)control).Location = location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetWidth(object control, int width)
        {
            ((Control)control).Width = width;
        }

        /// <summary>
        /// LinkArea is (start, length) in characters of the label text; for example, new
        /// LinkArea(6, 4) on "Click here" makes only "here" clickable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLinkArea(object linkLabel, LinkArea area)
        {
            ((LinkLabel)linkLabel).LinkArea = area;
        }

        /// <summary>
        /// Uses += so each call adds another subscription; calling it twice with the same handler
        /// makes that handler run twice per click.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddLinkClicked(object linkLabel, object handler)
        {
            ((LinkLabel)linkLabel).LinkClicked += (LinkLabelLinkClickedEventHandler)handler;
        }

        /// <summary>
        /// Returns the live ControlCollection rather than a copy, so AddControl on the result
        /// changes the control's children at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControls(object control)
        {
            return ((Control)control).Controls;
        }

        /// <summary>
        /// ControlCollection.Add sets the child's parent; a control that already belongs to another
        /// parent is moved out of that parent's collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddControl(object controls, object control)
        {
            ((Control.ControlCollection)controls).Add((Control)control);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetInvokeRequired(object control)
        {
            // This is true when the caller is on a different thread from the one that created the
            // control's handle. In that case, property setters such as SetTextValue (text)
            // and SetVisible (visible) must be routed through InvokeOnControl instead of
            // being called directly.
            return ((Control)control).InvokeRequired;
        }

        /// <summary>
        /// Control.Invoke runs the delegate synchronously on the thread that owns the control's
        /// handle, passing args as its parameters, and returns the delegate's return value (null
        /// for void delegates); exceptions thrown inside the delegate reach this caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeOnControl(object control, object method, object args)
        {
            return ((Control)control).Invoke((Delegate)method, (object[])args);
        }

        /// <summary>
        /// Casting to TextBoxBase lets this accept both TextBox and RichTextBox.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBorderStyle(object textBox, BorderStyle style)
        {
            ((TextBoxBase)textBox).BorderStyle = style;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetReadOnly(object textBox, bool readOnly)
        {
            ((TextBoxBase)textBox).ReadOnly = readOnly;
        }

        /// <summary>
        /// Control.DefaultBackColor is the system control colour, so the value follows the Windows
        /// colour scheme rather than a fixed RGB.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetDefaultBackColor()
        {
            return Control.DefaultBackColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBackColor(object control, Color color)
        {
            ((Control)control).BackColor = color;
        }

        /// <summary>
        /// Cursors.Arrow is a shared instance and is not disposed by the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetArrowCursor()
        {
            return Cursors.Arrow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCursor(object control, object cursor)
        {
            ((Control)control).Cursor = (Cursor)cursor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLeft(object control)
        {
            return ((Control)control).Left;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLeft(object control, int left)
        {
            ((Control)control).Left = left;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTop(object control)
        {
            return ((Control)control).Top;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTop(object control, int top)
        {
            ((Control)control).Top = top;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetImage(object pictureBox, object image)
        {
            ((PictureBox)pictureBox).Image = (Image)image;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetEnabled(object control, bool enabled)
        {
            ((Control)control).Enabled = enabled;
        }

        /// <summary>
        /// Setting Checked raises CheckedChanged only when the value changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetChecked(object checkBox, bool isChecked)
        {
            ((CheckBox)checkBox).Checked = isChecked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTextValue(object control)
        {
            return ((Control)control).Text;
        }

        /// <summary>
        /// C# string equality is ordinal and case-sensitive: "Abc" against "abc" gives false, and
        /// two nulls compare equal instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringEquals(object left, object right)
        {
            return (string)left == (string)right;
        }

        /// <summary>
        /// Reads the stored integer; how its values map to server kinds is decided in
        /// RegistryValues and its callers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTargetServerType(object values)
        {
            return ((RegistryValues)values).TargetServerType;
        }

        /// <summary>
        /// Index -1 clears the selection, an index past the item count throws
        /// ArgumentOutOfRangeException, and a change raises SelectedIndexChanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSelectedIndex(object listControl, int index)
        {
            ((ListControl)listControl).SelectedIndex = index;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTargetMFA(object values)
        {
            return ((RegistryValues)values).TargetMFA;
        }

        /// <summary>
        /// Convert.ToBoolean maps 0 to false and any other integer to true, so TargetMFA values of
        /// 1 and -1 both give true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ToBoolean(int value)
        {
            return Convert.ToBoolean(value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetDC(object values)
        {
            return ((RegistryValues)values).TargetDC;
        }

        /// <summary>
        /// Null text throws NullReferenceException here instead of returning 0, so callers that may
        /// hold null should test with IsNullOrEmpty first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetLength(object text)
        {
            return ((string)text).Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetDCadmin(object values)
        {
            return ((RegistryValues)values).TargetDCadmin;
        }

        /// <summary>
        /// Returns the password exactly as RegistryValues holds it; whether it is already encrypted
        /// depends on how the value was set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetDCadminPwd(object values)
        {
            return ((RegistryValues)values).TargetDCadminPwd;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetDomain(object values)
        {
            return ((RegistryValues)values).TargetDomain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetHostName(object values)
        {
            return ((RegistryValues)values).TargetHostName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetSMTP(object values)
        {
            return ((RegistryValues)values).TargetSMTP;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetADMTexe(object values)
        {
            return ((RegistryValues)values).TargetADMTexe;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetPES(object values)
        {
            return ((RegistryValues)values).TargetPES;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetExchange(object values)
        {
            return ((RegistryValues)values).TargetExchange;
        }

        /// <summary>
        /// Returned as an int flag; ToBoolean turns it into a bool the same way as for TargetMFA.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetTargetCredentialsSame(object values)
        {
            return ((RegistryValues)values).TargetCredentialsSame;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetExchangeAdmin(object values)
        {
            return ((RegistryValues)values).TargetExchangeAdmin;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetTargetExchangeAdminPwd(object values)
        {
            return ((RegistryValues)values).TargetExchangeAdminPwd;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormSize(object form, Size size)
        {
            ((Form)form).Size = size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetWhite()
        {
            return Color.White;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultCursor()
        {
            return Cursors.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetListSelectedIndex(object listControl)
        {
            return ((ListControl)listControl).SelectedIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetChecked(object checkBox)
        {
            return ((CheckBox)checkBox).Checked;
        }

        /// <summary>
        /// Only placeholder {0} is filled; a format that uses {1} throws FormatException, and a
        /// null format throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatString(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        /// <summary>
        /// String.Contains is ordinal and case-sensitive, and a null value throws
        /// ArgumentNullException; ToLower can be applied to both sides for a case-insensitive test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringContains(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }

        /// <summary>
        /// Focus returns false when the control cannot take focus, for example when it is hidden or
        /// disabled, so the result shows whether focus actually moved.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FocusControl(object control)
        {
            return ((Control)control).Focus();
        }

        /// <summary>
        /// Forwards to MbxMigOperations.CheckTargetExchangePreReqRepService and returns its bool
        /// unchanged; what it inspects is defined there.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckTargetPreReq(object operations)
        {
            return ((MbxMigOperations)operations).CheckTargetExchangePreReqRepService();
        }

        /// <summary>
        /// Returns the resource exactly as Resources exposes it, boxed as object for callers such
        /// as SetImage.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFirstResource()
        {
            return Resources.LimYaGHHaX;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSecondResource()
        {
            return Resources.RYJYlR1JOr;
        }

        /// <summary>
        /// After Dispose, the operations object should not be passed to the Check helpers or to
        /// GetOperationsError again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeOperations(object operations)
        {
            ((MbxMigOperations)operations).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetToolTipText(object toolTip, object control)
        {
            return ((ToolTip)toolTip).GetToolTip((Control)control);
        }

        /// <summary>
        /// Treats null and "" alike, so it is the guard to use before GetLength or other string
        /// helpers that dereference their argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmpty(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }

        /// <summary>
        /// Hides a tip shown with ShowToolTip against the same window; the window argument must be
        /// that IWin32Window.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void HideToolTip(object toolTip, object window)
        {
            ((ToolTip)toolTip).Hide((IWin32Window)window);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseFading(object toolTip, bool value)
        {
            ((ToolTip)toolTip).UseFading = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseAnimation(object toolTip, bool value)
        {
            ((ToolTip)toolTip).UseAnimation = value;
        }

        /// <summary>
        /// AutoPopDelay, InitialDelay and ReshowDelay are in milliseconds; for example 5000 keeps
        /// an automatically shown tip visible for five seconds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoPopDelay(object toolTip, int delay)
        {
            ((ToolTip)toolTip).AutoPopDelay = delay;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetInitialDelay(object toolTip, int delay)
        {
            ((ToolTip)toolTip).InitialDelay = delay;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetReshowDelay(object toolTip, int delay)
        {
            ((ToolTip)toolTip).ReshowDelay = delay;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetRed()
        {
            return Color.Red;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolTipBackColor(object toolTip, Color color)
        {
            ((ToolTip)toolTip).BackColor = color;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetSnow()
        {
            return Color.Snow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolTipForeColor(object toolTip, Color color)
        {
            ((ToolTip)toolTip).ForeColor = color;
        }

        /// <summary>
        /// With IsBalloon true the tip is drawn as a balloon; set it before ShowToolTip so the next
        /// display uses it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetIsBalloon(object toolTip, bool value)
        {
            ((ToolTip)toolTip).IsBalloon = value;
        }

        /// <summary>
        /// x and y are relative to the client area of window, and duration is in milliseconds,
        /// after which the tip hides itself.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowToolTip(object toolTip, object text, object window, int x, int y, int duration)
        {
            ((ToolTip)toolTip).Show((string)text, (IWin32Window)window, x, y, duration);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetGreen()
        {
            return Color.Green;
        }

        /// <summary>
        /// Returns null when the subkey does not exist instead of throwing; with writable false the
        /// key is read-only and SetRegistryValue on it throws UnauthorizedAccessException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object OpenSubKey(object key, object name, bool writable)
        {
            return ((RegistryKey)key).OpenSubKey((string)name, writable);
        }

        /// <summary>
        /// CreateSubKey opens the subkey if it already exists or creates it, and returns it open
        /// for writing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateSubKey(object key, object name)
        {
            return ((RegistryKey)key).CreateSubKey((string)name);
        }

        /// <summary>
        /// Close flushes pending changes; the key cannot be used afterwards, so OpenSubKey or
        /// CreateSubKey must run again for later access.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseKey(object key)
        {
            ((RegistryKey)key).Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetServerType(object values, int value)
        {
            ((RegistryValues)values).TargetServerType = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetMFA(object values, int value)
        {
            ((RegistryValues)values).TargetMFA = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetDC(object values, object value)
        {
            ((RegistryValues)values).TargetDC = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetDCadmin(object values, object value)
        {
            ((RegistryValues)values).TargetDCadmin = (string)value;
        }

        /// <summary>
        /// Stores the string exactly as given; any encryption, for example through EncryptString,
        /// has to be done by the caller beforehand.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetDCadminPwd(object values, object value)
        {
            ((RegistryValues)values).TargetDCadminPwd = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetHostName(object values, object value)
        {
            ((RegistryValues)values).TargetHostName = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetDomain(object values, object value)
        {
            ((RegistryValues)values).TargetDomain = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetExchange(object values, object value)
        {
            ((RegistryValues)values).TargetExchange = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetCredentialsSame(object values, int value)
        {
            ((RegistryValues)values).TargetCredentialsSame = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetExchangeAdmin(object values, object value)
        {
            ((RegistryValues)values).TargetExchangeAdmin = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetExchangeAdminPwd(object values, object value)
        {
            ((RegistryValues)values).TargetExchangeAdminPwd = (string)value;
        }

        /// <summary>
        /// Reads the source-side value from the same RegistryValues object that holds the target
        /// settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetSourceServerType(object values)
        {
            return ((RegistryValues)values).SourceServerType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetADMTexe(object values, object value)
        {
            ((RegistryValues)values).TargetADMTexe = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetPES(object values, object value)
        {
            ((RegistryValues)values).TargetPES = (string)value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTargetSMTP(object values, object value)
        {
            ((RegistryValues)values).TargetSMTP = (string)value;
        }

        /// <summary>
        /// Ordinal, case-sensitive inequality, the exact negation of StringEquals, so null against
        /// "" gives true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool StringNotEquals(object left, object right)
        {
            return (string)left != (string)right;
        }

        /// <summary>
        /// RegistryKey.SetValue(name, object) infers the value kind from the runtime type: a boxed
        /// int is written as a DWORD and a string as a string value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRegistryValue(object key, object name, object value)
        {
            ((RegistryKey)key).SetValue((string)name, value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetSourceMFA(object values)
        {
            return ((RegistryValues)values).SourceMFA;
        }

        /// <summary>
        /// Invokes a parameterless delegate on the control's owning thread and blocks until it
        /// finishes; deadlocks if that thread is itself waiting on the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object InvokeHelper(object first, object second)
        {
            return ((Control)first).Invoke((Delegate)second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetVisible(object control)
        {
            return ((Control)control).Visible;
        }

        /// <summary>
        /// Pumps pending window messages on the current thread, so event handlers, including
        /// reentrant ones on this form, can run before this returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DoEvents()
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Blocks the calling thread; on the UI thread the form stops repainting for the whole
        /// interval unless DoEvents is called between sleeps.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLogType(object values)
        {
            return ((RegistryValues)values).LogType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetLogPath(object values)
        {
            return ((RegistryValues)values).LogPath;
        }

        /// <summary>
        /// Forwards to CheckDCconnectivity; on a false result GetOperationsError is the helper for
        /// reading the error from the same operations object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckDomainController(object operations)
        {
            return ((MbxMigOperations)operations).CheckDCconnectivity();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetOperationsError(object operations)
        {
            return ((MbxMigOperations)operations).GetError();
        }

        /// <summary>
        /// isTarget is passed straight through, selecting between the target and source Exchange
        /// settings inside CheckExchangeConnectivity.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckExchange(object operations, bool isTarget)
        {
            return ((MbxMigOperations)operations).CheckExchangeConnectivity(isTarget);
        }

        /// <summary>
        /// String.ToLower uses the current culture, so results for some letters depend on the
        /// machine's culture settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLower(object text)
        {
            return ((string)text).ToLower();
        }

        /// <summary>
        /// Returns -1 when value is absent; for example IndexOf("abc.def", ".") gives 3.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOf(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        /// <summary>
        /// Start plus length must stay within the string; continuing the example,
        /// Substring("abc.def", 0, 3) gives "abc", while a start of -1 from a failed IndexOf throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Substring(object text, int start, int length)
        {
            return ((string)text).Substring(start, length);
        }

        /// <summary>
        /// Forwards to CheckO365Connectivity and returns its bool unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CheckO365(object operations)
        {
            return ((MbxMigOperations)operations).CheckO365Connectivity();
        }

        /// <summary>
        /// Thread.Start can run only once per Thread object; calling it again throws
        /// ThreadStateException, so each run needs a new Thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartThread(object thread)
        {
            ((Thread)thread).Start();
        }
    }
}
