/*
 * Builds every control of the main migration form, gives the older field names used elsewhere the
 * same instances, and wires each event to its Form1 handler. BeginInit and SuspendLayout come
 * first, and EndInit and ResumeLayout last, so that the grid and the layout settle once rather
 * than after every property. The properties below are alias names over the fields components,
 * regis and parentForm, so each pair reads one shared object.
 */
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
        private ComboBox domainComboBox;
        /// <summary>
        /// InitializeComponent assigns the domain combo to this field, so it and domainComboBox are
        /// always the same instance.
        /// </summary>
        private ComboBox comboBox6;
        // Filter of the mailbox list by move status (0 = all); the same control as comboBox2.
        private ComboBox moveStatusFilterComboBox;
        // Target database of the selected batch.
        private ComboBox archiveDatabaseComboBox;
        // Mailbox move database of the selected batch.
        private ComboBox moveDatabaseComboBox;
        // In-place editor over column 6 of the mailbox list.
        private ComboBox licenseComboBox;
        // Mailbox (task) list of the selected domain and batch.
        private ListView mailboxListView;
        // Batch list; the same control as batchListView.
        private ListView migrationBatchListView;
        // Accepted domains with their sync stats; the same control as listView1.
        private ListView acceptedDomainsListView;
        // One-row summary of the mailbox counts.
        private DataGridView mailboxCountsDataGridView;
        // Name of the selected batch.
        private Label batchNameLabel;
        // Search text of the mailbox list; the same control as textBox1.
        private TextBox mailboxSearchTextBox;
        // Batch links: edit profile, stop, extra operation, start, add mailboxes.
        private MyLinkLabel editProfileLinkLabel;
        private MyLinkLabel stopBatchLinkLabel;
        private MyLinkLabel extraOperationLinkLabel;
        private MyLinkLabel startBatchLinkLabel;
        private MyLinkLabel addMailboxesLinkLabel;
        // Setup button (Account Setup / Active Directory).
        private Button setupButton;
        // Account policy stats switch and its tooltip.
        private CheckBox accountPolicyStatsCheckBox;
        /// <summary>
        /// Created with the components container, so it is disposed along with it.
        /// </summary>
        private ToolTip accountPolicyStatsToolTip;
        /// <summary>
        /// Its item texts come from DecodeString, and its handlers fall into three groups, split by
        /// the "-" separator items.
        /// </summary>
        private ContextMenu mailboxContextMenu;
        /// <summary>
        /// Both items share menuItem_Click.
        /// </summary>
        private ContextMenu batchContextMenu;

        // Row of the mailbox list being edited in place.
        private ListViewItem editedMailboxItem;
        private bool imapServerExists;
        private bool ufNXSaU7Am;

        /// <summary>
        /// Returns the container that InitializeComponent creates; read it only after that call has
        /// run.
        /// </summary>
        private IContainer ComponentContainer
        {
            get { return components; }
        }

        // The settings read by CheckLicense; the other parts of the form use these names for them.
        private RegistryValues MigrationSettings
        {
            get { return regis; }
        }

        /// <summary>
        /// Same object as MigrationSettings, so a change through one name, such as the RemoveAll in
        /// MoveDataToConfig, is seen through the other.
        /// </summary>
        private RegistryValues registry
        {
            get { return regis; }
        }

        private Parent parent
        {
            get { return parentForm; }
        }

        /// <summary>
        /// licenseComboBox is added to Controls first, which puts it at the front of the z-order,
        /// so once shown it draws over mailboxListView at the same location.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            this.toolTip1 = new ToolTip(this.components);
            this.accountPolicyStatsToolTip = new ToolTip(this.components);
            this.domainComboBox = new ComboBox();
            this.moveStatusFilterComboBox = new ComboBox();
            this.archiveDatabaseComboBox = new ComboBox();
            this.moveDatabaseComboBox = new ComboBox();
            this.licenseComboBox = new ComboBox();
            this.mailboxListView = new ListView();
            this.migrationBatchListView = new ListView();
            this.acceptedDomainsListView = new ListView();
            this.mailboxCountsDataGridView = new DataGridView();
            this.batchNameLabel = new Label();
            this.mailboxSearchTextBox = new TextBox();
            this.editProfileLinkLabel = new MyLinkLabel();
            this.stopBatchLinkLabel = new MyLinkLabel();
            this.extraOperationLinkLabel = new MyLinkLabel();
            this.startBatchLinkLabel = new MyLinkLabel();
            this.addMailboxesLinkLabel = new MyLinkLabel();
            this.linkLabel1 = new MyLinkLabel();
            this.setupButton = new Button();
            this.button1 = new Button();
            this.accountPolicyStatsCheckBox = new CheckBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            ((ISupportInitialize)this.mailboxCountsDataGridView).BeginInit();
            this.SuspendLayout();

            // The readable fields of Form1.cs name the same controls.
            this.comboBox1 = this.domainComboBox;
            this.comboBox6 = this.domainComboBox;
            this.comboBox2 = this.moveStatusFilterComboBox;
            this.textBox1 = this.mailboxSearchTextBox;
            this.listView1 = this.acceptedDomainsListView;
            this.batchListView = this.migrationBatchListView;

            // toolTip1
            this.toolTip1.OwnerDraw = true;
            this.toolTip1.Draw += new DrawToolTipEventHandler(this.ToolTip_Draw);

            // label1
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 15);
            this.label1.Text = "Domain:";

            // domainComboBox
            this.domainComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.domainComboBox.Location = new Point(80, 12);
            this.domainComboBox.Size = new Size(260, 21);

            // setupButton
            this.setupButton.Location = new Point(350, 11);
            this.setupButton.Size = new Size(90, 23);
            this.setupButton.Text = "Setup";
            this.setupButton.UseVisualStyleBackColor = true;
            this.setupButton.Click += new System.EventHandler(this.btnSetup_Click);

            // linkLabel1
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Location = new Point(450, 15);
            this.linkLabel1.Text = "Domain settings";
            this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.DomainSettingsLink_LinkClicked);

            // accountPolicyStatsCheckBox
            this.accountPolicyStatsCheckBox.AutoSize = true;
            this.accountPolicyStatsCheckBox.Location = new Point(580, 14);
            this.accountPolicyStatsCheckBox.Text = "Account Policy Stats";
            this.accountPolicyStatsCheckBox.CheckedChanged += new System.EventHandler(this.ShowAccountPolicyStats_CheckedChanged);

            // acceptedDomainsListView
            this.acceptedDomainsListView.Columns.AddRange(new ColumnHeader[] {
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
            this.acceptedDomainsListView.FullRowSelect = true;
            this.acceptedDomainsListView.GridLines = true;
            this.acceptedDomainsListView.HideSelection = false;
            this.acceptedDomainsListView.MultiSelect = false;
            this.acceptedDomainsListView.View = View.Details;
            this.acceptedDomainsListView.Location = new Point(12, 40);
            this.acceptedDomainsListView.Size = new Size(900, 110);
            this.acceptedDomainsListView.MouseClick += new MouseEventHandler(this.listView1_MouseClick);
            this.acceptedDomainsListView.MouseMove += new MouseEventHandler(this.ListView_DomainSyncStats_MouseMove);

            // migrationBatchListView
            this.migrationBatchListView.Columns.AddRange(new ColumnHeader[] {
                new ColumnHeader() { Text = "#", Width = 30 },
                new ColumnHeader() { Text = "Batch", Width = 150 },
                new ColumnHeader() { Text = "Status", Width = 90 },
                new ColumnHeader() { Text = "Endpoint", Width = 100 },
                new ColumnHeader() { Text = "Total", Width = 60 },
                new ColumnHeader() { Text = "Synced", Width = 60 },
                new ColumnHeader() { Text = "Finalized", Width = 60 },
                new ColumnHeader() { Text = "Failed", Width = 60 } });
            this.migrationBatchListView.FullRowSelect = true;
            this.migrationBatchListView.GridLines = true;
            this.migrationBatchListView.HideSelection = false;
            this.migrationBatchListView.MultiSelect = false;
            this.migrationBatchListView.View = View.Details;
            this.migrationBatchListView.Location = new Point(12, 160);
            this.migrationBatchListView.Size = new Size(620, 120);
            this.batchContextMenu = new ContextMenu(new MenuItem[] {
                new MenuItem("MENU_TEXT_1", new System.EventHandler(this.menuItem_Click)),
                new MenuItem("MENU_TEXT_2", new System.EventHandler(this.menuItem_Click)) });
            this.migrationBatchListView.ContextMenu = this.batchContextMenu;

            // batchNameLabel
            this.batchNameLabel.AutoSize = true;
            this.batchNameLabel.Location = new Point(645, 160);

            // label2
            this.label2.AutoSize = true;
            this.label2.Location = new Point(645, 185);
            this.label2.Text = "Target database:";

            // archiveDatabaseComboBox
            this.archiveDatabaseComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.archiveDatabaseComboBox.Location = new Point(750, 182);
            this.archiveDatabaseComboBox.Size = new Size(160, 21);
            this.archiveDatabaseComboBox.SelectedIndexChanged += new System.EventHandler(this.batchType_SelectedIndexChanged);

            // label3
            this.label3.AutoSize = true;
            this.label3.Location = new Point(645, 212);
            this.label3.Text = "Move database:";

            // moveDatabaseComboBox
            this.moveDatabaseComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.moveDatabaseComboBox.Location = new Point(750, 209);
            this.moveDatabaseComboBox.Size = new Size(160, 21);
            this.moveDatabaseComboBox.SelectedIndexChanged += new System.EventHandler(this.profileOption_SelectedIndexChanged);

            // startBatchLinkLabel
            this.startBatchLinkLabel.AutoSize = true;
            this.startBatchLinkLabel.Location = new Point(645, 240);
            this.startBatchLinkLabel.Text = "Start batch";
            this.startBatchLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.StartBatchLink_LinkClicked);

            // stopBatchLinkLabel
            this.stopBatchLinkLabel.AutoSize = true;
            this.stopBatchLinkLabel.Location = new Point(230, 290);
            this.stopBatchLinkLabel.Text = "Stop batch";
            this.stopBatchLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.StopBatchLink_LinkClicked);

            // extraOperationLinkLabel
            this.extraOperationLinkLabel.AutoSize = true;
            this.extraOperationLinkLabel.Location = new Point(307, 164);
            this.extraOperationLinkLabel.Text = "Extra operation";
            this.extraOperationLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.extraOperationLink_LinkClicked);

            // addMailboxesLinkLabel
            this.addMailboxesLinkLabel.AutoSize = true;
            this.addMailboxesLinkLabel.Location = new Point(740, 240);
            this.addMailboxesLinkLabel.Text = "Add mailboxes";
            this.addMailboxesLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.AddMailboxesLink_LinkClicked);

            // editProfileLinkLabel
            this.editProfileLinkLabel.AutoSize = true;
            this.editProfileLinkLabel.Location = new Point(840, 240);
            this.editProfileLinkLabel.Text = "Edit profile";
            this.editProfileLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.editProfileLink_LinkClicked);

            // button1 (modify the selected batch)
            this.button1.Location = new Point(12, 286);
            this.button1.Size = new Size(90, 23);
            this.button1.Text = "Modify";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.modifyButton_Click);

            // mailboxSearchTextBox
            this.mailboxSearchTextBox.Location = new Point(340, 287);
            this.mailboxSearchTextBox.Size = new Size(180, 20);
            this.mailboxSearchTextBox.TextChanged += new System.EventHandler(this.cloudConfigText_TextChanged);

            // moveStatusFilterComboBox: index 0 lists every mailbox, index n those whose move status is n.
            this.moveStatusFilterComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.moveStatusFilterComboBox.Items.AddRange(new object[] { "All", "Prepared", "In progress", "Queued", "Completed", "New", "Failed" });
            this.moveStatusFilterComboBox.Location = new Point(530, 287);
            this.moveStatusFilterComboBox.Size = new Size(120, 21);
            this.moveStatusFilterComboBox.SelectedIndexChanged += new System.EventHandler(this.cloudConfigOption_SelectedIndexChanged);

            // mailboxCountsDataGridView
            this.mailboxCountsDataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.mailboxCountsDataGridView.Columns.AddRange(new DataGridViewColumn[] {
                new DataGridViewTextBoxColumn() { Name = "colMigrating", HeaderText = "Migrating" },
                new DataGridViewTextBoxColumn() { Name = "colQueued", HeaderText = "Queued" },
                new DataGridViewTextBoxColumn() { Name = "colStaged", HeaderText = "Staged" },
                new DataGridViewTextBoxColumn() { Name = "colRetries", HeaderText = "Retries" },
                new DataGridViewTextBoxColumn() { Name = "colMigrated", HeaderText = "Migrated" } });
            this.mailboxCountsDataGridView.EnableHeadersVisualStyles = false;
            this.mailboxCountsDataGridView.ReadOnly = true;
            this.mailboxCountsDataGridView.RowHeadersVisible = false;
            this.mailboxCountsDataGridView.Location = new Point(12, 315);
            this.mailboxCountsDataGridView.Size = new Size(520, 48);
            this.mailboxCountsDataGridView.SelectionChanged += new System.EventHandler(this.IgnoreEvent);

            // mailboxListView
            this.mailboxListView.Columns.AddRange(new ColumnHeader[] {
                new ColumnHeader() { Text = "#", Width = 40 },
                new ColumnHeader() { Text = "Mailbox", Width = 160 },
                new ColumnHeader() { Text = "User principal name", Width = 160 },
                new ColumnHeader() { Text = "Source", Width = 90 },
                new ColumnHeader() { Text = "Target", Width = 90 },
                new ColumnHeader() { Text = "Action", Width = 110 },
                new ColumnHeader() { Text = "Data", Width = 90 },
                new ColumnHeader() { Text = "Context", Width = 80 },
                new ColumnHeader() { Text = "Details", Width = 150 } });
            this.mailboxListView.FullRowSelect = true;
            this.mailboxListView.GridLines = true;
            this.mailboxListView.HideSelection = false;
            this.mailboxListView.View = View.Details;
            this.mailboxListView.Location = new Point(12, 370);
            this.mailboxListView.Size = new Size(900, 260);
            this.mailboxListView.MouseClick += new MouseEventHandler(this.TaskListView_MouseClick);
            this.mailboxListView.MouseMove += new MouseEventHandler(this.operationsListView_MouseMove);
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
            this.mailboxListView.ContextMenu = this.mailboxContextMenu;

            // licenseComboBox: hidden until a cell of column 6 is edited.
            this.licenseComboBox.Visible = false;
            this.licenseComboBox.Location = new Point(12, 370);
            this.licenseComboBox.Size = new Size(120, 21);
            this.licenseComboBox.Leave += new System.EventHandler(this.LicenseCombo_Leave);
            this.licenseComboBox.SelectedIndexChanged += new System.EventHandler(this.LicenseCombo_SelectedIndexChanged);
            this.licenseComboBox.KeyPress += new KeyPressEventHandler(this.LicenseCombo_KeyPress);

            // Form1
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(924, 642);
            this.Controls.Add(this.licenseComboBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.domainComboBox);
            this.Controls.Add(this.setupButton);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.accountPolicyStatsCheckBox);
            this.Controls.Add(this.acceptedDomainsListView);
            this.Controls.Add(this.migrationBatchListView);
            this.Controls.Add(this.batchNameLabel);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.archiveDatabaseComboBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.moveDatabaseComboBox);
            this.Controls.Add(this.startBatchLinkLabel);
            this.Controls.Add(this.addMailboxesLinkLabel);
            this.Controls.Add(this.editProfileLinkLabel);
            this.Controls.Add(this.stopBatchLinkLabel);
            this.Controls.Add(this.extraOperationLinkLabel);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.mailboxSearchTextBox);
            this.Controls.Add(this.moveStatusFilterComboBox);
            this.Controls.Add(this.mailboxCountsDataGridView);
            this.Controls.Add(this.mailboxListView);
            this.FormBorderStyle = FormBorderStyle.None;
            this.Name = "Form1";
            this.Text = "Migration manager";
            ((ISupportInitialize)this.mailboxCountsDataGridView).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
