using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;
// The control makers are shared with the Source form.
using static MbxMigConf.Source;

namespace MbxMigConf
{
    /// <summary>
    /// The lost designer part of the Target form, built after the static wrappers in MbxMigConf.cs
    /// and Target.5 (labels, buttons, check boxes, owner-drawn tool tip, timer, combo box with two
    /// items). The code names the same control in two ways (Target.cs readable names, the
    /// obfuscated names of Target.2/3/4); each control is created once and both names refer to it.
    /// The pairs follow from the code: LockControls and _uiGoodValues treat the same boxes in the
    /// same order, and FEED sits where ModeComboBox_SelectedIndexChanged moves NVG3xHhnSe (right
    /// edge of roomMbExists, a third down).
    /// </summary>
    public partial class Target : Form
    {
        // state (Target.2/3/4)
        private RegistryValues hSt3LP5a0d;
        private bool N1d3g5SJca;
        private IContainer vAp3vOEN97;
        private System.Threading.Thread syO3hWNfxm;

        private ComboBox ruVY009o4X;
        private Label pFqYqi6opR;
        private TextBox eLFYMGcXZH;
        private TextBox JZhYAEoLmN;
        private TextBox VJRY2OoO7R;
        private TextBox qqe3Ji2yYn;
        private TextBox PwhYSA72MB;
        private TextBox iw13BapGJH;
        private TextBox Qmi3Ptsais;
        private Button KZY3ikxx0M;
        private Button IrQ3yfxvJf;
        private TextBox GLJ3edOHB5;
        private TextBox TtbYrwiLx8;
        private CheckBox fiE3CGyFBm;
        private TextBox oXc3z59ejD;
        private TextBox UYa3uPO3Kk;
        private CheckBox PotYdqWhUb;
        private LinkLabel NVG3xHhnSe;
        private Button li93bdQ6GT;
        private System.Windows.Forms.Timer NoBYccdu4f;
        private PictureBox D7dY5F25MA;
        private PictureBox QUS3KUF0Eg;
        private ToolTip aGyY3DZ82b;
        private Label Qht3WY7wCk;
        private Label KobY80l8ra;
        private Label c6WY9FsNJX;
        private Label gATY7Kqm7g;
        private Label oE73tvytg7;
        private Label Ixr3QIVZJl;
        private Label kEBY6COwO1;
        private Label uUn3EmkaPL;
        private Label u8s3IVKUsJ;
        private Label bkV31YtEHM;
        private Label B6N3DyCg4Q;
        private Label h4e3ZMimmk;
        private Label NHDY4SiAEO;
        private Label M5r3HEhWAx;
        private Label WhaYjRA3qJ;
        private Label BLwYXBRmNU;
        private Label FqZYsLrQ2U;

