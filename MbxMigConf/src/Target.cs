/*
 * Shows a WinForms settings form built from a shared registry-values object and, when locked,
 * turns it into a read-only view. The constructor loads values and then, if binLMS is set after
 * LoadValues, calls LockControls and shows the FEED link. LockControls works through small
 * helpers. Each helper checks InvokeRequired and re-invokes itself on the form's UI thread, so it
 * is also safe to call from another thread. The helpers hide or disable controls and restyle text
 * boxes to look like plain labels.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Target : Form
    {
        private MbxMigLib.RegistryValues regvalues = new MbxMigLib.RegistryValues();
        public const string APPREG = @"SOFTWARE\EffluxMigrator";
        private System.Threading.Thread ThreadMigVal;
        private bool binLMS;
        private LinkLabel MIGG = new LinkLabel();
        private TextFormatFlags TextFormatFlags = TextFormatFlags.HorizontalCenter | TextFormatFlags.NoClipping | TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding;
        private System.ComponentModel.IContainer components;
        private LinkLabel FEED;
        private PictureBox logo;
        private Label label1;
        private TextBox sourceDomain;
        private Label label17;
        private Button sourceVerify;
        private Button targetVerify;
        private TextBox adminCredUser;
        private Label label11;
        private TextBox adminCredDomain;
        private Label label10;
        private TextBox adminCredPassword;
        private Label label9;
        private Label label5;
        private Label label2;
        private CheckBox ChgPassNxtLogon;
        private Label label14;
        private TextBox RoomMBMailboxPassword;
        private Button roomMbExists;
        private TextBox RoomMBDomain;
        private TextBox RoomMBMailbox;
        private Label label24;
        private TextBox label13c;
        private Label label25;
        private TextBox ppk;
        private TextBox textBox1;
        private Label label26;
        private Label label23;
        private Label label19;
        private Label label18;
        private System.Windows.Forms.Timer Timer1;
        private ToolTip RoomMBMailboxex;
        private Label locationDC;
        private ComboBox ADAuthMethod;
        private Label label31;
        private Label UserAccountsWithMBExist;
        private PictureBox M2;
        private TextBox RoomMBOU;
        private Label label27;
        private CheckBox clearSyncErrors;

        /// <summary>
        /// InitializeComponent must run first because every later line touches designer-created
        /// controls. The caller's RegistryValues object replaces the field's initial instance
        /// before LoadValues reads from it. The binLMS check comes after LoadValues, so the lock
        /// decision reflects the loaded state.
        /// </summary>
        public Target(MbxMigLib.RegistryValues regVal)
        {
            InitializeComponent();

            regvalues = regVal;
            LoadValues();
            FEED.Visible = false;
            if (binLMS)
            {
                LockControls();
                FEED.Visible = true;
            }

            MIGG.Text = "";
            MIGG.Font = new Font("", 7.0f);
            // Only the location is applied here because BoundsSpecified.Location makes the zero
            // width and height arguments ignored. The link sits 335 pixels past locationDC's right
            // edge and 2 pixels above its top. For example, locationDC at X=20 with width 100
            // gives X=455.
            MIGG.SetBounds(locationDC.Location.X + locationDC.Width + 335, locationDC.Location.Y - 2, 0, 0, BoundsSpecified.Location);
            MIGG.Width = 300;
            // Only the first seven characters of the text respond as a link; clicks there go to
            // HelpLink_LinkClicked.
            MIGG.LinkArea = new LinkArea(0, 7);
            MIGG.LinkClicked += new LinkLabelLinkClickedEventHandler(HelpLink_LinkClicked);
            Controls.Add(MIGG);
            FEED.Font = new Font("", 7.0f);
            // FEED is placed one pixel left of roomMbExists' right edge and a third of its height
            // down. A button at (200,50) sized 75x24 gives (274,58).
            FEED.Location = new Point(roomMbExists.Location.X + roomMbExists.Width - 1, roomMbExists.Location.Y + roomMbExists.Height / 3);
            FEED.Width = 300;
            FEED.LinkArea = new LinkArea(0, 15);
        }

        /// <summary>
        /// Swaps the combo box for the label by hiding one and showing the other. When called off
        /// the UI thread, it marshals the same call through Invoke and returns, so the body runs
        /// once, on the owning thread.
        /// </summary>
        void UserAccs(ComboBox cb, Label lbl)
        {
            if (cb.InvokeRequired)
            {
                Invoke(new Action<ComboBox, Label>(UserAccs), new object[] { cb, lbl });
                return;
            }

            cb.Visible = false;
            lbl.Visible = true;
        }

        /// <summary>
        /// Makes an editable box read as static text: no border, read-only, and control colours. It
        /// shifts the box 2 pixels right and down on every call, so styling the same box twice
        /// moves it 4 pixels.
        /// </summary>
        void RoomMBMailboxStyle(TextBox txt)
        {
            if (txt.InvokeRequired)
            {
                Invoke(new Action<TextBox>(RoomMBMailboxStyle), new object[] { txt });
                return;
            }

            txt.BorderStyle = BorderStyle.None;
            txt.ReadOnly = true;
            txt.BackColor = SystemColors.Control;
            txt.ForeColor = SystemColors.ControlText;
            txt.Top = txt.Top + 2;
            txt.Left = txt.Left + 2;
        }

        void SettingValueForText(TextBox txt, string value)
        {
            if (txt.InvokeRequired)
            {
                Invoke(new Action<TextBox, string>(SettingValueForText), new object[] { txt, value });
                return;
            }

            txt.Text = value;
        }

        /// <summary>
        /// The remaining helpers share the same pattern: marshal to the UI thread if needed, then
        /// set a single property.
        /// </summary>
        void showLL(LinkLabel lbl, bool visible)
        {
            if (lbl.InvokeRequired)
            {
                Invoke(new Action<LinkLabel, bool>(showLL), new object[] { lbl, visible });
                return;
            }

            lbl.Visible = visible;
        }

        void showPicture(PictureBox pic, bool visible)
        {
            if (pic.InvokeRequired)
            {
                Invoke(new Action<PictureBox, bool>(showPicture), new object[] { pic, visible });
                return;
            }

            pic.Visible = visible;
        }

        void setPicture(PictureBox pic, Image image)
        {
            if (pic.InvokeRequired)
            {
                Invoke(new Action<PictureBox, Image>(setPicture), new object[] { pic, image });
                return;
            }

            pic.Image = image;
        }

        void showButton(Button button, bool visible)
        {
            if (button.InvokeRequired)
            {
                Invoke(new Action<Button, bool>(showButton), new object[] { button, visible });
                return;
            }

            button.Visible = visible;
        }

        void enableCheckBox(CheckBox cb, bool enabled)
        {
            if (cb.InvokeRequired)
            {
                Invoke(new Action<CheckBox, bool>(enableCheckBox), new object[] { cb, enabled });
                return;
            }

            cb.Enabled = enabled;
        }

        void checkCheckBox(CheckBox cb, bool check)
        {
            if (cb.InvokeRequired)
            {
                Invoke(new Action<CheckBox, bool>(checkCheckBox), new object[] { cb, check });
                return;
            }

            cb.Checked = check;
        }

        void enableTextBox(TextBox txt, bool enabled)
        {
            if (txt.InvokeRequired)
            {
                Invoke(new Action<TextBox, bool>(enableTextBox), new object[] { txt, enabled });
                return;
            }

            txt.Enabled = enabled;
        }

        /// <summary>
        /// Puts the form into its locked, display-only state. Verify buttons are hidden, checkboxes
        /// are disabled, and text fields are restyled rather than disabled, so their values stay
        /// readable.
        /// </summary>
        private void LockControls()
        {
            // In locked mode, the authentication method is shown through label31 instead of the
            // selectable combo box.
            UserAccs(ADAuthMethod, label31);

            RoomMBMailboxStyle(label13c);
            RoomMBMailboxStyle(ppk);
            RoomMBMailboxStyle(RoomMBMailbox);
            RoomMBMailboxStyle(adminCredPassword);
            RoomMBMailboxStyle(RoomMBOU);
            RoomMBMailboxStyle(sourceDomain);

            if (adminCredDomain.Text == string.Empty)
            {
                SettingValueForText(adminCredDomain, "");
            }
            RoomMBMailboxStyle(adminCredDomain);

            showButton(targetVerify, false);
            showButton(sourceVerify, false);

            RoomMBMailboxStyle(adminCredUser);
            if (adminCredUser.Text == string.Empty)
            {
                SettingValueForText(adminCredUser, "");
            }

            RoomMBMailboxStyle(textBox1);
            enableCheckBox(ChgPassNxtLogon, false);

            // These two boxes are explicitly kept Enabled after restyling. ReadOnly still blocks
            // typing, but the text is not drawn greyed out.
            RoomMBMailboxStyle(RoomMBDomain);
            enableTextBox(RoomMBDomain, true);
            RoomMBMailboxStyle(RoomMBMailboxPassword);
            enableTextBox(RoomMBMailboxPassword, true);

            enableCheckBox(clearSyncErrors, false);
        }
    }
}
