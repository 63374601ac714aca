using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    /// <summary>
    /// The designer part of Form3: the constructor Form1.DomainListAndSetup calls, the
    /// control and state fields the other parts use, and InitializeComponent, which creates each
    /// control and wires the 15 handlers. The layout follows the static wrappers in Form3.DesignerProxyHelpers and
    /// Form3.LibraryProxyHelpers.cs (list views, check boxes, date pickers with a check box, a picture box,
    /// two timers).
    /// </summary>
    public partial class Form3 : Form
    {
        // State. registrySettings is the RegistryValues the constructor receives. isDirectorySetup is the
        // "directory setup" flag: the batch mode in which several mailboxes are queued in
        // lvMailboxQueue and okButton creates the batch.
        private RegistryValues registrySettings;
        private BatchParameters currentBatchParameters;
        private MoveParameters currentMoveParameters;
        private string mailbox2Move = string.Empty;
        public bool mailboxMoved = false;
        private bool isDirectorySetup = false;
        private System.Threading.Thread moveThread;
        private System.ComponentModel.IContainer componentContainer;

        // Controls used by Form3.cs and Form3.MoveToCloud to Form3.BatchAndFileImport.
        private Label lblDomainName;
        private Label lblExchange;
        private Label lblTenantId;
        private Label lblMailbox;
        private TextBox txtMailbox;
        private Button btnLoadMailboxes;
        private Button browseButton;
        private ListBox lstFoundMailboxes;
        private Button btnAddSelectedMailboxes;
        private CheckBox chkPrepareOption;
        private CheckBox chkStartMoveOption;
        private GroupBox grpDatabases;
        private Label lblTargetDatabases;
        private ComboBox cmbTargetDatabase;
        private Label lblArchiveDatabases;
        private ComboBox cmbArchiveDatabase;
        private Label lblTargetDatabase;
        private TextBox txtTargetDatabaseOrBatchName;
        private Label lblArchiveDatabase;
        private TextBox txtArchiveDatabase;
        private CheckBox chkPrimaryOnly;
        private GroupBox grpOptions;
        private Label lblBadItemLimit;
        private ComboBox cmbBadItemLimit;
        private CheckBox chkAcceptLargeDataLoss;
        private CheckBox chkSuspendWhenReadyToComplete;
        private Label lblBatchBadItemLimit;
        private TextBox txtBatchBadItemLimit;
        private Label lblBatchLargeItemLimit;
        private TextBox txtBatchLargeItemLimit;
        private Label lblBatchArchiveDatabase;
        private TextBox txtBatchArchiveDatabase;
        private Label lblOrganizationalUnit;
        private TextBox txtOrganizationalUnit;
        private Label lblSourceHost;
        private TextBox txtTargetDatabase;
        private GroupBox grpSchedule;
        private Label lblStartAfter;
        private DateTimePicker dtpStartAfter;
        private Label lblCompleteAfter;
        private DateTimePicker dtpCompleteAfter;
        private ListView lvMoveSteps;
        private ColumnHeader colImage;
        private ColumnHeader colStep;
        private ColumnHeader colStatus;
        private ColumnHeader colDetails;
        private ListView lvMailboxQueue;
        private ColumnHeader colNumber;
        private ColumnHeader colQueuedMailbox;
        private Label lblQueuedMailboxCount;
        private PictureBox picMoveProgress;
        private Button btnStartMove;
        private Button okButton;
        private System.Windows.Forms.Timer tmrMoveThreadPoll;
        private System.Windows.Forms.Timer tmrProgressPicturePoll;
        // The 1-based number of the step row Exec added last (Form3.OnPremisesMove nextMailbox updates that row).
        private TextBox rowNumberTextBox = new TextBox();

        // The two readable naming schemes (Form3.OnPremisesMove nextMailbox, Form3.MoveFromCloud StartMoveForeground) name
        // the same controls and state; they are declared here as names of the controls above.
        private RegistryValues config => registrySettings;
        private RegistryValues Config => registrySettings;
        private TextBox mailboxTextBox => txtMailbox;
        private TextBox txtMailbox2Move => txtMailbox;
        private Label accountTextBox => lblDomainName;
        private Label cmbTargetForest => lblDomainName;
        private ComboBox operatorComboBox => cmbTargetDatabase;
        private ComboBox cmbSourceServer => cmbTargetDatabase;
        private CheckBox prepareCheckBox => chkPrepareOption;
        private CheckBox chkPrepareMailbox => chkPrepareOption;
        private CheckBox continueCheckBox => chkStartMoveOption;
        private CheckBox chkStartMove => chkStartMoveOption;
        private TextBox userPrincipalNameTextBox => txtOrganizationalUnit;
        private TextBox targetTextBox => txtTargetDatabase;
        // The move parameters built in btnStart_Click are what both pipelines hand to the move.
        private MoveParameters currentWave => currentMoveParameters;
        private MoveParameters NativeScriptCollection => currentMoveParameters;
        // The domain controller the move request names (MoveMailbox's domainController).
        private string migrationId => registrySettings.TargetDC;
        private string migrationBatch => registrySettings.TargetDC;

        /// <summary>
        /// Form1.DomainListAndSetup RunMigration (directorySetup false: one mailbox, moved by btnStart_Click) and
        /// RunDirectorySetup (true: a batch of mailboxes, created by okButton_Click).
        /// </summary>
        public Form3(RegistryValues regValues, string szDomain, string szExchange, string szAccessToken, string szTenantId, bool bolDirectorySetup)
        {
            InitializeComponent();
            registrySettings = regValues;
            isDirectorySetup = bolDirectorySetup;

            // Batch mode shows the queue, the file browser and OK; single mode shows the step list
            // and Start.
            lvMailboxQueue.Visible = isDirectorySetup;
            lblQueuedMailboxCount.Visible = isDirectorySetup;
            browseButton.Visible = isDirectorySetup;
            okButton.Visible = isDirectorySetup;
            lvMoveSteps.Visible = !isDirectorySetup;
            btnStartMove.Visible = !isDirectorySetup;
            btnStartMove.Enabled = false;

            GetAllDbValues(regValues, szDomain, szExchange, szTenantId, true, string.Empty, string.Empty);
        }

        private void InitializeComponent()
        {
            componentContainer = new System.ComponentModel.Container();
            lblDomainName = new Label();
            lblExchange = new Label();
            lblTenantId = new Label();
            lblMailbox = new Label();
            txtMailbox = new TextBox();
            btnLoadMailboxes = new Button();
            browseButton = new Button();
            lstFoundMailboxes = new ListBox();
            btnAddSelectedMailboxes = new Button();
            chkPrepareOption = new CheckBox();
            chkStartMoveOption = new CheckBox();
            grpDatabases = new GroupBox();
            lblTargetDatabases = new Label();
            cmbTargetDatabase = new ComboBox();
            lblArchiveDatabases = new Label();
            cmbArchiveDatabase = new ComboBox();
            lblTargetDatabase = new Label();
            txtTargetDatabaseOrBatchName = new TextBox();
            lblArchiveDatabase = new Label();
            txtArchiveDatabase = new TextBox();
            chkPrimaryOnly = new CheckBox();
            grpOptions = new GroupBox();
            lblBadItemLimit = new Label();
            cmbBadItemLimit = new ComboBox();
            chkAcceptLargeDataLoss = new CheckBox();
            chkSuspendWhenReadyToComplete = new CheckBox();
            lblBatchBadItemLimit = new Label();
            txtBatchBadItemLimit = new TextBox();
            lblBatchLargeItemLimit = new Label();
            txtBatchLargeItemLimit = new TextBox();
            lblBatchArchiveDatabase = new Label();
            txtBatchArchiveDatabase = new TextBox();
            lblOrganizationalUnit = new Label();
            txtOrganizationalUnit = new TextBox();
            lblSourceHost = new Label();
            txtTargetDatabase = new TextBox();
            grpSchedule = new GroupBox();
            lblStartAfter = new Label();
            dtpStartAfter = new DateTimePicker();
            lblCompleteAfter = new Label();
            dtpCompleteAfter = new DateTimePicker();
            lvMoveSteps = new ListView();
            colImage = new ColumnHeader();
            colStep = new ColumnHeader();
            colStatus = new ColumnHeader();
            colDetails = new ColumnHeader();
            lvMailboxQueue = new ListView();
            colNumber = new ColumnHeader();
            colQueuedMailbox = new ColumnHeader();
            lblQueuedMailboxCount = new Label();
            picMoveProgress = new PictureBox();
            btnStartMove = new Button();
            okButton = new Button();
            tmrMoveThreadPoll = new System.Windows.Forms.Timer(componentContainer);
            tmrProgressPicturePoll = new System.Windows.Forms.Timer(componentContainer);
            SuspendChildControlLayout(grpDatabases);
            SuspendChildControlLayout(grpOptions);
            SuspendChildControlLayout(grpSchedule);
            BeginSupportInit(picMoveProgress);
            SuspendFormLayout(this);
            // 
            // lblDomainName, lblExchange, lblTenantId (domain, Exchange or domain, tenant)
            // 
            lblDomainName.Location = new Point(12, 9);
            lblDomainName.Size = new Size(220, 13);
            SetControlNameProperty(lblDomainName, "lblDomainName");
            lblExchange.Location = new Point(238, 9);
            lblExchange.Size = new Size(220, 13);
            SetControlNameProperty(lblExchange, "lblExchange");
            lblTenantId.Location = new Point(464, 9);
            lblTenantId.Size = new Size(220, 13);
            SetControlNameProperty(lblTenantId, "lblTenantId");
            // 
            // lblMailbox, txtMailbox, btnLoadMailboxes, browseButton
            // 
            lblMailbox.Location = new Point(12, 35);
            lblMailbox.Size = new Size(60, 13);
            lblMailbox.Text = "Mailbox:";
            txtMailbox.Location = new Point(78, 32);
            txtMailbox.Size = new Size(430, 20);
            SetTabIndex(txtMailbox, 0);
            SetControlNameProperty(txtMailbox, "txtMailbox");
            btnLoadMailboxes.Location = new Point(514, 30);
            btnLoadMailboxes.Size = new Size(30, 23);
            btnLoadMailboxes.Text = "...";
            SetTabIndex(btnLoadMailboxes, 1);
            SetUseVisualStyleBackColor(btnLoadMailboxes, true);
            SetControlNameProperty(btnLoadMailboxes, "btnLoadMailboxes");
            AddClickHandler(btnLoadMailboxes, new EventHandler(LoadMailboxesButton_Click));
            browseButton.Location = new Point(550, 30);
            browseButton.Size = new Size(134, 23);
            browseButton.Text = "Browse...";
            SetTabIndex(browseButton, 2);
            SetUseVisualStyleBackColor(browseButton, true);
            SetControlNameProperty(browseButton, "browseButton");
            AddClickHandler(browseButton, new EventHandler(browseButton_Click));
            // 
            // lstFoundMailboxes (mailbox pick list, slides in under the mailbox box), btnAddSelectedMailboxes
            // 
            lstFoundMailboxes.Location = new Point(78, 54);
            lstFoundMailboxes.Size = new Size(430, 160);
            lstFoundMailboxes.Visible = false;
            SetFormattingEnabled(lstFoundMailboxes, true);
            SetControlNameProperty(lstFoundMailboxes, "lstFoundMailboxes");
            AddDoubleClickHandler(lstFoundMailboxes, new EventHandler(MailboxList_ItemChosen));
            btnAddSelectedMailboxes.Location = new Point(514, 191);
            btnAddSelectedMailboxes.Size = new Size(100, 23);
            btnAddSelectedMailboxes.Text = "Add selected";
            btnAddSelectedMailboxes.Visible = false;
            SetUseVisualStyleBackColor(btnAddSelectedMailboxes, true);
            SetControlNameProperty(btnAddSelectedMailboxes, "btnAddSelectedMailboxes");
            AddClickHandler(btnAddSelectedMailboxes, new EventHandler(AddSelectedMailboxes_Click));
            // 
            // chkPrepareOption, chkStartMoveOption (the two move options)
            // 
            chkPrepareOption.Location = new Point(78, 60);
            chkPrepareOption.Size = new Size(200, 17);
            chkPrepareOption.Text = "Prepare mailbox";
            SetTabIndex(chkPrepareOption, 3);
            SetUseVisualStyleBackColor(chkPrepareOption, true);
            SetControlNameProperty(chkPrepareOption, "chkPrepareOption");
            AddCheckedChangedHandler(chkPrepareOption, new EventHandler(chkMoveOption_CheckedChanged));
            chkStartMoveOption.Location = new Point(290, 60);
            chkStartMoveOption.Size = new Size(200, 17);
            chkStartMoveOption.Text = "Start move";
            SetTabIndex(chkStartMoveOption, 4);
            SetUseVisualStyleBackColor(chkStartMoveOption, true);
            SetControlNameProperty(chkStartMoveOption, "chkStartMoveOption");
            AddCheckedChangedHandler(chkStartMoveOption, new EventHandler(chkMigrateOption_CheckedChanged));
            // 
            // grpDatabases (databases)
            // 
            grpDatabases.Location = new Point(12, 84);
            grpDatabases.Size = new Size(672, 130);
            grpDatabases.Text = "Databases";
            SetGroupBoxTabStop(grpDatabases, false);
            SetControlNameProperty(grpDatabases, "grpDatabases");
            lblTargetDatabases.Location = new Point(6, 22);
            lblTargetDatabases.Size = new Size(120, 13);
            lblTargetDatabases.Text = "Target database:";
            cmbTargetDatabase.Location = new Point(132, 19);
            cmbTargetDatabase.Size = new Size(200, 21);
            SetDropDownStyle(cmbTargetDatabase, ComboBoxStyle.DropDownList);
            SetFormattingEnabled(cmbTargetDatabase, true);
            SetControlNameProperty(cmbTargetDatabase, "cmbTargetDatabase");
            AddEnterHandler(cmbTargetDatabase, new EventHandler(HideMailboxListOnFocus));
            lblArchiveDatabases.Location = new Point(340, 22);
            lblArchiveDatabases.Size = new Size(120, 13);
            lblArchiveDatabases.Text = "Archive database:";
            cmbArchiveDatabase.Location = new Point(466, 19);
            cmbArchiveDatabase.Size = new Size(200, 21);
            SetDropDownStyle(cmbArchiveDatabase, ComboBoxStyle.DropDownList);
            SetFormattingEnabled(cmbArchiveDatabase, true);
            SetControlNameProperty(cmbArchiveDatabase, "cmbArchiveDatabase");
            lblTargetDatabase.Location = new Point(6, 49);
            lblTargetDatabase.Size = new Size(120, 13);
            lblTargetDatabase.Text = "Target database:";
            txtTargetDatabaseOrBatchName.Location = new Point(132, 46);
            txtTargetDatabaseOrBatchName.Size = new Size(200, 20);
            SetControlNameProperty(txtTargetDatabaseOrBatchName, "txtTargetDatabaseOrBatchName");
            AddEnterHandler(txtTargetDatabaseOrBatchName, new EventHandler(HideMailboxListOnFocus));
            lblArchiveDatabase.Location = new Point(340, 49);
            lblArchiveDatabase.Size = new Size(120, 13);
            lblArchiveDatabase.Text = "Archive database:";
            txtArchiveDatabase.Location = new Point(466, 46);
            txtArchiveDatabase.Size = new Size(200, 20);
            SetControlNameProperty(txtArchiveDatabase, "txtArchiveDatabase");
            chkPrimaryOnly.Location = new Point(132, 72);
            chkPrimaryOnly.Size = new Size(200, 17);
            chkPrimaryOnly.Text = "Primary mailbox only";
            SetUseVisualStyleBackColor(chkPrimaryOnly, true);
            SetControlNameProperty(chkPrimaryOnly, "chkPrimaryOnly");
            AddCheckedChangedHandler(chkPrimaryOnly, new EventHandler(chkManageLocal_CheckedChanged));
            lblOrganizationalUnit.Location = new Point(6, 98);
            lblOrganizationalUnit.Size = new Size(120, 13);
            lblOrganizationalUnit.Text = "Target delivery domain:";
            txtOrganizationalUnit.Location = new Point(132, 95);
            txtOrganizationalUnit.Size = new Size(200, 20);
            SetControlNameProperty(txtOrganizationalUnit, "txtOrganizationalUnit");
            lblSourceHost.Location = new Point(340, 98);
            lblSourceHost.Size = new Size(120, 13);
            lblSourceHost.Text = "Source host name:";
            txtTargetDatabase.Location = new Point(466, 95);
            txtTargetDatabase.Size = new Size(200, 20);
            SetControlNameProperty(txtTargetDatabase, "txtTargetDatabase");
            AddControl(GetControls(grpDatabases), lblTargetDatabases);
            AddControl(GetControls(grpDatabases), cmbTargetDatabase);
            AddControl(GetControls(grpDatabases), lblArchiveDatabases);
            AddControl(GetControls(grpDatabases), cmbArchiveDatabase);
            AddControl(GetControls(grpDatabases), lblTargetDatabase);
            AddControl(GetControls(grpDatabases), txtTargetDatabaseOrBatchName);
            AddControl(GetControls(grpDatabases), lblArchiveDatabase);
            AddControl(GetControls(grpDatabases), txtArchiveDatabase);
            AddControl(GetControls(grpDatabases), chkPrimaryOnly);
            AddControl(GetControls(grpDatabases), lblOrganizationalUnit);
            AddControl(GetControls(grpDatabases), txtOrganizationalUnit);
            AddControl(GetControls(grpDatabases), lblSourceHost);
            AddControl(GetControls(grpDatabases), txtTargetDatabase);
            // 
            // grpOptions (move and batch limits)
            // 
            grpOptions.Location = new Point(12, 220);
            grpOptions.Size = new Size(672, 75);
            grpOptions.Text = "Options";
            SetGroupBoxTabStop(grpOptions, false);
            SetControlNameProperty(grpOptions, "grpOptions");
            lblBadItemLimit.Location = new Point(6, 22);
            lblBadItemLimit.Size = new Size(120, 13);
            lblBadItemLimit.Text = "Bad item limit:";
            cmbBadItemLimit.Location = new Point(132, 19);
            cmbBadItemLimit.Size = new Size(80, 21);
            SetDropDownStyle(cmbBadItemLimit, ComboBoxStyle.DropDownList);
            SetFormattingEnabled(cmbBadItemLimit, true);
            AddComboBoxItems(cmbBadItemLimit.Items, new object[] { "0", "10", "50", "100" });
            cmbBadItemLimit.SelectedIndex = 0;
            SetControlNameProperty(cmbBadItemLimit, "cmbBadItemLimit");
            chkAcceptLargeDataLoss.Location = new Point(230, 21);
            chkAcceptLargeDataLoss.Size = new Size(200, 17);
            chkAcceptLargeDataLoss.Text = "Accept large data loss";
            SetUseVisualStyleBackColor(chkAcceptLargeDataLoss, true);
            SetControlNameProperty(chkAcceptLargeDataLoss, "chkAcceptLargeDataLoss");
            chkSuspendWhenReadyToComplete.Location = new Point(440, 21);
            chkSuspendWhenReadyToComplete.Size = new Size(226, 17);
            chkSuspendWhenReadyToComplete.Text = "Suspend when ready to complete";
            SetUseVisualStyleBackColor(chkSuspendWhenReadyToComplete, true);
            SetControlNameProperty(chkSuspendWhenReadyToComplete, "chkSuspendWhenReadyToComplete");
            lblBatchBadItemLimit.Location = new Point(6, 49);
            lblBatchBadItemLimit.Size = new Size(80, 13);
            lblBatchBadItemLimit.Text = "Bad items:";
            txtBatchBadItemLimit.Location = new Point(92, 46);
            txtBatchBadItemLimit.Size = new Size(60, 20);
            txtBatchBadItemLimit.Text = "0";
            SetTextAlign(txtBatchBadItemLimit, HorizontalAlignment.Right);
            SetControlNameProperty(txtBatchBadItemLimit, "txtBatchBadItemLimit");
            lblBatchLargeItemLimit.Location = new Point(160, 49);
            lblBatchLargeItemLimit.Size = new Size(80, 13);
            lblBatchLargeItemLimit.Text = "Large items:";
            txtBatchLargeItemLimit.Location = new Point(246, 46);
            txtBatchLargeItemLimit.Size = new Size(60, 20);
            txtBatchLargeItemLimit.Text = "0";
            SetTextAlign(txtBatchLargeItemLimit, HorizontalAlignment.Right);
            SetControlNameProperty(txtBatchLargeItemLimit, "txtBatchLargeItemLimit");
            lblBatchArchiveDatabase.Location = new Point(320, 49);
            lblBatchArchiveDatabase.Size = new Size(140, 13);
            lblBatchArchiveDatabase.Text = "Archive target database:";
            txtBatchArchiveDatabase.Location = new Point(466, 46);
            txtBatchArchiveDatabase.Size = new Size(200, 20);
            SetControlNameProperty(txtBatchArchiveDatabase, "txtBatchArchiveDatabase");
            AddControl(GetControls(grpOptions), lblBadItemLimit);
            AddControl(GetControls(grpOptions), cmbBadItemLimit);
            AddControl(GetControls(grpOptions), chkAcceptLargeDataLoss);
            AddControl(GetControls(grpOptions), chkSuspendWhenReadyToComplete);
            AddControl(GetControls(grpOptions), lblBatchBadItemLimit);
            AddControl(GetControls(grpOptions), txtBatchBadItemLimit);
            AddControl(GetControls(grpOptions), lblBatchLargeItemLimit);
            AddControl(GetControls(grpOptions), txtBatchLargeItemLimit);
            AddControl(GetControls(grpOptions), lblBatchArchiveDatabase);
            AddControl(GetControls(grpOptions), txtBatchArchiveDatabase);
            // 
            // grpSchedule (schedule)
            // 
            grpSchedule.Location = new Point(12, 301);
            grpSchedule.Size = new Size(672, 50);
            grpSchedule.Text = "Schedule";
            SetGroupBoxTabStop(grpSchedule, false);
            SetControlNameProperty(grpSchedule, "grpSchedule");
            lblStartAfter.Location = new Point(6, 23);
            lblStartAfter.Size = new Size(80, 13);
            lblStartAfter.Text = "Start after:";
            dtpStartAfter.Location = new Point(92, 19);
            dtpStartAfter.Size = new Size(220, 20);
            SetDateTimePickerFormat(dtpStartAfter, DateTimePickerFormat.Custom);
            SetCustomFormat(dtpStartAfter, "yyyy-MM-dd HH:mm");
            SetShowCheckBox(dtpStartAfter, true);
            SetDateTimePickerChecked(dtpStartAfter, false);
            SetControlNameProperty(dtpStartAfter, "dtpStartAfter");
            lblCompleteAfter.Location = new Point(340, 23);
            lblCompleteAfter.Size = new Size(100, 13);
            lblCompleteAfter.Text = "Complete after:";
            dtpCompleteAfter.Location = new Point(446, 19);
            dtpCompleteAfter.Size = new Size(220, 20);
            SetDateTimePickerFormat(dtpCompleteAfter, DateTimePickerFormat.Custom);
            SetCustomFormat(dtpCompleteAfter, "yyyy-MM-dd HH:mm");
            SetShowCheckBox(dtpCompleteAfter, true);
            SetDateTimePickerChecked(dtpCompleteAfter, false);
            SetControlNameProperty(dtpCompleteAfter, "dtpCompleteAfter");
            AddControl(GetControls(grpSchedule), lblStartAfter);
            AddControl(GetControls(grpSchedule), dtpStartAfter);
            AddControl(GetControls(grpSchedule), lblCompleteAfter);
            AddControl(GetControls(grpSchedule), dtpCompleteAfter);
            // 
            // lvMoveSteps (the step list of a single move: image, step, status, details)
            // 
            SetColumnHeaderText(colImage, "");
            SetColumnHeaderWidth(colImage, 24);
            SetColumnHeaderText(colStep, "Step");
            SetColumnHeaderWidth(colStep, 220);
            SetColumnHeaderText(colStatus, "Status");
            SetColumnHeaderWidth(colStatus, 80);
            SetColumnHeaderText(colDetails, "Details");
            SetColumnHeaderWidth(colDetails, 320);
            AddColumnHeaders(GetListViewColumns(lvMoveSteps), new ColumnHeader[] { colImage, colStep, colStatus, colDetails });
            lvMoveSteps.Location = new Point(12, 357);
            lvMoveSteps.Size = new Size(672, 160);
            SetFullRowSelect(lvMoveSteps, true);
            SetGridLines(lvMoveSteps, true);
            SetHeaderStyle(lvMoveSteps, ColumnHeaderStyle.Nonclickable);
            SetHideSelection(lvMoveSteps, false);
            SetMultiSelect(lvMoveSteps, false);
            SetUseCompatibleStateImageBehavior(lvMoveSteps, false);
            SetListViewView(lvMoveSteps, View.Details);
            SetControlNameProperty(lvMoveSteps, "lvMoveSteps");
            AddClickHandler(lvMoveSteps, new EventHandler(lsvMoveQueue_Click));
            AddMouseMoveHandler(lvMoveSteps, new MouseEventHandler(lsvMoveQueue_MouseMove));
            // 
            // lvMailboxQueue (the queue of a batch: number, mailbox), lblQueuedMailboxCount (count)
            // 
            SetColumnHeaderText(colNumber, "#");
            SetColumnHeaderWidth(colNumber, 50);
            SetColumnHeaderText(colQueuedMailbox, "Mailbox");
            SetColumnHeaderWidth(colQueuedMailbox, 600);
            AddColumnHeaders(GetListViewColumns(lvMailboxQueue), new ColumnHeader[] { colNumber, colQueuedMailbox });
            lvMailboxQueue.Location = new Point(12, 357);
            lvMailboxQueue.Size = new Size(672, 160);
            SetFullRowSelect(lvMailboxQueue, true);
            SetGridLines(lvMailboxQueue, true);
            SetUseCompatibleStateImageBehavior(lvMailboxQueue, false);
            SetListViewView(lvMailboxQueue, View.Details);
            SetControlNameProperty(lvMailboxQueue, "lvMailboxQueue");
            lblQueuedMailboxCount.Location = new Point(12, 529);
            lblQueuedMailboxCount.Size = new Size(300, 13);
            SetControlNameProperty(lblQueuedMailboxCount, "lblQueuedMailboxCount");
            // 
            // picMoveProgress (progress picture, shown while the move thread runs)
            // 
            SetPictureBoxImage(picMoveProgress, GetResourceImage());
            picMoveProgress.Location = new Point(420, 527);
            SetPictureBoxSizeMode(picMoveProgress, PictureBoxSizeMode.AutoSize);
            SetPictureBoxTabStop(picMoveProgress, false);
            picMoveProgress.Visible = false;
            SetControlNameProperty(picMoveProgress, "picMoveProgress");
            // 
            // btnStartMove (Start), okButton (create the batch)
            // 
            btnStartMove.Location = new Point(561, 524);
            btnStartMove.Size = new Size(123, 23);
            btnStartMove.Text = "Start";
            SetUseVisualStyleBackColor(btnStartMove, true);
            SetControlNameProperty(btnStartMove, "btnStartMove");
            AddClickHandler(btnStartMove, new EventHandler(btnStart_Click));
            okButton.Location = new Point(561, 524);
            okButton.Size = new Size(123, 23);
            okButton.Text = "OK";
            SetUseVisualStyleBackColor(okButton, true);
            SetControlNameProperty(okButton, "okButton");
            AddClickHandler(okButton, new EventHandler(okButton_Click));
            // 
            // tmrMoveThreadPoll (polls the move thread from btnStart_Click), tmrProgressPicturePoll (the other poll)
            // 
            AddTimerTickHandler(tmrMoveThreadPoll, new EventHandler(mdlTimer_Tick));
            tmrProgressPicturePoll.Interval = 100;
            AddTimerTickHandler(tmrProgressPicturePoll, new EventHandler(tmrProgressPicturePoll_Tick));
            // 
            // Form3
            // 
            SetAutoScaleDimensions(this, new SizeF(6F, 13F));
            SetAutoScaleMode(this, AutoScaleMode.Font);
            SetClientSize(this, new Size(696, 559));
            AddControl(GetFormControls(this), btnAddSelectedMailboxes);
            AddControl(GetFormControls(this), lstFoundMailboxes);
            AddControl(GetFormControls(this), lblDomainName);
            AddControl(GetFormControls(this), lblExchange);
            AddControl(GetFormControls(this), lblTenantId);
            AddControl(GetFormControls(this), lblMailbox);
            AddControl(GetFormControls(this), txtMailbox);
            AddControl(GetFormControls(this), btnLoadMailboxes);
            AddControl(GetFormControls(this), browseButton);
            AddControl(GetFormControls(this), chkPrepareOption);
            AddControl(GetFormControls(this), chkStartMoveOption);
            AddControl(GetFormControls(this), grpDatabases);
            AddControl(GetFormControls(this), grpOptions);
            AddControl(GetFormControls(this), grpSchedule);
            AddControl(GetFormControls(this), lvMoveSteps);
            AddControl(GetFormControls(this), lvMailboxQueue);
            AddControl(GetFormControls(this), lblQueuedMailboxCount);
            AddControl(GetFormControls(this), picMoveProgress);
            AddControl(GetFormControls(this), btnStartMove);
            AddControl(GetFormControls(this), okButton);
            // The pick list sits over the options and hides on a click anywhere on the form.
            BringControlToFront(lstFoundMailboxes);
            BringControlToFront(btnAddSelectedMailboxes);
            AddClickHandler(this, new EventHandler(HideMailboxListOnClick));
            SetFormBorderStyle(this, FormBorderStyle.FixedDialog);
            SetFormMaximizeBox(this, false);
            SetName(this, "Form3");
            ResumeControlLayout(grpDatabases, false);
            ResumeControlLayout(grpOptions, false);
            ResumeControlLayout(grpSchedule, false);
            EndInit(picMoveProgress);
            ResumeFormLayout(this, false);
            PerformFormLayout(this);
        }
    }
}
