namespace MbxMigConf
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using MbxMigLib;

    // The designer part of Form1: the controls
    // under the names the code uses, the state fields, and InitializeComponent with the event
    // wiring. The readable fields of Form1.cs and the obfuscated names here are two naming
    // schemes of the same controls, so each readable field is set to the control it stands for.
    public partial class Form1 : Form
    {
        // Domain combo ("All Domains" first, then one entry per accepted domain); the same control
        // as comboBox1 and comboBox6.
        private ComboBox DX3Xp2fehh;
        private ComboBox comboBox6;
        // Filter of the mailbox list by move status (0 = all); the same control as comboBox2.
        private ComboBox BGnXEtsjxX;
        // Target database of the selected batch.
        private ComboBox esgMj0LXBC;
        // Mailbox move database of the selected batch.
        private ComboBox qTjMrD9IcY;
        // In-place editor over column 6 of the mailbox list.
        private ComboBox x3WM0nP3Mf;
        // Mailbox (task) list of the selected domain and batch.
        private ListView E15XwKIfAF;
        // Batch list; the same control as batchListView.
        private ListView NX5XHVHSHd;
        // Accepted domains with their sync stats; the same control as listView1.
        private ListView PWGXfgiVmL;
        // One-row summary of the mailbox counts.
        private DataGridView RmtXBgEyLW;
        // Name of the selected batch.
        private Label tEGM26ddfu;
        // Search text of the mailbox list; the same control as textBox1.
        private TextBox vnXXypCUte;
        // Batch links: edit profile, stop, extra operation, start, add mailboxes.
        private MyLinkLabel mB8MMlc8fy;
        private MyLinkLabel l7NXbqov2j;
        private MyLinkLabel ut9MXxCMWu;
        private MyLinkLabel J7nMNQhOAN;
        private MyLinkLabel geSM4h4pQm;
        // Setup button (Account Setup / Active Directory).
        private Button b04XhawdHQ;
        // Account policy stats switch and its tooltip.
        private CheckBox YkVXdmcmKF;
        private ToolTip sJrXTJpBKD;
        private ContextMenu mailboxContextMenu;
        private ContextMenu batchContextMenu;

        // Row of the mailbox list being edited in place.
        private ListViewItem w1ZXsTlhcP;
        private bool imapServerExists;
        private bool ufNXSaU7Am;

        private IContainer mlDXmf4ojy
        {
            get { return components; }
        }

        // The settings read by CheckLicense; the other parts of the form use these names for them.
        private RegistryValues a1qX5elFMq
        {
            get { return regis; }
        }

        private RegistryValues registry
        {
            get { return regis; }
        }

        private Parent parent
        {
            get { return parentForm; }
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.toolTip1 = new ToolTip(this.components);
            this.sJrXTJpBKD = new ToolTip(this.components);
            this.DX3Xp2fehh = new ComboBox();
            this.BGnXEtsjxX = new ComboBox();
            this.esgMj0LXBC = new ComboBox();
            this.qTjMrD9IcY = new ComboBox();
            this.x3WM0nP3Mf = new ComboBox();
            this.E15XwKIfAF = new ListView();
            this.NX5XHVHSHd = new ListView();
            this.PWGXfgiVmL = new ListView();
            this.RmtXBgEyLW = new DataGridView();
            this.tEGM26ddfu = new Label();
            this.vnXXypCUte = new TextBox();
            this.mB8MMlc8fy = new MyLinkLabel();
            this.l7NXbqov2j = new MyLinkLabel();
            this.ut9MXxCMWu = new MyLinkLabel();
            this.J7nMNQhOAN = new MyLinkLabel();
            this.geSM4h4pQm = new MyLinkLabel();
            this.linkLabel1 = new MyLinkLabel();
            this.b04XhawdHQ = new Button();
            this.button1 = new Button();
            this.YkVXdmcmKF = new CheckBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            ((ISupportInitialize)this.RmtXBgEyLW).BeginInit();
            this.SuspendLayout();

            // The readable fields of Form1.cs name the same controls.
            this.comboBox1 = this.DX3Xp2fehh;
            this.comboBox6 = this.DX3Xp2fehh;
            this.comboBox2 = this.BGnXEtsjxX;
            this.textBox1 = this.vnXXypCUte;
            this.listView1 = this.PWGXfgiVmL;
            this.batchListView = this.NX5XHVHSHd;

            // toolTip1
            this.toolTip1.OwnerDraw = true;
            this.toolTip1.Draw += new DrawToolTipEventHandler(this.ToolTip_Draw);

            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Text = "Domain:";

            // DX3Xp2fehh
            this.DX3Xp2fehh.DropDownStyle = ComboBoxStyle.DropDownList;
            this.DX3Xp2fehh.Location = new Point(80, 12);
            this.DX3Xp2fehh.Size = new Size(260, 21);

            // b04XhawdHQ
            this.b04XhawdHQ.Location = new Point(350, 11);
            this.b04XhawdHQ.Size = new Size(90, 23);
            this.b04XhawdHQ.Text = "Setup";
            this.b04XhawdHQ.UseVisualStyleBackColor = true;
            this.b04XhawdHQ.Click += new System.EventHandler(this.btnSetup_Click);

            // linkLabel1
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new Point(450, 15);
            this.linkLabel1.Text = "Domain settings";
            this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.DomainSettingsLink_LinkClicked);

            // YkVXdmcmKF
            this.YkVXdmcmKF.AutoSize = true;
            this.YkVXdmcmKF.Location = new Point(580, 14);
            this.YkVXdmcmKF.Text = "Account Policy Stats";
            this.YkVXdmcmKF.CheckedChanged += new System.EventHandler(this.ShowAccountPolicyStats_CheckedChanged);

            // PWGXfgiVmL
            this.PWGXfgiVmL.Columns.AddRange(new ColumnHeader[] {
                new ColumnHeader() { Text = "#", Width = 30 },
                new ColumnHeader() { Text = "Domain", Width = 150 },
                new ColumnHeader() { Text = "Root OU", Width = 150 },
                new ColumnHeader() { Text = "Recipients", Width = 70 },
                new ColumnHeader() { Text = "Complete", Width = 70 },
                new ColumnHeader() { Text = "Incomplete", Width = 70 },
                new ColumnHeader() { Text = "Pending", Width = 70 },
                new ColumnHeader() { Text = "Mailboxes", Width = 90 },
                new ColumnHeader() { Text = "Excluded", Width = 80 },
                new ColumnHeader() { Text = "Delete", Width = 80 } });
            this.PWGXfgiVmL.FullRowSelect = true;
            this.PWGXfgiVmL.GridLines = true;
            this.PWGXfgiVmL.HideSelection = false;
            this.PWGXfgiVmL.MultiSelect = false;
            this.PWGXfgiVmL.View = View.Details;
            this.PWGXfgiVmL.Location = new Point(12, 40);
            this.PWGXfgiVmL.Size = new Size(900, 110);
            this.PWGXfgiVmL.MouseClick += new MouseEventHandler(this.listView1_MouseClick);
            this.PWGXfgiVmL.MouseMove += new MouseEventHandler(this.ListView_DomainSyncStats_MouseMove);

            // NX5XHVHSHd
            this.NX5XHVHSHd.Columns.AddRange(new ColumnHeader[] {
                new ColumnHeader() { Text = "#", Width = 30 },
                new ColumnHeader() { Text = "Batch", Width = 150 },
                new ColumnHeader() { Text = "Status", Width = 90 },
                new ColumnHeader() { Text = "Endpoint", Width = 100 },
                new ColumnHeader() { Text = "Total", Width = 60 },
                new ColumnHeader() { Text = "Synced", Width = 60 },
                new ColumnHeader() { Text = "Finalized", Width = 60 },
                new ColumnHeader() { Text = "Failed", Width = 60 } });
            this.NX5XHVHSHd.FullRowSelect = true;
            this.NX5XHVHSHd.GridLines = true;
            this.NX5XHVHSHd.HideSelection = false;
            this.NX5XHVHSHd.MultiSelect = false;
            this.NX5XHVHSHd.View = View.Details;
            this.NX5XHVHSHd.Location = new Point(12, 160);
            this.NX5XHVHSHd.Size = new Size(620, 120);
            this.batchContextMenu = new ContextMenu(new MenuItem[] {
                new MenuItem("MENU_TEXT_1", new System.EventHandler(this.menuItem_Click)),
                new MenuItem("MENU_TEXT_2", new System.EventHandler(this.menuItem_Click)) });
            this.NX5XHVHSHd.ContextMenu = this.batchContextMenu;

            // tEGM26ddfu
            this.tEGM26ddfu.AutoSize = true;
            this.tEGM26ddfu.Location = new Point(645, 160);

            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new Point(645, 185);
            this.label2.Text = "Target database:";

            // esgMj0LXBC
            this.esgMj0LXBC.DropDownStyle = ComboBoxStyle.DropDownList;
            this.esgMj0LXBC.Location = new Point(750, 182);
            this.esgMj0LXBC.Size = new Size(160, 21);
            this.esgMj0LXBC.SelectedIndexChanged += new System.EventHandler(this.batchType_SelectedIndexChanged);

            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new Point(645, 212);
            this.label3.Text = "Move database:";

            // qTjMrD9IcY
            this.qTjMrD9IcY.DropDownStyle = ComboBoxStyle.DropDownList;
            this.qTjMrD9IcY.Location = new Point(750, 209);
            this.qTjMrD9IcY.Size = new Size(160, 21);
            this.qTjMrD9IcY.SelectedIndexChanged += new System.EventHandler(this.profileOption_SelectedIndexChanged);

            // J7nMNQhOAN
            this.J7nMNQhOAN.AutoSize = true;
            this.J7nMNQhOAN.Location = new Point(645, 240);
            this.J7nMNQhOAN.Text = "Start batch";
            this.J7nMNQhOAN.LinkClicked += new LinkLabelLinkClickedEventHandler(this.StartBatchLink_LinkClicked);

            // l7NXbqov2j
            this.l7NXbqov2j.AutoSize = true;
            this.l7NXbqov2j.Location = new Point(230, 290);
            this.l7NXbqov2j.Text = "Stop batch";
            this.l7NXbqov2j.LinkClicked += new LinkLabelLinkClickedEventHandler(this.StopBatchLink_LinkClicked);

            // ut9MXxCMWu
            this.ut9MXxCMWu.AutoSize = true;
            this.ut9MXxCMWu.Location = new Point(307, 164);
            this.ut9MXxCMWu.Text = "Extra operation";
            this.ut9MXxCMWu.LinkClicked += new LinkLabelLinkClickedEventHandler(this.extraOperationLink_LinkClicked);

            // geSM4h4pQm
            this.geSM4h4pQm.AutoSize = true;
            this.geSM4h4pQm.Location = new Point(740, 240);
            this.geSM4h4pQm.Text = "Add mailboxes";
            this.geSM4h4pQm.LinkClicked += new LinkLabelLinkClickedEventHandler(this.AddMailboxesLink_LinkClicked);

            // mB8MMlc8fy
            this.mB8MMlc8fy.AutoSize = true;
            this.mB8MMlc8fy.Location = new Point(840, 240);
            this.mB8MMlc8fy.Text = "Edit profile";
            this.mB8MMlc8fy.LinkClicked += new LinkLabelLinkClickedEventHandler(this.editProfileLink_LinkClicked);

            // button1 (modify the selected batch)
            this.button1.Location = new Point(12, 286);
            this.button1.Size = new Size(90, 23);
            this.button1.Text = "Modify";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.modifyButton_Click);

            // vnXXypCUte
            this.vnXXypCUte.Location = new Point(340, 287);
            this.vnXXypCUte.Size = new Size(180, 20);
            this.vnXXypCUte.TextChanged += new System.EventHandler(this.cloudConfigText_TextChanged);

            // BGnXEtsjxX: index 0 lists every mailbox, index n those whose move status is n.
            this.BGnXEtsjxX.DropDownStyle = ComboBoxStyle.DropDownList;
            this.BGnXEtsjxX.Items.AddRange(new object[] { "All", "Prepared", "In progress", "Queued", "Completed", "New", "Failed" });
            this.BGnXEtsjxX.Location = new Point(530, 287);
            this.BGnXEtsjxX.Size = new Size(120, 21);
            this.BGnXEtsjxX.SelectedIndexChanged += new System.EventHandler(this.cloudConfigOption_SelectedIndexChanged);

            // RmtXBgEyLW
            this.RmtXBgEyLW.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.RmtXBgEyLW.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewTextBoxColumn() { Name = "colMigrating", HeaderText = "Migrating" },
                new DataGridViewTextBoxColumn() { Name = "colQueued", HeaderText = "Queued" },
                new DataGridViewTextBoxColumn() { Name = "colStaged", HeaderText = "Staged" },
                new DataGridViewTextBoxColumn() { Name = "colRetries", HeaderText = "Retries" },
                new DataGridViewTextBoxColumn() { Name = "colMigrated", HeaderText = "Migrated" } });
            this.RmtXBgEyLW.EnableHeadersVisualStyles = false;
            this.RmtXBgEyLW.ReadOnly = true;
            this.RmtXBgEyLW.RowHeadersVisible = false;
            this.RmtXBgEyLW.Location = new Point(12, 315);
            this.RmtXBgEyLW.Size = new Size(520, 48);
            this.RmtXBgEyLW.SelectionChanged += new System.EventHandler(this.IgnoreEvent);

            // E15XwKIfAF
            this.E15XwKIfAF.Columns.AddRange(new ColumnHeader[] {
                new ColumnHeader() { Text = "#", Width = 40 },
                new ColumnHeader() { Text = "Mailbox", Width = 160 },
                new ColumnHeader() { Text = "User principal name", Width = 160 },
                new ColumnHeader() { Text = "Source", Width = 90 },
                new ColumnHeader() { Text = "Target", Width = 90 },
                new ColumnHeader() { Text = "Action", Width = 110 },
                new ColumnHeader() { Text = "Data", Width = 90 },
                new ColumnHeader() { Text = "Context", Width = 80 },
                new ColumnHeader() { Text = "Details", Width = 150 } });
            this.E15XwKIfAF.FullRowSelect = true;
            this.E15XwKIfAF.GridLines = true;
            this.E15XwKIfAF.HideSelection = false;
            this.E15XwKIfAF.View = View.Details;
            this.E15XwKIfAF.Location = new Point(12, 370);
            this.E15XwKIfAF.Size = new Size(900, 260);
            this.E15XwKIfAF.MouseClick += new MouseEventHandler(this.TaskListView_MouseClick);
            this.E15XwKIfAF.MouseMove += new MouseEventHandler(this.operationsListView_MouseMove);
            this.mailboxContextMenu = new ContextMenu(new MenuItem[] {
                new MenuItem(DecodeString(3700), new System.EventHandler(this.ListViewMenuItem_Click)),
                new MenuItem(DecodeString(5066), new System.EventHandler(this.ListViewMenuItem_Click)),
                new MenuItem(DecodeString(5154), new System.EventHandler(this.ListViewMenuItem_Click)),
                new MenuItem(DecodeString(5118), new System.EventHandler(this.ListViewMenuItem_Click)),
                new MenuItem(DecodeString(4054), new System.EventHandler(this.ListViewMenuItem_Click)),
                new MenuItem("-"),
                new MenuItem(DecodeString(5188), new System.EventHandler(this.MoveMenuItem_Click)),
                new MenuItem(DecodeString(3666), new System.EventHandler(this.MoveMenuItem_Click)),
                new MenuItem("-"),
                new MenuItem(DecodeString(3730), new System.EventHandler(this.MailboxMenuItem_Click)),
                new MenuItem(DecodeString(5226), new System.EventHandler(this.MailboxMenuItem_Click)) });
            this.E15XwKIfAF.ContextMenu = this.mailboxContextMenu;

            // x3WM0nP3Mf: hidden until a cell of column 6 is edited.
            this.x3WM0nP3Mf.Visible = false;
            this.x3WM0nP3Mf.Location = new Point(12, 370);
            this.x3WM0nP3Mf.Size = new Size(120, 21);
            this.x3WM0nP3Mf.Leave += new System.EventHandler(this.LicenseCombo_Leave);
            this.x3WM0nP3Mf.SelectedIndexChanged += new System.EventHandler(this.LicenseCombo_SelectedIndexChanged);
            this.x3WM0nP3Mf.KeyPress += new KeyPressEventHandler(this.LicenseCombo_KeyPress);

            // Form1
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(924, 642);
            this.Controls.Add(this.x3WM0nP3Mf);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.DX3Xp2fehh);
            this.Controls.Add(this.b04XhawdHQ);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.YkVXdmcmKF);
            this.Controls.Add(this.PWGXfgiVmL);
            this.Controls.Add(this.NX5XHVHSHd);
            this.Controls.Add(this.tEGM26ddfu);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.esgMj0LXBC);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.qTjMrD9IcY);
            this.Controls.Add(this.J7nMNQhOAN);
            this.Controls.Add(this.geSM4h4pQm);
            this.Controls.Add(this.mB8MMlc8fy);
            this.Controls.Add(this.l7NXbqov2j);
            this.Controls.Add(this.ut9MXxCMWu);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.vnXXypCUte);
            this.Controls.Add(this.BGnXEtsjxX);
            this.Controls.Add(this.RmtXBgEyLW);
            this.Controls.Add(this.E15XwKIfAF);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Form1";
            this.Text = "Migration manager";
            ((ISupportInitialize)this.RmtXBgEyLW).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
