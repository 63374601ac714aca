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
    /// and Target.ProxyHelpers (labels, buttons, check boxes, owner-drawn tool tip, timer, combo box with two
    /// items). The code names the same control in two ways (Target.cs readable names, the
    /// obfuscated names of Target.LoadAndValidate, Target.SaveAndVerify, Target.EventHandlers); each control is created once and both names refer to it.
    /// The pairs follow from the code: LockControls and _uiGoodValues treat the same boxes in the
    /// same order, and FEED sits where ModeComboBox_SelectedIndexChanged moves lnkChangeSettings (right
    /// edge of roomMbExists, a third down).
    /// </summary>
    public partial class Target : Form
    {
        // state (Target.LoadAndValidate, Target.SaveAndVerify, Target.EventHandlers)
        private RegistryValues targetSettings;
        private bool isAlreadyConfigured;
        private IContainer componentContainer;
        private System.Threading.Thread applySettingsThread;

        private ComboBox cmbTargetServerType;
        private Label lblTargetServerType;
        private TextBox txtTargetServer;
        private TextBox txtTargetAdminUser;
        private TextBox txtTargetAdminPassword;
        private TextBox txtTargetDomain;
        private TextBox txtTargetHostName;
        private TextBox txtTargetSmtp;
        private TextBox txtTargetAdmtExe;
        private Button btnBrowseAdmt;
        private Button btnClearAdmt;
        private TextBox txtTargetPasswordExportServer;
        private TextBox txtTargetExchangeServer;
        private CheckBox chkTargetSameCredentials;
        private TextBox txtTargetExchangeAdmin;
        private TextBox txtTargetExchangeAdminPassword;
        private CheckBox chkTargetMfa;
        private LinkLabel lnkChangeSettings;
        private Button btnConnect;
        private System.Windows.Forms.Timer tmrWorker;
        private PictureBox picConfigurationResult;
        private PictureBox picTargetProgress;
        private ToolTip tipMessage;
        private Label lblTargetMessage;
        private Label lblTargetServer;
        private Label lblTargetAdminUser;
        private Label lblTargetAdminPassword;
        private Label lblTargetMfa;
        private Label lblTargetDomain;
        private Label lblTargetHostName;
        private Label lblTargetSmtp;
        private Label lblTargetAdmtExe;
        private Label lblTargetPasswordExportServer;
        private Label lblTargetExchangeServer;
        private Label lblTargetExchangeAdmin;
        private Label lblTargetExchangeAdminPassword;
        private Label M5r3HEhWAx;
        private Label WhaYjRA3qJ;
        private Label BLwYXBRmNU;
        private Label FqZYsLrQ2U;

        private void InitializeComponent()
        {
            this.components = new Container();
            this.componentContainer = this.components;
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
            this.lblTargetServer = NewLabel(12, 37, 130, "Server");
            this.label13c = NewTextBox(150, 34, false);
            this.lblTargetAdminUser = NewLabel(12, 63, 130, "User name");
            this.ppk = NewTextBox(150, 60, false);
            this.lblTargetAdminPassword = NewLabel(12, 89, 130, "Password");
            this.RoomMBMailbox = NewTextBox(150, 86, true);
            this.lblTargetMfa = NewLabel(12, 115, 40, "MFA");
            this.lblTargetMfa.Visible = false;
            this.clearSyncErrors = new CheckBox();
            this.clearSyncErrors.Location = new Point(55, 112);
            this.clearSyncErrors.Size = new Size(20, 20);
            this.clearSyncErrors.Visible = false;

            // rows of the on-premises layout
            this.lblTargetDomain = NewLabel(12, 141, 130, "Domain");
            this.adminCredPassword = NewTextBox(150, 138, false);
            this.lblTargetHostName = NewLabel(12, 167, 130, "Domain controller");
            this.RoomMBOU = NewTextBox(150, 164, false);
            this.lblTargetSmtp = NewLabel(12, 193, 130, "SMTP domain");
            this.sourceDomain = NewTextBox(150, 190, false);
            this.lblTargetAdmtExe = NewLabel(12, 219, 130, "ADMT program");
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
            this.lblTargetPasswordExportServer = NewLabel(12, 245, 130, "Password export server");
            this.adminCredUser = NewTextBox(150, 242, false);
            this.lblTargetExchangeServer = NewLabel(12, 271, 130, "Exchange server");
            this.textBox1 = NewTextBox(150, 268, false);
            this.ChgPassNxtLogon = new CheckBox();
            this.ChgPassNxtLogon.Location = new Point(150, 294);
            this.ChgPassNxtLogon.Size = new Size(300, 20);
            this.ChgPassNxtLogon.Text = "Same credentials for Exchange";
            this.lblTargetExchangeAdmin = NewLabel(12, 323, 130, "Exchange administrator");
            this.RoomMBDomain = NewTextBox(150, 320, false);
            this.lblTargetExchangeAdminPassword = NewLabel(12, 349, 130, "Exchange password");
            this.RoomMBMailboxPassword = NewTextBox(150, 346, true);
            // The code shows and hides these with the on-premises rows; it gives them no caption.
            this.M5r3HEhWAx = NewLabel(0, 0, 0, "");
            this.WhaYjRA3qJ = NewLabel(0, 0, 0, "");
            this.BLwYXBRmNU = NewLabel(0, 0, 0, "");
            this.FqZYsLrQ2U = NewLabel(0, 0, 0, "");

            // progress, result image, primary button, unlock link, message line
            this.picTargetProgress = NewPicture(131, 370);
            this.picConfigurationResult = NewPicture(100, 370);
            this.roomMbExists = new Button();
            this.roomMbExists.Location = new Point(197, 373);
            this.roomMbExists.Size = new Size(190, 24);
            this.roomMbExists.Text = "Connect";
            this.roomMbExists.UseVisualStyleBackColor = true;
            this.FEED = new LinkLabel();
            this.FEED.Location = new Point(386, 381);
            this.FEED.Size = new Size(110, 16);
            this.FEED.Text = "Change settings";
            this.lblTargetMessage = NewLabel(17, 412, 470, "");
            // the message tool tip; ToolTip_Popup/ToolTip_Draw size and draw it
            this.RoomMBMailboxex = new ToolTip(this.components);
            this.RoomMBMailboxex.OwnerDraw = true;
            this.Timer1 = new System.Windows.Forms.Timer(this.components);

            // the names the other parts of the class use for the same controls
            this.cmbTargetServerType = this.ADAuthMethod;
            this.lblTargetServerType = this.label31;
            this.txtTargetServer = this.label13c;
            this.txtTargetAdminUser = this.ppk;
            this.txtTargetAdminPassword = this.RoomMBMailbox;
            this.txtTargetDomain = this.adminCredPassword;
            this.txtTargetHostName = this.RoomMBOU;
            this.txtTargetSmtp = this.sourceDomain;
            this.txtTargetAdmtExe = this.adminCredDomain;
            this.btnBrowseAdmt = this.targetVerify;
            this.btnClearAdmt = this.sourceVerify;
            this.txtTargetPasswordExportServer = this.adminCredUser;
            this.txtTargetExchangeServer = this.textBox1;
            this.chkTargetSameCredentials = this.ChgPassNxtLogon;
            this.txtTargetExchangeAdmin = this.RoomMBDomain;
            this.txtTargetExchangeAdminPassword = this.RoomMBMailboxPassword;
            this.chkTargetMfa = this.clearSyncErrors;
            this.lnkChangeSettings = this.FEED;
            this.btnConnect = this.roomMbExists;
            this.tmrWorker = this.Timer1;
            this.tipMessage = this.RoomMBMailboxex;

            // event handlers
            this.btnConnect.Click += new EventHandler(this.OnServerTypeSelected);
            this.tmrWorker.Tick += new EventHandler(this.WorkerTimer_Tick);
            this.cmbTargetServerType.SelectedIndexChanged += new EventHandler(this.ModeComboBox_SelectedIndexChanged);
            this.chkTargetMfa.CheckedChanged += new EventHandler(this.OptionCheckBox_CheckedChanged);
            this.chkTargetSameCredentials.CheckedChanged += new EventHandler(this.SameValuesCheckBox_CheckedChanged);
            this.btnBrowseAdmt.Click += new EventHandler(this.BrowseButton_Click);
            this.btnClearAdmt.Click += new EventHandler(this.ClearButton_Click);
            this.lnkChangeSettings.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ResetLink_LinkClicked);
            this.RoomMBMailboxex.Popup += new PopupEventHandler(this.ToolTip_Popup);
            this.RoomMBMailboxex.Draw += new DrawToolTipEventHandler(this.ToolTip_Draw);

            this.Controls.AddRange(new Control[] {
                this.locationDC, this.ADAuthMethod, this.label31,
                this.lblTargetServer, this.label13c, this.lblTargetAdminUser, this.ppk, this.lblTargetAdminPassword, this.RoomMBMailbox,
                this.lblTargetMfa, this.clearSyncErrors,
                this.lblTargetDomain, this.adminCredPassword, this.lblTargetHostName, this.RoomMBOU, this.lblTargetSmtp, this.sourceDomain,
                this.lblTargetAdmtExe, this.adminCredDomain, this.targetVerify, this.sourceVerify,
                this.lblTargetPasswordExportServer, this.adminCredUser, this.lblTargetExchangeServer, this.textBox1, this.ChgPassNxtLogon,
                this.lblTargetExchangeAdmin, this.RoomMBDomain, this.lblTargetExchangeAdminPassword, this.RoomMBMailboxPassword,
                this.M5r3HEhWAx, this.WhaYjRA3qJ, this.BLwYXBRmNU, this.FqZYsLrQ2U,
                this.picTargetProgress, this.picConfigurationResult, this.roomMbExists, this.FEED, this.lblTargetMessage });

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
            targetSettings = regvalues;
            GetTargetSettings();
            binLMS = isAlreadyConfigured;
        }
    }
}
