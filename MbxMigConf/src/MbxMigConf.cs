using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using MbxMigConf.Properties;

namespace MbxMigConf
{
    public partial class Target : Form
    {
        private delegate void SetEnabledCallback(CheckBox control, bool enabled);

        private delegate void SetCheckedCallback(CheckBox control, bool check);

        private delegate void SetVisibleCallback(LinkLabel control, bool visible);

        private delegate void SetVisiblePictureCallback(PictureBox control, bool visible);

        private delegate void SetImageCallback(PictureBox control, Image image);

        private delegate void SetFocusControlCallback(TextBox selectControl);

        private delegate void SetTextBoxCallback(TextBox control);

        private delegate void SetTextCallback(TextBox control, string text);

        private delegate void SetEnabledTextBox(TextBox control, bool enabled);

        private delegate void SetVisibleButton(Button control, bool visible);

        private delegate void SetComboBoxEnabled(ComboBox control, Label label);

        private delegate void SetToogleCallback(string msg, ToolTip toolTip, Control control);

        private delegate void SetCloseCallback(string msg, ToolTip toolTip, Control control);

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTimerInterval(object timer, int interval)
        {
            ((System.Windows.Forms.Timer)timer).Interval = interval;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StartTimer(object timer)
        {
            ((System.Windows.Forms.Timer)timer).Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void StopFormsTimer(object timer)
        {
            ((System.Windows.Forms.Timer)timer).Stop();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsThreadAlive(object thread)
        {
            return ((Thread)thread).IsAlive;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPopupAssociatedControl(object args)
        {
            return ((PopupEventArgs)args).AssociatedControl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CreateControlGraphics(object control)
        {
            return ((Control)control).CreateGraphics();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Size MeasureText(object deviceContext, object text, object font, Size proposedSize, TextFormatFlags flags)
        {
            return TextRenderer.MeasureText((IDeviceContext)deviceContext, (string)text, (Font)font, proposedSize, flags);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Size AddSizes(Size first, Size second)
        {
            return Size.Add(first, second);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolTipSize(object args, Size size)
        {
            ((PopupEventArgs)args).ToolTipSize = size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeDisposable(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DrawToolTipBackground(object args)
        {
            ((DrawToolTipEventArgs)args).DrawBackground();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DrawToolTipBorder(object args)
        {
            ((DrawToolTipEventArgs)args).DrawBorder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetToolTipGraphics(object args)
        {
            return ((DrawToolTipEventArgs)args).Graphics;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetToolTipText(object args)
        {
            return ((DrawToolTipEventArgs)args).ToolTipText;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetToolTipAssociatedControl(object args)
        {
            return ((DrawToolTipEventArgs)args).AssociatedControl;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Color GetForeColor(object control)
        {
            return ((Control)control).ForeColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ColorsEqual(Color first, Color second)
        {
            return first == second;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSnowBrush()
        {
            return Brushes.Snow;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetWhiteBrush()
        {
            return Brushes.White;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DrawString(object graphics, object text, object font, object brush, PointF point)
        {
            ((Graphics)graphics).DrawString((string)text, (Font)font, (Brush)brush, point);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileDirectory(object fileInfo)
        {
            return ((FileInfo)fileInfo).Directory;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFullName(object fileSystemInfo)
        {
            return ((FileSystemInfo)fileSystemInfo).FullName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetInitialDirectory(object dialog, object directory)
        {
            ((FileDialog)dialog).InitialDirectory = (string)directory;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFilter(object dialog, object filter)
        {
            ((FileDialog)dialog).Filter = (string)filter;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowCommonDialog(object dialog)
        {
            return ((CommonDialog)dialog).ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFileName(object dialog)
        {
            return ((FileDialog)dialog).FileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSelectedItem(object comboBox)
        {
            return ((ComboBox)comboBox).SelectedItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object StartProcess(object fileName)
        {
            return Process.Start((string)fileName);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeForm(object form, bool disposing)
        {
            if (disposing) ((Form)form).Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void BeginInit(object component)
        {
            ((ISupportInitialize)component).BeginInit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoSize(object control, bool autoSize)
        {
            ((Control)control).AutoSize = autoSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlMargin(object control, Padding margin)
        {
            ((Control)control).Margin = margin;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlName(object control, object name)
        {
            ((Control)control).Name = (string)name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlSize(object control, Size size)
        {
            ((Control)control).Size = size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTabIndex(object control, int tabIndex)
        {
            ((Control)control).TabIndex = tabIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLinkLabelTabStop(object linkLabel, bool tabStop)
        {
            ((LinkLabel)linkLabel).TabStop = tabStop;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseVisualStyleBackColor(object button, bool useVisualStyleBackColor)
        {
            ((ButtonBase)button).UseVisualStyleBackColor = useVisualStyleBackColor;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddClickHandler(object control, object handler)
        {
            ((Control)control).Click += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLabelBorderStyle(object label, BorderStyle borderStyle)
        {
            ((Label)label).BorderStyle = borderStyle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddCheckedChangedHandler(object checkBox, object handler)
        {
            ((CheckBox)checkBox).CheckedChanged += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetForeColor(object control, Color color)
        {
            ((Control)control).ForeColor = color;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetUseSystemPasswordChar(object textBox, bool useSystemPasswordChar)
        {
            ((TextBox)textBox).UseSystemPasswordChar = useSystemPasswordChar;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFirstImage()
        {
            return Resources.Image1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxSizeMode(object pictureBox, PictureBoxSizeMode sizeMode)
        {
            ((PictureBox)pictureBox).SizeMode = sizeMode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxTabIndex(object pictureBox, int tabIndex)
        {
            ((PictureBox)pictureBox).TabIndex = tabIndex;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPictureBoxTabStop(object pictureBox, bool tabStop)
        {
            ((PictureBox)pictureBox).TabStop = tabStop;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddTickHandler(object timer, object handler)
        {
            ((System.Windows.Forms.Timer)timer).Tick += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOwnerDraw(object toolTip, bool ownerDraw)
        {
            ((ToolTip)toolTip).OwnerDraw = ownerDraw;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddDrawHandler(object toolTip, object handler)
        {
            ((ToolTip)toolTip).Draw += (DrawToolTipEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddPopupHandler(object toolTip, object handler)
        {
            ((ToolTip)toolTip).Popup += (PopupEventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDropDownStyle(object comboBox, ComboBoxStyle style)
        {
            ((ComboBox)comboBox).DropDownStyle = style;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormattingEnabled(object listControl, bool formattingEnabled)
        {
            ((ListControl)listControl).FormattingEnabled = formattingEnabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetComboBoxItems(object comboBox)
        {
            return ((ComboBox)comboBox).Items;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddComboBoxItems(object items, object values)
        {
            ((ComboBox.ObjectCollection)items).AddRange((object[])values);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddSelectedIndexChangedHandler(object comboBox, object handler)
        {
            ((ComboBox)comboBox).SelectedIndexChanged += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleDimensions(object container, SizeF dimensions)
        {
            ((ContainerControl)container).AutoScaleDimensions = dimensions;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAutoScaleMode(object container, AutoScaleMode mode)
        {
            ((ContainerControl)container).AutoScaleMode = mode;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClientSize(object form, Size size)
        {
            ((Form)form).ClientSize = size;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormBorderStyle(object form, FormBorderStyle borderStyle)
        {
            ((Form)form).FormBorderStyle = borderStyle;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormMargin(object form, Padding margin)
        {
            ((Form)form).Margin = margin;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormName(object control, object name)
        {
            ((Control)control).Name = (string)name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetStartPosition(object form, FormStartPosition startPosition)
        {
            ((Form)form).StartPosition = startPosition;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EndInit(object component)
        {
            ((ISupportInitialize)component).EndInit();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object control, bool performLayout)
        {
            ((Control)control).ResumeLayout(performLayout);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void PerformControlLayout(object control)
        {
            ((Control)control).PerformLayout();
        }
    }
}

namespace MbxMigConf.Properties
{
    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [DebuggerNonUserCode]
    internal partial class Resources
    {
        private static object resourceMan;

        private static object resourceCulture;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("MbxMigConf.Properties.Resources", GetTypeFromHandle(typeof(Resources).TypeHandle).Assembly);
                }
                return (global::System.Resources.ResourceManager)resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (CultureInfo)resourceCulture;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                resourceCulture = value;
            }
        }

        internal static Bitmap Image1
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Bitmap)GetResourceObject(GetResourceManager(), GetResourceName(31046), resourceCulture);
            }
        }

        internal static Bitmap Image2
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Bitmap)GetResourceObject(GetResourceManager(), GetResourceName(31064), resourceCulture);
            }
        }

        internal static Bitmap Image3
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Bitmap)GetResourceObject(GetResourceManager(), GetResourceName(31080), resourceCulture);
            }
        }

        internal static Bitmap Image4
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Bitmap)GetResourceObject(GetResourceManager(), GetResourceName(31106), resourceCulture);
            }
        }

        internal static Icon AppIcon
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Icon)GetResourceObject(GetResourceManager(), GetResourceName(31130), resourceCulture);
            }
        }

        internal static Bitmap Image5
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Bitmap)GetResourceObject(GetResourceManager(), GetResourceName(31150), resourceCulture);
            }
        }

        internal static Bitmap Image6
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return (Bitmap)GetResourceObject(GetResourceManager(), GetResourceName(31170), resourceCulture);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetTypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceManager()
        {
            return ResourceManager;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceName(int id)
        {
            return LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceObject(object resourceManager, object name, object culture)
        {
            return ((global::System.Resources.ResourceManager)resourceManager).GetObject((string)name, (CultureInfo)culture);
        }
    }

    [GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "16.10.0.0")]
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance;

        public static Settings Default
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return defaultInstance;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Settings()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Settings()
        {
            defaultInstance = (Settings)Synchronize(new Settings());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object Synchronize(object settings)
        {
            return SettingsBase.Synchronized((SettingsBase)settings);
        }
    }
}