        private void InitializeComponent()
        {
            this.components = new Container();
            this.vAp3vOEN97 = this.components;
            this.SuspendLayout();

            // server type (index 0: on-premises, full layout; index 1: the short layout)
            this.locationDC = NewLabel(12, 11, 130, "Server type");
            this.ADAuthMethod = new ComboBox();
            this.ADAuthMethod.DropDownStyle = ComboBoxStyle.DropDownList;
            this.ADAuthMethod.FormattingEnabled = true;
            this.ADAuthMethod.Location = new Point(150, 8);
            this.ADAuthMethod.Size = new Size(140, 21);
            this.ADAuthMethod.Items.AddRange(new object[] { "On-premises", "Cloud" });
            this.ADAuthMethod.SelectedIndex = 0;
            this.label31 = NewLabel(150, 11, 140, "");
            this.label31.Visible = false;

            // account rows shown for both server types (captions change with the MFA option)
            this.KobY80l8ra = NewLabel(12, 37, 130, "Server");
            this.label13c = NewTextBox(150, 34, false);
            this.c6WY9FsNJX = NewLabel(12, 63, 130, "User name");
            this.ppk = NewTextBox(150, 60, false);
            this.gATY7Kqm7g = NewLabel(12, 89, 130, "Password");
            this.RoomMBMailbox = NewTextBox(150, 86, true);
            this.oE73tvytg7 = NewLabel(12, 115, 40, "MFA");
            this.oE73tvytg7.Visible = false;
            this.clearSyncErrors = new CheckBox();
            this.clearSyncErrors.Location = new Point(55, 112);
            this.clearSyncErrors.Size = new Size(20, 20);
            this.clearSyncErrors.Visible = false;

            // rows of the on-premises layout
            this.Ixr3QIVZJl = NewLabel(12, 141, 130, "Domain");
            this.adminCredPassword = NewTextBox(150, 138, false);
            this.kEBY6COwO1 = NewLabel(12, 167, 130, "Domain controller");
            this.RoomMBOU = NewTextBox(150, 164, false);
            this.uUn3EmkaPL = NewLabel(12, 193, 130, "SMTP domain");
            this.sourceDomain = NewTextBox(150, 190, false);
            this.u8s3IVKUsJ = NewLabel(12, 219, 130, "ADMT program");
            this.adminCredDomain = NewTextBox(150, 216, false);
            this.adminCredDomain.Width = 220;
            this.targetVerify = new Button();
            this.targetVerify.Location = new Point(374, 215);
            this.targetVerify.Size = new Size(40, 22);
            this.targetVerify.Text = "...";
            this.targetVerify.UseVisualStyleBackColor = true;
            this.sourceVerify = new Button();
            this.sourceVerify.Location = new Point(418, 215);
            this.sourceVerify.Size = new Size(32, 22);
            this.sourceVerify.Text = "X";
            this.sourceVerify.UseVisualStyleBackColor = true;
            this.bkV31YtEHM = NewLabel(12, 245, 130, "Password export server");
            this.adminCredUser = NewTextBox(150, 242, false);
            this.B6N3DyCg4Q = NewLabel(12, 271, 130, "Exchange server");
            this.textBox1 = NewTextBox(150, 268, false);
            this.ChgPassNxtLogon = new CheckBox();
            this.ChgPassNxtLogon.Location = new Point(150, 294);
            this.ChgPassNxtLogon.Size = new Size(300, 20);
            this.ChgPassNxtLogon.Text = "Same credentials for Exchange";
            this.h4e3ZMimmk = NewLabel(12, 323, 130, "Exchange administrator");
            this.RoomMBDomain = NewTextBox(150, 320, false);
            this.NHDY4SiAEO = NewLabel(12, 349, 130, "Exchange password");
            this.RoomMBMailboxPassword = NewTextBox(150, 346, true);
            // The code shows and hides these with the on-premises rows; it gives them no caption.
            this.M5r3HEhWAx = NewLabel(0, 0, 0, "");
            this.WhaYjRA3qJ = NewLabel(0, 0, 0, "");
            this.BLwYXBRmNU = NewLabel(0, 0, 0, "");
            this.FqZYsLrQ2U = NewLabel(0, 0, 0, "");

            // progress, result image, primary button, unlock link, message line
            this.QUS3KUF0Eg = NewPicture(131, 370);
            this.D7dY5F25MA = NewPicture(100, 370);
            this.roomMbExists = new Button();
            this.roomMbExists.Location = new Point(197, 373);
            this.roomMbExists.Size = new Size(190, 24);
            this.roomMbExists.Text = "Connect";
            this.roomMbExists.UseVisualStyleBackColor = true;
            this.FEED = new LinkLabel();
            this.FEED.Location = new Point(386, 381);
            this.FEED.Size = new Size(110, 16);
            this.FEED.Text = "Change settings";
            this.Qht3WY7wCk = NewLabel(17, 412, 470, "");
            // the message tool tip; ToolTip_Popup/ToolTip_Draw size and draw it
            this.RoomMBMailboxex = new ToolTip(this.components);
            this.RoomMBMailboxex.OwnerDraw = true;
            this.Timer1 = new System.Windows.Forms.Timer(this.components);

            // the names the other parts of the class use for the same controls
            this.ruVY009o4X = this.ADAuthMethod;
            this.pFqYqi6opR = this.label31;
            this.eLFYMGcXZH = this.label13c;
            this.JZhYAEoLmN = this.ppk;
            this.VJRY2OoO7R = this.RoomMBMailbox;
            this.qqe3Ji2yYn = this.adminCredPassword;
            this.PwhYSA72MB = this.RoomMBOU;
            this.iw13BapGJH = this.sourceDomain;
            this.Qmi3Ptsais = this.adminCredDomain;
            this.KZY3ikxx0M = this.targetVerify;
            this.IrQ3yfxvJf = this.sourceVerify;
            this.GLJ3edOHB5 = this.adminCredUser;
            this.TtbYrwiLx8 = this.textBox1;
            this.fiE3CGyFBm = this.ChgPassNxtLogon;
            this.oXc3z59ejD = this.RoomMBDomain;
            this.UYa3uPO3Kk = this.RoomMBMailboxPassword;
            this.PotYdqWhUb = this.clearSyncErrors;
            this.NVG3xHhnSe = this.FEED;
            this.li93bdQ6GT = this.roomMbExists;
            this.NoBYccdu4f = this.Timer1;
            this.aGyY3DZ82b = this.RoomMBMailboxex;

            // event handlers
            this.li93bdQ6GT.Click += new EventHandler(this.OnServerTypeSelected);
            this.NoBYccdu4f.Tick += new EventHandler(this.WorkerTimer_Tick);
            this.ruVY009o4X.SelectedIndexChanged += new EventHandler(this.ModeComboBox_SelectedIndexChanged);
            this.PotYdqWhUb.CheckedChanged += new EventHandler(this.OptionCheckBox_CheckedChanged);
            this.fiE3CGyFBm.CheckedChanged += new EventHandler(this.SameValuesCheckBox_CheckedChanged);
            this.KZY3ikxx0M.Click += new EventHandler(this.BrowseButton_Click);
            this.IrQ3yfxvJf.Click += new EventHandler(this.ClearButton_Click);
            this.NVG3xHhnSe.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ResetLink_LinkClicked);
            this.RoomMBMailboxex.Popup += new PopupEventHandler(this.ToolTip_Popup);
            this.RoomMBMailboxex.Draw += new DrawToolTipEventHandler(this.ToolTip_Draw);

