/*
 * A Windows Forms dialog that is built around a caller-supplied RegistryValues instance. The
 * constructor creates the designer controls, runs PrepareForm, then adds two link labels and
 * positions a third, placing each relative to existing controls. Small helpers each set one
 * property of one control. Every helper checks InvokeRequired and, when needed, re-enters itself
 * through the synchronous Invoke, so other threads can call it and the change still runs on the
 * thread that owns the form. ResetForm combines these helpers to turn the input fields into a
 * read-only display.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    public partial class Source : Form
    {
        private RegistryValues regValues = new RegistryValues();
        /// <summary>
        /// A registry subkey path with no hive in it; the code that opens it has to supply the root
        /// key.
        /// </summary>
        public const string APPREG = @"SOFTWARE\EffluxMigrator";
        Thread threadz;
        bool migStarted = false;

        private LinkLabel linkLabel2 = new LinkLabel();
        private LinkLabel linkLabel3 = new LinkLabel();
        /// <summary>
        /// Centres text both ways, adds side padding and skips clipping; no code here uses these
        /// flags.
        /// </summary>
        private TextFormatFlags textFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding;
        private IContainer components;
        private LinkLabel linkLabel1;
        private PictureBox pictureBox1;
        private CheckBox checkBox1;
        private Label label1;
        private Label label2;
        private TextBox textBox1;
        private TextBox textBox2;
        private Label label3;
        private Label label4;
        private TextBox textBox3;
        private Label label5;
        private Label label6;
        private Label label7;
        private CheckBox checkBox2;
        private TextBox textBox4;
        private TextBox textBox5;
        private Button button1;
        private Label label8;
        private Label label9;
        private TextBox textBox6;
        private Label label10;
        private Label label11;
        private TextBox textBox7;
        private TextBox textBox8;
        private TextBox textBox9;
        private Label label12;
        private Label label13;
        private Label label14;
        private System.Windows.Forms.Timer timer1;
        private ToolTip toolTip1;
        private Label label15;
        private Label label16;
        private Label label17;
        private Label label18;
        private PictureBox pictureBox2;
        private PictureBox pictureBox3;
        private PictureBox pictureBox4;
        private Label label19;
        private ComboBox comboBox1;
        private Label label20;
        private CheckBox checkBox3;

        /// <summary>
        /// Returns string.Empty when ReadValue throws or its result can't be cast to string,
        /// because the catch block swallows every exception. A null result casts without error and
        /// is returned as null.
        /// </summary>
        private static string TryGetText(object source, object key)
        {
            string text = string.Empty;
            try
            {
                text = (string)ReadValue(source, key);
            }
            catch
            {
            }
            return text;
        }

        public Source(RegistryValues regVal)
        {
            // This must run first, because every statement below reads designer-created controls
            // such as label20, label1 and button1.
            InitializeComponent();

            // This replaces the default instance created by the field initializer, before
            // PrepareForm runs.
            this.regValues = regVal;

            PrepareForm();
            linkLabel1.Visible = false;
            // migStarted is only read here. ResetForm and showing linkLabel1 depend on its value
            // once PrepareForm has returned.
            if (migStarted)
            {
                ResetForm();
                linkLabel1.Visible = true;
            }

            linkLabel2.Text = DecodeString(23374);
            linkLabel2.Font = new Font("Microsoft Sans Serif", 7f);
            // The label sits 335 px to the right of label20's right edge and 2 px above its top,
            // which keeps it beside label20 if the designer layout moves.
            linkLabel2.Location = new Point(label20.Right + 335, label20.Top - 2);
            linkLabel2.Width = 300;
            // Only the first 7 characters of the decoded text can be clicked.
            linkLabel2.LinkArea = new LinkArea(0, 7);
            linkLabel2.LinkClicked += new LinkLabelLinkClickedEventHandler(this.btMoreDetails_Click);
            Controls.Add(linkLabel2);

            linkLabel3.Text = "Version 2.5.1 - Windows 10 Azure AD";
            linkLabel3.Font = new Font("Microsoft Sans Serif", 7f);
            linkLabel3.Location = new Point(label1.Right + 218, label1.Top);
            linkLabel3.Width = 300;
            // The clickable part is the first 22 characters, which here is "Version 2.5.1 -
            // Window".
            linkLabel3.LinkArea = new LinkArea(0, 22);
            linkLabel3.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            Controls.Add(linkLabel3);

            linkLabel1.Font = new Font("Microsoft Sans Serif", 7f);
            // X overlaps button1's right edge by one pixel. Y starts a third of the way down the
            // button, using integer division, so a 23 px button gives Top + 7.
            linkLabel1.Location = new Point(button1.Left + button1.Width - 1,
                                button1.Top + (button1.Height / 3));
            linkLabel1.Width = 300;
            linkLabel1.LinkArea = new LinkArea(0, 15);
        }

        /// <summary>
        /// Locks the form for display. The combo box is swapped for label19, text boxes become flat
        /// and read-only, and checkBox1, checkBox2 and checkBox3 are disabled. textBox4 and
        /// textBox5 are set enabled after being made read-only, so the user can still select and
        /// copy their text.
        /// </summary>
        void ResetForm()
        {
            AlterInterface(comboBox1, label19);
            WaxTextbox(textBox9);
            WaxTextbox(textBox8);
            WaxTextbox(textBox7);
            WaxTextbox(textBox1);
            WaxTextbox(textBox3);
            WaxTextbox(textBox2);
            StripCheckbox(checkBox1, false);
            WaxTextbox(textBox6);
            StripCheckbox(checkBox2, false);
            WaxTextbox(textBox5);
            WhipInterface(textBox5, true);
            WaxTextbox(textBox4);
            WhipInterface(textBox4, true);
            StripCheckbox(checkBox3, false);
        }

        void AlterInterface(ComboBox comboBox, Label label)
        {
            if (InvokeRequired)
            {
                // Invoke blocks until the UI thread has run the call, so the worker sees the
                // change done when this returns.
                Invoke(new Action<ComboBox, Label>(AlterInterface), new object[] { comboBox, label });
                return;
            }
            comboBox.Visible = false;
            label.Visible = true;
        }

        void WaxTextbox(TextBox textBox)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<TextBox>(WaxTextbox), new object[] { textBox });
                return;
            }
            // Without the border and with the Control colour as background, the box looks like a
            // label.
            textBox.BorderStyle = BorderStyle.None;
            textBox.ReadOnly = true;
            textBox.BackColor = SystemColors.Control;
            textBox.ForeColor = SystemColors.ControlText;
            // Each call adds 2 px to both height and width. Calling it twice on the same box grows
            // it by 4 px, so ResetForm should run at most once per form.
            textBox.Height = textBox.Height + 2;
            textBox.Width = textBox.Width + 2;
        }

        void WhipInterface(TextBox textBox, bool enabled)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<TextBox, bool>(WhipInterface), new object[] { textBox, enabled });
                return;
            }
            // A disabled box can't be focused or selected. This differs from ReadOnly, which
            // WaxTextbox sets.
            textBox.Enabled = enabled;
        }

        void StripCheckbox(CheckBox checkBox, bool enabled)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<CheckBox, bool>(StripCheckbox), new object[] { checkBox, enabled });
                return;
            }
            checkBox.Enabled = enabled;
        }

        void TickCheckbox(CheckBox checkBox, bool isChecked)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<CheckBox, bool>(TickCheckbox), new object[] { checkBox, isChecked });
                return;
            }
            // Setting Checked in code raises the CheckedChanged event, as a user click would.
            checkBox.Checked = isChecked;
        }

        void ShowLink(LinkLabel link, bool visible)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<LinkLabel, bool>(ShowLink), new object[] { link, visible });
                return;
            }
            link.Visible = visible;
        }

        void SetPictureBoxVisible(PictureBox pictureBox, bool visible)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<PictureBox, bool>(SetPictureBoxVisible), new object[] { pictureBox, visible });
                return;
            }
            pictureBox.Visible = visible;
        }

        void SetPictureBoxImage(PictureBox pictureBox, Image image)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<PictureBox, Image>(SetPictureBoxImage), new object[] { pictureBox, image });
                return;
            }
            pictureBox.Image = image;
        }

        void SetLabelVisible(Label label, bool visible)
        {
            if (InvokeRequired)
            {
                Invoke(new Action<Label, bool>(SetLabelVisible), new object[] { label, visible });
                return;
            }
            label.Visible = visible;
        }
    }
}
