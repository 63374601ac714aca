using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    /// <summary>
    /// The lost designer part of the Source form. The form's code names the same control in up to
    /// three ways (Source.cs readable names, the obfuscated names of Source.SettingsLoadSave, Source.Connectivity and Source.LabelsAndDispose and the readable
    /// names of Source.ValidationAndEvents); each control is created once and every name the code uses refers to it.
    /// The pairs follow from the code: ResetForm and UnlockControls treat the same boxes in the
    /// same order, SaveConfig and ValidateInput check the same fields, and btnSecondary sits
    /// exactly where the constructor puts linkLabel1 (right edge of button1, a third down).
    /// </summary>
    public partial class Source : Form
    {
        // state (Source.SettingsLoadSave, Source.LabelsAndDispose)
        private RegistryValues currentSettings;
        private bool hasSavedServer;
        private IContainer formComponents;

        // obfuscated control names (Source.SettingsLoadSave, Source.Connectivity and Source.LabelsAndDispose)
        private ComboBox cmbSourceServerType;
        private Label lblServerTypeText;
        private TextBox txtSourceServer;
        private TextBox txtSourceUserName;
        private TextBox VhlcxeqDDa;
        private TextBox txtDomainController;
        private TextBox txtSourceDomain;
        private TextBox txtSmtpDomain;
        private CheckBox chkMigrateSid;
        private TextBox txtExchangeServer;
        private CheckBox chkSameExchangeCredentials;
        private TextBox txtExchangeAdmin;
        private TextBox txtExchangeAdminPassword;
        private CheckBox chkMfa;
        private LinkLabel lnkChangeSettings;
        private ToolTip i98cemavae;
        private Label lblStatusMessage;
        private PictureBox picMrsProxyCheck;
        private PictureBox picRepServiceCheck;
        private PictureBox picEwsCheck;
        private Label lblMrsProxyResult;
        private Label lblServerNote;
        private Label lblUserNameNote;
        private Label lblPasswordNote;

        // readable control names (Source.ValidationAndEvents)
        private ComboBox cmbServerType;
        private ComboBox cmbOtherServerType;
        private Label lblServerType;
        private Label lblServerHint;
        private TextBox txtServer;
        private TextBox txtUserName;
        private TextBox txtPassword;
        private TextBox txtAdditionalInfo;
        private CheckBox chkSameCredentials;
        private TextBox txtTargetUserName;
        private TextBox txtTargetPassword;
        private CheckBox chkAltLogin;
        private Label ctlAltLogin;
        private PictureBox ctlResult1;
        private PictureBox ctlResult2;
        private PictureBox ctlResult3;
        private Label ctlResult4;
        private Label ctlTarget01;
        private Label ctlTarget02;
        private Label ctlTarget03;
        private Label ctlTarget04;
        private Label ctlTarget05;
        private Label ctlTarget06;
        private Label ctlTarget07;
        private Label ctlTarget08;
        private Label ctlTarget09;
        private Label ctlTarget10;
        private Label ctlTarget11;
        private Label ctlTarget12;
        private Label ctlTarget13;
        private Label ctlTarget14;
        private Label ctlTarget15;
        private Label ctlTarget16;
        private Label ctlTarget17;
        private Label ctlTarget18;
        private Label lblMessage;
        private ToolTip messageIcon;
        private PictureBox picProgress;
        private Button btnPrimary;
        private LinkLabel btnSecondary;
        private System.Windows.Forms.Timer connectTimer;
        private Thread connectThread;

        private void InitializeComponent()
        {
            this.components = new Container();
            this.formComponents = this.components;
            this.SuspendLayout();

            // server type (index 0: on-premises, full layout; index 1: the short layout)
            this.label20 = NewLabel(12, 11, 130, "Server type");
            this.comboBox1 = new ComboBox();
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.Location = new Point(150, 8);
            this.comboBox1.Size = new Size(140, 21);
            this.comboBox1.Items.AddRange(new object[] { "On-premises", "Cloud" });
            this.comboBox1.SelectedIndex = 0;
            this.label19 = NewLabel(150, 11, 140, "");
            this.label19.Visible = false;
            this.lblServerHint = NewLabel(300, 11, 190, "");
            this.cmbOtherServerType = new ComboBox();
            this.cmbOtherServerType.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbOtherServerType.Items.AddRange(new object[] { "On-premises", "Cloud" });
            this.cmbOtherServerType.Visible = false;

            // account rows shown for both server types
            this.label2 = NewLabel(12, 37, 130, "Server");
            this.textBox9 = NewTextBox(150, 34, false);
            this.label3 = NewLabel(12, 63, 130, "User name");
            this.textBox8 = NewTextBox(150, 60, false);
            this.label4 = NewLabel(12, 89, 130, "Password");
            this.textBox7 = NewTextBox(150, 86, true);
            this.lblServerNote = NewLabel(455, 37, 45, "");
            this.lblUserNameNote = NewLabel(455, 63, 45, "");
            this.lblPasswordNote = NewLabel(455, 89, 45, "");
            this.ctlAltLogin = NewLabel(12, 115, 40, "MFA");
            this.ctlAltLogin.Visible = false;
            this.checkBox3 = new CheckBox();
            this.checkBox3.Location = new Point(55, 112);
            this.checkBox3.Size = new Size(20, 20);
            this.checkBox3.Visible = false;

            // rows of the on-premises layout
            this.ctlTarget01 = NewLabel(12, 141, 130, "Domain");
            this.textBox3 = NewTextBox(150, 138, false);
            this.ctlTarget02 = NewLabel(12, 167, 130, "Domain controller");
            this.textBox1 = NewTextBox(150, 164, false);
            this.ctlTarget03 = NewLabel(12, 193, 130, "SMTP domain");
            this.textBox2 = NewTextBox(150, 190, false);
            this.ctlTarget04 = NewLabel(12, 219, 130, "Exchange server");
            this.textBox6 = NewTextBox(150, 216, false);
            this.ctlTarget05 = NewLabel(12, 245, 130, "");
            this.checkBox1 = new CheckBox();
            this.checkBox1.Location = new Point(150, 242);
            this.checkBox1.Size = new Size(300, 20);
            this.checkBox1.Text = "Migrate SID history";
            this.checkBox2 = new CheckBox();
            this.checkBox2.Location = new Point(150, 268);
            this.checkBox2.Size = new Size(300, 20);
            this.checkBox2.Text = "Same credentials for Exchange";
            this.ctlTarget06 = NewLabel(12, 297, 130, "Exchange administrator");
            this.textBox5 = NewTextBox(150, 294, false);
            this.ctlTarget07 = NewLabel(12, 323, 130, "Exchange password");
            this.textBox4 = NewTextBox(150, 320, true);
            // The code shows and hides these with the on-premises rows; it gives them no caption.
            this.ctlTarget08 = NewLabel(0, 0, 0, "");
            this.ctlTarget09 = NewLabel(0, 0, 0, "");
            this.ctlTarget10 = NewLabel(0, 0, 0, "");
            this.ctlTarget11 = NewLabel(0, 0, 0, "");
            this.ctlTarget12 = NewLabel(0, 0, 0, "");
            this.ctlTarget13 = NewLabel(0, 0, 0, "");
            this.ctlTarget14 = NewLabel(0, 0, 0, "");
            this.ctlTarget15 = NewLabel(0, 0, 0, "");
            this.ctlTarget16 = NewLabel(0, 0, 0, "");
            this.ctlTarget17 = NewLabel(0, 0, 0, "");
            this.ctlTarget18 = NewLabel(0, 0, 0, "");

            // results of CheckPreRequisites
            this.picMrsProxyCheck = NewPicture(12, 346);
            this.picRepServiceCheck = NewPicture(40, 346);
            this.picEwsCheck = NewPicture(68, 346);
            this.lblMrsProxyResult = NewLabel(100, 349, 350, "");
            this.lblMrsProxyResult.Visible = false;
            this.label1 = NewLabel(12, 372, 60, "Source");

            // progress, primary button, unlock link, message line
            this.picProgress = NewPicture(131, 394);
            this.button1 = new Button();
            this.button1.Location = new Point(197, 397);
            this.button1.Size = new Size(190, 24);
            this.button1.Text = "Connect";
            this.button1.UseVisualStyleBackColor = true;
            this.linkLabel1 = new LinkLabel();
            this.linkLabel1.Location = new Point(386, 405);
            this.linkLabel1.Size = new Size(110, 16);
            this.linkLabel1.Text = "Change settings";
            this.lblMessage = NewLabel(17, 436, 470, "");
            // the message tool tip; toolTip_Popup/toolTip_Draw size and draw it
            this.toolTip1 = new ToolTip(this.components);
            this.toolTip1.OwnerDraw = true;
            this.timer1 = new System.Windows.Forms.Timer(this.components);

            // the names the other parts of the class use for the same controls
            this.cmbSourceServerType = this.cmbServerType = this.comboBox1;
            this.lblServerTypeText = this.lblServerType = this.label19;
            this.txtSourceServer = this.txtServer = this.textBox9;
            this.txtSourceUserName = this.txtUserName = this.textBox8;
            this.VhlcxeqDDa = this.txtPassword = this.textBox7;
            this.txtDomainController = this.textBox1;
            this.txtSourceDomain = this.textBox3;
            this.txtSmtpDomain = this.textBox2;
            this.chkMigrateSid = this.checkBox1;
            this.txtExchangeServer = this.txtAdditionalInfo = this.textBox6;
            this.chkSameExchangeCredentials = this.chkSameCredentials = this.checkBox2;
            this.txtExchangeAdmin = this.txtTargetUserName = this.textBox5;
            this.txtExchangeAdminPassword = this.txtTargetPassword = this.textBox4;
            this.chkMfa = this.chkAltLogin = this.checkBox3;
            this.lnkChangeSettings = this.btnSecondary = this.linkLabel1;
            this.btnPrimary = this.button1;
            this.connectTimer = this.timer1;
            this.i98cemavae = this.messageIcon = this.toolTip1;
            this.lblStatusMessage = this.lblMessage;
            this.ctlResult1 = this.picMrsProxyCheck;
            this.ctlResult2 = this.picRepServiceCheck;
            this.ctlResult3 = this.picEwsCheck;
            this.ctlResult4 = this.lblMrsProxyResult;

            // event handlers
            this.btnPrimary.Click += new EventHandler(this.btnConnect_Click);
            this.connectTimer.Tick += new EventHandler(this.connectTimer_Tick);
            this.cmbServerType.SelectedIndexChanged += new EventHandler(this.cmbServerType_SelectedIndexChanged);
            this.cmbServerType.SelectedIndexChanged += new EventHandler(this.UpdateLabels);
            this.chkAltLogin.CheckedChanged += new EventHandler(this.UpdateLabels);
            this.chkSameCredentials.CheckedChanged += new EventHandler(this.chkSameCredentials_CheckedChanged);
            this.lnkChangeSettings.LinkClicked += new LinkLabelLinkClickedEventHandler(this.TgUgSrc_Click);
            this.toolTip1.Popup += new PopupEventHandler(this.toolTip_Popup);
            this.toolTip1.Draw += new DrawToolTipEventHandler(this.toolTip_Draw);

            this.Controls.AddRange(new Control[] {
                this.label20, this.comboBox1, this.label19, this.lblServerHint,
                this.label2, this.textBox9, this.label3, this.textBox8, this.label4, this.textBox7,
                this.lblServerNote, this.lblUserNameNote, this.lblPasswordNote, this.ctlAltLogin, this.checkBox3,
                this.ctlTarget01, this.textBox3, this.ctlTarget02, this.textBox1, this.ctlTarget03, this.textBox2,
                this.ctlTarget04, this.textBox6, this.ctlTarget05, this.checkBox1, this.checkBox2,
                this.ctlTarget06, this.textBox5, this.ctlTarget07, this.textBox4,
                this.ctlTarget08, this.ctlTarget09, this.ctlTarget10, this.ctlTarget11, this.ctlTarget12, this.ctlTarget13,
                this.ctlTarget14, this.ctlTarget15, this.ctlTarget16, this.ctlTarget17, this.ctlTarget18,
                this.picMrsProxyCheck, this.picRepServiceCheck, this.picEwsCheck, this.lblMrsProxyResult, this.label1,
                this.picProgress, this.button1, this.linkLabel1, this.lblMessage });

            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(491, 459);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "Source";
            this.StartPosition = FormStartPosition.Manual;
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        internal static Label NewLabel(int x, int y, int width, string text)
        {
            Label label = new Label();
            label.Location = new Point(x, y);
            label.Size = new Size(width, width == 0 ? 0 : 16);
            label.Text = text;
            return label;
        }

        internal static TextBox NewTextBox(int x, int y, bool password)
        {
            TextBox textBox = new TextBox();
            textBox.Location = new Point(x, y);
            textBox.Size = new Size(300, 20);
            textBox.UseSystemPasswordChar = password;
            return textBox;
        }

        internal static PictureBox NewPicture(int x, int y)
        {
            PictureBox pictureBox = new PictureBox();
            pictureBox.Location = new Point(x, y);
            pictureBox.Size = new Size(20, 20);
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.Visible = false;
            return pictureBox;
        }

        /// <summary>
        /// Called by the constructor after InitializeComponent: takes the settings handed in,
        /// fills the fields (CfgFromReg) and carries CfgFromReg's "already configured" flag over to
        /// migStarted, which makes the constructor lock the form and show the unlock link.
        /// </summary>
        private void PrepareForm()
        {
            currentSettings = regValues;
            CfgFromReg();
            migStarted = hasSavedServer;
        }

        /// <summary>Hidden string by id, through the obfuscator runtime's stand-in.</summary>
        private static string DecodeString(int id)
        {
            return LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom(id);
        }

        private static object ReadValue(object source, object key)
        {
            return ((Microsoft.Win32.RegistryKey)source).GetValue((string)key);
        }
    }
}