            this.Controls.AddRange(new Control[] {
                this.locationDC, this.ADAuthMethod, this.label31,
                this.KobY80l8ra, this.label13c, this.c6WY9FsNJX, this.ppk, this.gATY7Kqm7g, this.RoomMBMailbox,
                this.oE73tvytg7, this.clearSyncErrors,
                this.Ixr3QIVZJl, this.adminCredPassword, this.kEBY6COwO1, this.RoomMBOU, this.uUn3EmkaPL, this.sourceDomain,
                this.u8s3IVKUsJ, this.adminCredDomain, this.targetVerify, this.sourceVerify,
                this.bkV31YtEHM, this.adminCredUser, this.B6N3DyCg4Q, this.textBox1, this.ChgPassNxtLogon,
                this.h4e3ZMimmk, this.RoomMBDomain, this.NHDY4SiAEO, this.RoomMBMailboxPassword,
                this.M5r3HEhWAx, this.WhaYjRA3qJ, this.BLwYXBRmNU, this.FqZYsLrQ2U,
                this.QUS3KUF0Eg, this.D7dY5F25MA, this.roomMbExists, this.FEED, this.Qht3WY7wCk });

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(491, 459);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Target";
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Called by the constructor after InitializeComponent: takes the settings handed in,
        /// fills the fields (GetTargetSettings) and carries its "already configured" flag over to
        /// binLMS, which makes the constructor lock the form and show the FEED link.
        /// </summary>
        private void LoadValues()
        {
            hSt3LP5a0d = regvalues;
            GetTargetSettings();
            binLMS = N1d3g5SJca;
        }
    }
}
