namespace MbxMigConf
{
    public partial class Parent : System.Windows.Forms.Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Parent));
            this.mnsMain = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileGroups = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileSettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMigration = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMigrationStart = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMigrationStop = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuMigrationPause = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpLog = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpAppearance = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpAppearanceItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpAppearanceItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpAppearanceSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.cboHelpAppearance = new System.Windows.Forms.ToolStripComboBox();
            this.mnuHelpSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.lblInfo = new System.Windows.Forms.Label();
            this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.cmsTray = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuTrayMigration = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayMigrationStart = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayMigrationStop = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayMigrationPause = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTraySettings = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTraySeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTrayLog = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayFileNew = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayFileOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayFileGroups = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayAppearance = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayAppearanceItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayAppearanceItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayAppearanceSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.cboTrayAppearance = new System.Windows.Forms.ToolStripComboBox();
            this.mnuTraySeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuTrayAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuTrayExit = new System.Windows.Forms.ToolStripMenuItem();
            this.lblVersion = new System.Windows.Forms.Label();
            this.mnsMain.SuspendLayout();
            this.cmsTray.SuspendLayout();
            this.SuspendLayout();
            // 
            // mnsMain
            // 
            this.mnsMain.GripMargin = new System.Windows.Forms.Padding(2, 2, 0, 2);
            this.mnsMain.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.mnsMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuMigration,
            this.mnuHelp});
            this.mnsMain.Location = new System.Drawing.Point(0, 0);
            this.mnsMain.Name = "mnsMain";
            this.mnsMain.Size = new System.Drawing.Size(1200, 35);
            this.mnsMain.TabIndex = 1;
            this.mnsMain.Text = "mnsMain";
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileNew,
            this.mnuFileOpen,
            this.mnuFileGroups,
            this.mnuFileSeparator1,
            this.mnuFileSettings,
            this.mnuFileSeparator2,
            this.mnuFileExit});
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Size = new System.Drawing.Size(54, 29);
            this.mnuFile.Text = "&File";
            // 
            // mnuFileNew
            // 
            this.mnuFileNew.Name = "mnuFileNew";
            this.mnuFileNew.Size = new System.Drawing.Size(320, 34);
            this.mnuFileNew.Text = "&New";
            this.mnuFileNew.Click += new System.EventHandler((sender, e) => this.RunBtnClick(false));
            // 
            // mnuFileOpen
            // 
            this.mnuFileOpen.Name = "mnuFileOpen";
            this.mnuFileOpen.Size = new System.Drawing.Size(320, 34);
            this.mnuFileOpen.Text = "&Open";
            this.mnuFileOpen.Click += new System.EventHandler((sender, e) => this.Checkers(true));
            // 
            // mnuFileGroups
            // 
            this.mnuFileGroups.Name = "mnuFileGroups";
            this.mnuFileGroups.Size = new System.Drawing.Size(320, 34);
            this.mnuFileGroups.Text = "&Groups";
            this.mnuFileGroups.Click += new System.EventHandler((sender, e) => this.Optioners(true));
            // 
            // mnuFileSeparator1
            // 
            this.mnuFileSeparator1.Name = "mnuFileSeparator1";
            this.mnuFileSeparator1.Size = new System.Drawing.Size(317, 6);
            // 
            // mnuFileSettings
            // 
            this.mnuFileSettings.Name = "mnuFileSettings";
            this.mnuFileSettings.Size = new System.Drawing.Size(320, 34);
            this.mnuFileSettings.Text = "&Settings";
            this.mnuFileSettings.Click += new System.EventHandler(this.LaunchWizard);
            this.mnuFileSettings.MouseEnter += new System.EventHandler(this.ConfigButton_MouseEnter);
            this.mnuFileSettings.MouseLeave += new System.EventHandler(this.ConfigButton_MouseLeave);
            this.mnuFileSettings.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConfigButton_MouseDown);
            this.mnuFileSettings.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ConfigButton_MouseUp);
            // 
            // mnuFileSeparator2
            // 
            this.mnuFileSeparator2.Name = "mnuFileSeparator2";
            this.mnuFileSeparator2.Size = new System.Drawing.Size(317, 6);
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Size = new System.Drawing.Size(320, 34);
            this.mnuFileExit.Text = "E&xit";
            this.mnuFileExit.Click += new System.EventHandler(this.ExitApplication);
            // 
            // mnuMigration
            // 
            this.mnuMigration.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuMigrationStart,
            this.mnuMigrationStop,
            this.mnuMigrationPause});
            this.mnuMigration.Name = "mnuMigration";
            this.mnuMigration.Size = new System.Drawing.Size(113, 29);
            this.mnuMigration.Text = "&Migration";
            // 
            // mnuMigrationStart
            // 
            this.mnuMigrationStart.Name = "mnuMigrationStart";
            this.mnuMigrationStart.Size = new System.Drawing.Size(356, 34);
            this.mnuMigrationStart.Text = "&Start";
            this.mnuMigrationStart.Click += new System.EventHandler(this.Start);
            // 
            // mnuMigrationStop
            // 
            this.mnuMigrationStop.Name = "mnuMigrationStop";
            this.mnuMigrationStop.Size = new System.Drawing.Size(356, 34);
            this.mnuMigrationStop.Text = "S&top";
            this.mnuMigrationStop.Click += new System.EventHandler(this.startServiceToolStripMenuItem_Click);
            // 
            // mnuMigrationPause
            // 
            this.mnuMigrationPause.Enabled = false;
            this.mnuMigrationPause.Name = "mnuMigrationPause";
            this.mnuMigrationPause.Size = new System.Drawing.Size(356, 34);
            this.mnuMigrationPause.Text = "&Pause";
            this.mnuMigrationPause.Visible = false;
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpLog,
            this.mnuHelpAppearance,
            this.mnuHelpSeparator,
            this.mnuHelpAbout});
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(65, 29);
            this.mnuHelp.Text = "&Help";
            // 
            // mnuHelpLog
            // 
            this.mnuHelpLog.Name = "mnuHelpLog";
            this.mnuHelpLog.Size = new System.Drawing.Size(299, 34);
            this.mnuHelpLog.Text = "View &Log";
            this.mnuHelpLog.Click += new System.EventHandler(this.LaunchLogging);
            // 
            // mnuHelpAppearance
            // 
            this.mnuHelpAppearance.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpAppearanceItem1,
            this.mnuHelpAppearanceItem2,
            this.mnuHelpAppearanceSeparator,
            this.cboHelpAppearance});
            this.mnuHelpAppearance.Name = "mnuHelpAppearance";
            this.mnuHelpAppearance.Size = new System.Drawing.Size(299, 34);
            this.mnuHelpAppearance.Text = "&Appearance";
            // 
            // mnuHelpAppearanceItem1
            // 
            this.mnuHelpAppearanceItem1.Name = "mnuHelpAppearanceItem1";
            this.mnuHelpAppearanceItem1.Size = new System.Drawing.Size(211, 34);
            this.mnuHelpAppearanceItem1.Text = "&Default";
            // 
            // mnuHelpAppearanceItem2
            // 
            this.mnuHelpAppearanceItem2.Name = "mnuHelpAppearanceItem2";
            this.mnuHelpAppearanceItem2.Size = new System.Drawing.Size(211, 34);
            this.mnuHelpAppearanceItem2.Text = "&Default";
            this.mnuHelpAppearanceItem2.Click += new System.EventHandler(this.MigAccounts);
            // 
            // mnuHelpAppearanceSeparator
            // 
            this.mnuHelpAppearanceSeparator.Name = "mnuHelpAppearanceSeparator";
            this.mnuHelpAppearanceSeparator.Size = new System.Drawing.Size(208, 6);
            // 
            // cboHelpAppearance
            // 
            this.cboHelpAppearance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboHelpAppearance.Items.AddRange(new object[] {
            "Small",
            "Medium",
            "Large"});
            this.cboHelpAppearance.Name = "cboHelpAppearance";
            this.cboHelpAppearance.Size = new System.Drawing.Size(121, 33);
            this.cboHelpAppearance.SelectedIndexChanged += new System.EventHandler(this.MigAccounts);
            // 
            // mnuHelpSeparator
            // 
            this.mnuHelpSeparator.Name = "mnuHelpSeparator";
            this.mnuHelpSeparator.Size = new System.Drawing.Size(296, 6);
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.Name = "mnuHelpAbout";
            this.mnuHelpAbout.Size = new System.Drawing.Size(299, 34);
            this.mnuHelpAbout.Text = "&About";
            this.mnuHelpAbout.Click += new System.EventHandler(this.LaunchAbout);
            // 
            // toolTip
            // 
            this.toolTip.IsBalloon = true;
            this.toolTip.Draw += new System.Windows.Forms.DrawToolTipEventHandler(this.TrayLabelDraw);
            this.toolTip.Popup += new System.Windows.Forms.PopupEventHandler(this.TrayLabelPopup);
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.BackColor = System.Drawing.Color.Transparent;
            this.lblInfo.Location = new System.Drawing.Point(-4, 55);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(74, 20);
            this.lblInfo.TabIndex = 3;
            this.lblInfo.Text = "lblInfo";
            this.lblInfo.Visible = false;
            this.lblInfo.Click += new System.EventHandler(this.LogsBtn_Click);
            // 
            // notifyIcon
            // 
            this.notifyIcon.Text = "Modern Migrator - PST";
            this.notifyIcon.Visible = true;
            this.notifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseClick);
            this.notifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseClick);
            // 
            // cmsTray
            // 
            this.cmsTray.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.cmsTray.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTrayMigration,
            this.mnuTraySettings,
            this.mnuTraySeparator1,
            this.mnuTrayLog,
            this.mnuTrayFile,
            this.mnuTrayAppearance,
            this.mnuTraySeparator2,
            this.mnuTrayAbout,
            this.mnuTrayExit});
            this.cmsTray.Name = "cmsTray";
            this.cmsTray.Size = new System.Drawing.Size(270, 240);
            // 
            // mnuTrayMigration
            // 
            this.mnuTrayMigration.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTrayMigrationStart,
            this.mnuTrayMigrationStop,
            this.mnuTrayMigrationPause});
            this.mnuTrayMigration.Name = "mnuTrayMigration";
            this.mnuTrayMigration.Size = new System.Drawing.Size(269, 32);
            this.mnuTrayMigration.Text = "&Migration";
            // 
            // mnuTrayMigrationStart
            // 
            this.mnuTrayMigrationStart.Name = "mnuTrayMigrationStart";
            this.mnuTrayMigrationStart.Size = new System.Drawing.Size(356, 34);
            this.mnuTrayMigrationStart.Text = "&Start";
            this.mnuTrayMigrationStart.Click += new System.EventHandler(this.Start);
            // 
            // mnuTrayMigrationStop
            // 
            this.mnuTrayMigrationStop.Name = "mnuTrayMigrationStop";
            this.mnuTrayMigrationStop.Size = new System.Drawing.Size(356, 34);
            this.mnuTrayMigrationStop.Text = "S&top";
            this.mnuTrayMigrationStop.Click += new System.EventHandler(this.startServiceToolStripMenuItem_Click);
            // 
            // mnuTrayMigrationPause
            // 
            this.mnuTrayMigrationPause.Name = "mnuTrayMigrationPause";
            this.mnuTrayMigrationPause.Size = new System.Drawing.Size(356, 34);
            this.mnuTrayMigrationPause.Text = "&Pause";
            this.mnuTrayMigrationPause.Visible = false;
            // 
            // mnuTraySettings
            // 
            this.mnuTraySettings.Name = "mnuTraySettings";
            this.mnuTraySettings.Size = new System.Drawing.Size(269, 32);
            this.mnuTraySettings.Text = "&Settings";
            this.mnuTraySettings.Click += new System.EventHandler(this.LaunchSource);
            this.mnuTraySettings.Click += new System.EventHandler(this.LaunchTarget);
            // 
            // mnuTraySeparator1
            // 
            this.mnuTraySeparator1.Name = "mnuTraySeparator1";
            this.mnuTraySeparator1.Size = new System.Drawing.Size(266, 6);
            // 
            // mnuTrayLog
            // 
            this.mnuTrayLog.Name = "mnuTrayLog";
            this.mnuTrayLog.Size = new System.Drawing.Size(269, 32);
            this.mnuTrayLog.Text = "View &Log";
            this.mnuTrayLog.Click += new System.EventHandler(this.CloseButton_Click);
            // 
            // mnuTrayFile
            // 
            this.mnuTrayFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTrayFileNew,
            this.mnuTrayFileOpen,
            this.mnuTrayFileGroups});
            this.mnuTrayFile.Name = "mnuTrayFile";
            this.mnuTrayFile.Size = new System.Drawing.Size(269, 32);
            this.mnuTrayFile.Text = "File";
            // 
            // mnuTrayFileNew
            // 
            this.mnuTrayFileNew.Name = "mnuTrayFileNew";
            this.mnuTrayFileNew.Size = new System.Drawing.Size(320, 34);
            this.mnuTrayFileNew.Text = "&New";
            this.mnuTrayFileNew.Click += new System.EventHandler((sender, e) => this.RunBtnClick(true));
            // 
            // mnuTrayFileOpen
            // 
            this.mnuTrayFileOpen.Name = "mnuTrayFileOpen";
            this.mnuTrayFileOpen.Size = new System.Drawing.Size(320, 34);
            this.mnuTrayFileOpen.Text = "&Open";
            this.mnuTrayFileOpen.Click += new System.EventHandler((sender, e) => this.Checkers(false));
            // 
            // mnuTrayFileGroups
            // 
            this.mnuTrayFileGroups.Name = "mnuTrayFileGroups";
            this.mnuTrayFileGroups.Size = new System.Drawing.Size(320, 34);
            this.mnuTrayFileGroups.Text = "&Groups";
            this.mnuTrayFileGroups.Click += new System.EventHandler((sender, e) => this.Optioners(false));
            // 
            // mnuTrayAppearance
            // 
            this.mnuTrayAppearance.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuTrayAppearanceItem1,
            this.mnuTrayAppearanceItem2,
            this.mnuTrayAppearanceSeparator,
            this.cboTrayAppearance});
            this.mnuTrayAppearance.Name = "mnuTrayAppearance";
            this.mnuTrayAppearance.Size = new System.Drawing.Size(269, 32);
            this.mnuTrayAppearance.Text = "&Appearance";
            // 
            // mnuTrayAppearanceItem1
            // 
            this.mnuTrayAppearanceItem1.Name = "mnuTrayAppearanceItem1";
            this.mnuTrayAppearanceItem1.Size = new System.Drawing.Size(211, 34);
            this.mnuTrayAppearanceItem1.Text = "&Default";
            // 
            // mnuTrayAppearanceItem2
            // 
            this.mnuTrayAppearanceItem2.Name = "mnuTrayAppearanceItem2";
            this.mnuTrayAppearanceItem2.Size = new System.Drawing.Size(211, 34);
            this.mnuTrayAppearanceItem2.Text = "&Default";
            this.mnuTrayAppearanceItem2.Click += new System.EventHandler(this.ContextMigAccounts);
            // 
            // mnuTrayAppearanceSeparator
            // 
            this.mnuTrayAppearanceSeparator.Name = "mnuTrayAppearanceSeparator";
            this.mnuTrayAppearanceSeparator.Size = new System.Drawing.Size(208, 6);
            // 
            // cboTrayAppearance
            // 
            this.cboTrayAppearance.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboTrayAppearance.Items.AddRange(new object[] {
            "Small",
            "Medium",
            "Large"});
            this.cboTrayAppearance.Name = "cboTrayAppearance";
            this.cboTrayAppearance.Size = new System.Drawing.Size(121, 33);
            this.cboTrayAppearance.SelectedIndexChanged += new System.EventHandler(this.ContextMigAccounts);
            // 
            // mnuTraySeparator2
            // 
            this.mnuTraySeparator2.Name = "mnuTraySeparator2";
            this.mnuTraySeparator2.Size = new System.Drawing.Size(266, 6);
            // 
            // mnuTrayAbout
            // 
            this.mnuTrayAbout.Name = "mnuTrayAbout";
            this.mnuTrayAbout.Size = new System.Drawing.Size(269, 32);
            this.mnuTrayAbout.Text = "&About";
            this.mnuTrayAbout.Click += new System.EventHandler(this.LaunchAbout);
            // 
            // mnuTrayExit
            // 
            this.mnuTrayExit.Name = "mnuTrayExit";
            this.mnuTrayExit.Size = new System.Drawing.Size(269, 32);
            this.mnuTrayExit.Text = "E&xit";
            this.mnuTrayExit.Click += new System.EventHandler(this.ExitMenu);
            // 
            // lblVersion
            // 
            this.lblVersion.AutoSize = true;
            this.lblVersion.Font = new System.Drawing.Font("Lucida Sans Unicode", 6.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblVersion.Location = new System.Drawing.Point(252, 14);
            this.lblVersion.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(92, 16);
            this.lblVersion.TabIndex = 6;
            this.lblVersion.Text = "Version";
            this.lblVersion.Click += new System.EventHandler(this.MbxMigLabel_click);
            // 
            // Parent
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1200, 722);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.mnsMain);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.mnsMain;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "Parent";
            this.Text = "Modern Migrator - PST";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.mbxmig_tray_icon_MouseDoubleClick);
            this.Resize += new System.EventHandler(this.Form1_Minimize);
            this.Load += new System.EventHandler(this.Form1_Minimize);
            this.mnsMain.ResumeLayout(false);
            this.mnsMain.PerformLayout();
            this.cmsTray.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.NotifyIcon notifyIcon;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.MenuStrip mnsMain;
        private System.Windows.Forms.ToolStripMenuItem mnuFile;
        private System.Windows.Forms.ToolStripMenuItem mnuFileNew;
        private System.Windows.Forms.ToolStripMenuItem mnuFileOpen;
        private System.Windows.Forms.ToolStripMenuItem mnuFileGroups;
        private System.Windows.Forms.ToolStripSeparator mnuFileSeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuFileSettings;
        private System.Windows.Forms.ToolStripSeparator mnuFileSeparator2;
        private System.Windows.Forms.ToolStripMenuItem mnuFileExit;
        private System.Windows.Forms.ToolStripMenuItem mnuMigration;
        private System.Windows.Forms.ToolStripMenuItem mnuMigrationStart;
        private System.Windows.Forms.ToolStripMenuItem mnuMigrationStop;
        private System.Windows.Forms.ToolStripMenuItem mnuMigrationPause;
        private System.Windows.Forms.ToolStripMenuItem mnuHelp;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpLog;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpAppearance;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpAppearanceItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpAppearanceItem2;
        private System.Windows.Forms.ToolStripSeparator mnuHelpAppearanceSeparator;
        private System.Windows.Forms.ToolStripComboBox cboHelpAppearance;
        private System.Windows.Forms.ToolStripSeparator mnuHelpSeparator;
        private System.Windows.Forms.ToolStripMenuItem mnuHelpAbout;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.ContextMenuStrip cmsTray;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayMigration;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayMigrationStart;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayMigrationStop;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayMigrationPause;
        private System.Windows.Forms.ToolStripMenuItem mnuTraySettings;
        private System.Windows.Forms.ToolStripSeparator mnuTraySeparator1;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayLog;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayFile;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayFileNew;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayFileOpen;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayFileGroups;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayAppearance;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayAppearanceItem1;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayAppearanceItem2;
        private System.Windows.Forms.ToolStripSeparator mnuTrayAppearanceSeparator;
        private System.Windows.Forms.ToolStripComboBox cboTrayAppearance;
        private System.Windows.Forms.ToolStripSeparator mnuTraySeparator2;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayAbout;
        private System.Windows.Forms.ToolStripMenuItem mnuTrayExit;
        private System.Windows.Forms.Label lblVersion;
    }
}
