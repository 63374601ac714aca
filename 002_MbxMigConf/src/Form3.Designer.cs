using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    /// <summary>
    /// The designer part of Form3: the constructor Form1.7 calls, the
    /// control and state fields the other parts use, and InitializeComponent, which creates each
    /// control and wires the 15 handlers. The layout follows the static wrappers in Form3.10 and
    /// MbxMigLib.Form3.cs (list views, check boxes, date pickers with a check box, a picture box,
    /// two timers).
    /// </summary>
    public partial class Form3 : Form
    {
        // State. E1KjegUpDM is the RegistryValues the constructor receives. XhRjQol4JG is the
        // "directory setup" flag: the batch mode in which several mailboxes are queued in
        // kyiABtRiao and okButton creates the batch.
        private RegistryValues E1KjegUpDM;
        private BatchParameters cWijPgRSUN;
        private MoveParameters hYBjDTbpCV;
        private string mailbox2Move = string.Empty;
        public bool mailboxMoved = false;
        private bool XhRjQol4JG = false;
        private System.Threading.Thread YG5jIUqipm;
        private System.ComponentModel.IContainer CnWjHKfSyN;

        // Controls used by Form3.cs and Form3.5 to Form3.8.
        private Label uZrA4dGi9e;
        private Label N6GA7gn6lh;
        private Label lCqArH3YKi;
        private Label lblMailbox;
        private TextBox jBLjZjoDj8;
        private Button joFAkrbUjh;
        private Button browseButton;
        private ListBox cijAGDI5OA;
        private Button qiBAxyPGxd;
        private CheckBox SqQAqjKqVO;
        private CheckBox jSaA0KtlC5;
        private GroupBox dIsAdRholL;
        private Label lblTargetDatabases;
        private ComboBox IviAj8lgal;
        private Label lblArchiveDatabases;
        private ComboBox hEqALLCh9m;
        private Label lblTargetDatabase;
        private TextBox bH3ANDdGVe;
        private Label lblArchiveDatabase;
        private TextBox zLCATAm2lc;
        private CheckBox ASOA64FSiC;
        private GroupBox aL3Aperbqj;
        private Label lblBadItemLimit;
        private ComboBox gHaAmovv9L;
        private CheckBox Dy8AwNsH37;
        private CheckBox NCPAU4m0ay;
        private Label lblBatchBadItemLimit;
        private TextBox oJnAPflKgR;
        private Label lblBatchLargeItemLimit;
        private TextBox W90AJADObO;
        private Label lblBatchArchiveDatabase;
        private TextBox nP3AiTsaI3;
        private Label lblOrganizationalUnit;
        private TextBox txtOrganizationalUnit;
        private Label lblSourceHost;
        private TextBox txtTargetDatabase;
        private GroupBox SDbAhAt4kX;
        private Label lblStartAfter;
        private DateTimePicker kDHAvcLckU;
        private Label lblCompleteAfter;
        private DateTimePicker o7fAtajIOY;
        private ListView ajCjWMnnwB;
        private ColumnHeader colImage;
        private ColumnHeader colStep;
        private ColumnHeader colStatus;
        private ColumnHeader colDetails;
        private ListView kyiABtRiao;
        private ColumnHeader colNumber;
        private ColumnHeader colQueuedMailbox;
        private Label NIcAKiw5Ng;
        private PictureBox vxnAYy1Zai;
        private Button lJQAXFUpFs;
        private Button okButton;
        private System.Windows.Forms.Timer MawAsQkbQB;
        private System.Windows.Forms.Timer r5tA3bXdKb;
        // The 1-based number of the step row Exec added last (Form3.3 nextMailbox updates that row).
        private TextBox rowNumberTextBox = new TextBox();

        // The two readable naming schemes (Form3.3 nextMailbox, Form3.4 StartMoveForeground) name
        // the same controls and state; they are declared here as names of the controls above.
        private RegistryValues config => E1KjegUpDM;
        private RegistryValues Config => E1KjegUpDM;
        private TextBox mailboxTextBox => jBLjZjoDj8;
        private TextBox txtMailbox2Move => jBLjZjoDj8;
        private Label accountTextBox => uZrA4dGi9e;
        private Label cmbTargetForest => uZrA4dGi9e;
        private ComboBox operatorComboBox => IviAj8lgal;
        private ComboBox cmbSourceServer => IviAj8lgal;
        private CheckBox prepareCheckBox => SqQAqjKqVO;
        private CheckBox chkPrepareMailbox => SqQAqjKqVO;
        private CheckBox continueCheckBox => jSaA0KtlC5;
        private CheckBox chkStartMove => jSaA0KtlC5;
        private TextBox userPrincipalNameTextBox => txtOrganizationalUnit;
        private TextBox targetTextBox => txtTargetDatabase;
        // The move parameters built in btnStart_Click are what both pipelines hand to the move.
        private MoveParameters currentWave => hYBjDTbpCV;
        private MoveParameters NativeScriptCollection => hYBjDTbpCV;
        // The domain controller the move request names (MoveMailbox's domainController).
        private string migrationId => E1KjegUpDM.TargetDC;
        private string migrationBatch => E1KjegUpDM.TargetDC;

        /// <summary>
        /// Form1.7 RunMigration (directorySetup false: one mailbox, moved by btnStart_Click) and
        /// RunDirectorySetup (true: a batch of mailboxes, created by okButton_Click).
        /// </summary>
        public Form3(RegistryValues regValues, string szDomain, string szExchange, string szAccessToken, string szTenantId, bool bolDirectorySetup)
        {
            InitializeComponent();
            E1KjegUpDM = regValues;
            XhRjQol4JG = bolDirectorySetup;

            // Batch mode shows the queue, the file browser and OK; single mode shows the step list
            // and Start.
            kyiABtRiao.Visible = XhRjQol4JG;
            NIcAKiw5Ng.Visible = XhRjQol4JG;
            browseButton.Visible = XhRjQol4JG;
            okButton.Visible = XhRjQol4JG;
            ajCjWMnnwB.Visible = !XhRjQol4JG;
            lJQAXFUpFs.Visible = !XhRjQol4JG;
            lJQAXFUpFs.Enabled = false;

            GetAllDbValues(regValues, szDomain, szExchange, szTenantId, true, string.Empty, string.Empty);
        }

        private void InitializeComponent()
        {
            CnWjHKfSyN = new System.ComponentModel.Container();
            uZrA4dGi9e = new Label();
            N6GA7gn6lh = new Label();
            lCqArH3YKi = new Label();
            lblMailbox = new Label();
            jBLjZjoDj8 = new TextBox();
            joFAkrbUjh = new Button();
            browseButton = new Button();
            cijAGDI5OA = new ListBox();
            qiBAxyPGxd = new Button();
            SqQAqjKqVO = new CheckBox();
            jSaA0KtlC5 = new CheckBox();
            dIsAdRholL = new GroupBox();
            lblTargetDatabases = new Label();
            IviAj8lgal = new ComboBox();
            lblArchiveDatabases = new Label();
            hEqALLCh9m = new ComboBox();
            lblTargetDatabase = new Label();
            bH3ANDdGVe = new TextBox();
            lblArchiveDatabase = new Label();
            zLCATAm2lc = new TextBox();
            ASOA64FSiC = new CheckBox();
            aL3Aperbqj = new GroupBox();
            lblBadItemLimit = new Label();
            gHaAmovv9L = new ComboBox();
            Dy8AwNsH37 = new CheckBox();
            NCPAU4m0ay = new CheckBox();
            lblBatchBadItemLimit = new Label();
            oJnAPflKgR = new TextBox();
            lblBatchLargeItemLimit = new Label();
            W90AJADObO = new TextBox();
            lblBatchArchiveDatabase = new Label();
            nP3AiTsaI3 = new TextBox();
            lblOrganizationalUnit = new Label();
            txtOrganizationalUnit = new TextBox();
            lblSourceHost = new Label();
            txtTargetDatabase = new TextBox();
            SDbAhAt4kX = new GroupBox();
            lblStartAfter = new Label();
            kDHAvcLckU = new DateTimePicker();
            lblCompleteAfter = new Label();
            o7fAtajIOY = new DateTimePicker();
            ajCjWMnnwB = new ListView();
            colImage = new ColumnHeader();
            colStep = new ColumnHeader();
            colStatus = new ColumnHeader();
            colDetails = new ColumnHeader();
            kyiABtRiao = new ListView();
            colNumber = new ColumnHeader();
            colQueuedMailbox = new ColumnHeader();
            NIcAKiw5Ng = new Label();
            vxnAYy1Zai = new PictureBox();
            lJQAXFUpFs = new Button();
            okButton = new Button();
            MawAsQkbQB = new System.Windows.Forms.Timer(CnWjHKfSyN);
            r5tA3bXdKb = new System.Windows.Forms.Timer(CnWjHKfSyN);
            iwxPSFmqVadVnjRBjQk(dIsAdRholL);
            iwxPSFmqVadVnjRBjQk(aL3Aperbqj);
            iwxPSFmqVadVnjRBjQk(SDbAhAt4kX);
            dmMSOQmrY16VFx4qktK(vxnAYy1Zai);
            UOs071mt0t35SyPdTx9(this);
            // 
            // uZrA4dGi9e, N6GA7gn6lh, lCqArH3YKi (domain, Exchange or domain, tenant)
            // 
            uZrA4dGi9e.Location = new Point(12, 9);
            uZrA4dGi9e.Size = new Size(220, 13);
            Fd6l8amZ91YOwmdg4g3(uZrA4dGi9e, "uZrA4dGi9e");
            N6GA7gn6lh.Location = new Point(238, 9);
            N6GA7gn6lh.Size = new Size(220, 13);
            Fd6l8amZ91YOwmdg4g3(N6GA7gn6lh, "N6GA7gn6lh");
            lCqArH3YKi.Location = new Point(464, 9);
            lCqArH3YKi.Size = new Size(220, 13);
            Fd6l8amZ91YOwmdg4g3(lCqArH3YKi, "lCqArH3YKi");
            // 
            // lblMailbox, jBLjZjoDj8, joFAkrbUjh, browseButton
            // 
            lblMailbox.Location = new Point(12, 35);
            lblMailbox.Size = new Size(60, 13);
            lblMailbox.Text = "Mailbox:";
            jBLjZjoDj8.Location = new Point(78, 32);
            jBLjZjoDj8.Size = new Size(430, 20);
            SetTabIndex(jBLjZjoDj8, 0);
            Fd6l8amZ91YOwmdg4g3(jBLjZjoDj8, "jBLjZjoDj8");
            joFAkrbUjh.Location = new Point(514, 30);
            joFAkrbUjh.Size = new Size(30, 23);
            joFAkrbUjh.Text = "...";
            SetTabIndex(joFAkrbUjh, 1);
            SetUseVisualStyleBackColor(joFAkrbUjh, true);
            Fd6l8amZ91YOwmdg4g3(joFAkrbUjh, "joFAkrbUjh");
            AddClickHandler(joFAkrbUjh, new EventHandler(LoadMailboxesButton_Click));
            browseButton.Location = new Point(550, 30);
            browseButton.Size = new Size(134, 23);
            browseButton.Text = "Browse...";
            SetTabIndex(browseButton, 2);
            SetUseVisualStyleBackColor(browseButton, true);
            Fd6l8amZ91YOwmdg4g3(browseButton, "browseButton");
            AddClickHandler(browseButton, new EventHandler(browseButton_Click));
            // 
            // cijAGDI5OA (mailbox pick list, slides in under the mailbox box), qiBAxyPGxd
            // 
            cijAGDI5OA.Location = new Point(78, 54);
            cijAGDI5OA.Size = new Size(430, 160);
            cijAGDI5OA.Visible = false;
            SetFormattingEnabled(cijAGDI5OA, true);
            Fd6l8amZ91YOwmdg4g3(cijAGDI5OA, "cijAGDI5OA");
            AddDoubleClickHandler(cijAGDI5OA, new EventHandler(MailboxList_ItemChosen));
            qiBAxyPGxd.Location = new Point(514, 191);
            qiBAxyPGxd.Size = new Size(100, 23);
            qiBAxyPGxd.Text = "Add selected";
            qiBAxyPGxd.Visible = false;
            SetUseVisualStyleBackColor(qiBAxyPGxd, true);
            Fd6l8amZ91YOwmdg4g3(qiBAxyPGxd, "qiBAxyPGxd");
            AddClickHandler(qiBAxyPGxd, new EventHandler(AddSelectedMailboxes_Click));
            // 
            // SqQAqjKqVO, jSaA0KtlC5 (the two move options)
            // 
            SqQAqjKqVO.Location = new Point(78, 60);
            SqQAqjKqVO.Size = new Size(200, 17);
            SqQAqjKqVO.Text = "Prepare mailbox";
            SetTabIndex(SqQAqjKqVO, 3);
            SetUseVisualStyleBackColor(SqQAqjKqVO, true);
            Fd6l8amZ91YOwmdg4g3(SqQAqjKqVO, "SqQAqjKqVO");
            AddCheckedChangedHandler(SqQAqjKqVO, new EventHandler(chkMoveOption_CheckedChanged));
            jSaA0KtlC5.Location = new Point(290, 60);
            jSaA0KtlC5.Size = new Size(200, 17);
            jSaA0KtlC5.Text = "Start move";
            SetTabIndex(jSaA0KtlC5, 4);
            SetUseVisualStyleBackColor(jSaA0KtlC5, true);
            Fd6l8amZ91YOwmdg4g3(jSaA0KtlC5, "jSaA0KtlC5");
            AddCheckedChangedHandler(jSaA0KtlC5, new EventHandler(chkMigrateOption_CheckedChanged));
            // 
            // dIsAdRholL (databases)
            // 
            dIsAdRholL.Location = new Point(12, 84);
            dIsAdRholL.Size = new Size(672, 130);
            dIsAdRholL.Text = "Databases";
            SetGroupBoxTabStop(dIsAdRholL, false);
            Fd6l8amZ91YOwmdg4g3(dIsAdRholL, "dIsAdRholL");
            lblTargetDatabases.Location = new Point(6, 22);
            lblTargetDatabases.Size = new Size(120, 13);
            lblTargetDatabases.Text = "Target database:";
            IviAj8lgal.Location = new Point(132, 19);
            IviAj8lgal.Size = new Size(200, 21);
            SetDropDownStyle(IviAj8lgal, ComboBoxStyle.DropDownList);
            SetFormattingEnabled(IviAj8lgal, true);
            Fd6l8amZ91YOwmdg4g3(IviAj8lgal, "IviAj8lgal");
            AddEnterHandler(IviAj8lgal, new EventHandler(HideMailboxListOnFocus));
            lblArchiveDatabases.Location = new Point(340, 22);
            lblArchiveDatabases.Size = new Size(120, 13);
            lblArchiveDatabases.Text = "Archive database:";
            hEqALLCh9m.Location = new Point(466, 19);
            hEqALLCh9m.Size = new Size(200, 21);
            SetDropDownStyle(hEqALLCh9m, ComboBoxStyle.DropDownList);
            SetFormattingEnabled(hEqALLCh9m, true);
            Fd6l8amZ91YOwmdg4g3(hEqALLCh9m, "hEqALLCh9m");
            lblTargetDatabase.Location = new Point(6, 49);
            lblTargetDatabase.Size = new Size(120, 13);
            lblTargetDatabase.Text = "Target database:";
            bH3ANDdGVe.Location = new Point(132, 46);
            bH3ANDdGVe.Size = new Size(200, 20);
            Fd6l8amZ91YOwmdg4g3(bH3ANDdGVe, "bH3ANDdGVe");
            AddEnterHandler(bH3ANDdGVe, new EventHandler(HideMailboxListOnFocus));
            lblArchiveDatabase.Location = new Point(340, 49);
            lblArchiveDatabase.Size = new Size(120, 13);
            lblArchiveDatabase.Text = "Archive database:";
            zLCATAm2lc.Location = new Point(466, 46);
            zLCATAm2lc.Size = new Size(200, 20);
            Fd6l8amZ91YOwmdg4g3(zLCATAm2lc, "zLCATAm2lc");
            ASOA64FSiC.Location = new Point(132, 72);
            ASOA64FSiC.Size = new Size(200, 17);
            ASOA64FSiC.Text = "Primary mailbox only";
            SetUseVisualStyleBackColor(ASOA64FSiC, true);
            Fd6l8amZ91YOwmdg4g3(ASOA64FSiC, "ASOA64FSiC");
            AddCheckedChangedHandler(ASOA64FSiC, new EventHandler(chkManageLocal_CheckedChanged));
            lblOrganizationalUnit.Location = new Point(6, 98);
            lblOrganizationalUnit.Size = new Size(120, 13);
            lblOrganizationalUnit.Text = "Target delivery domain:";
            txtOrganizationalUnit.Location = new Point(132, 95);
            txtOrganizationalUnit.Size = new Size(200, 20);
            Fd6l8amZ91YOwmdg4g3(txtOrganizationalUnit, "txtOrganizationalUnit");
            lblSourceHost.Location = new Point(340, 98);
            lblSourceHost.Size = new Size(120, 13);
            lblSourceHost.Text = "Source host name:";
            txtTargetDatabase.Location = new Point(466, 95);
            txtTargetDatabase.Size = new Size(200, 20);
            Fd6l8amZ91YOwmdg4g3(txtTargetDatabase, "txtTargetDatabase");
            AddControl(GetControls(dIsAdRholL), lblTargetDatabases);
            AddControl(GetControls(dIsAdRholL), IviAj8lgal);
            AddControl(GetControls(dIsAdRholL), lblArchiveDatabases);
            AddControl(GetControls(dIsAdRholL), hEqALLCh9m);
            AddControl(GetControls(dIsAdRholL), lblTargetDatabase);
            AddControl(GetControls(dIsAdRholL), bH3ANDdGVe);
            AddControl(GetControls(dIsAdRholL), lblArchiveDatabase);
            AddControl(GetControls(dIsAdRholL), zLCATAm2lc);
            AddControl(GetControls(dIsAdRholL), ASOA64FSiC);
            AddControl(GetControls(dIsAdRholL), lblOrganizationalUnit);
            AddControl(GetControls(dIsAdRholL), txtOrganizationalUnit);
            AddControl(GetControls(dIsAdRholL), lblSourceHost);
            AddControl(GetControls(dIsAdRholL), txtTargetDatabase);
            // 
            // aL3Aperbqj (move and batch limits)
            // 
            aL3Aperbqj.Location = new Point(12, 220);
            aL3Aperbqj.Size = new Size(672, 75);
            aL3Aperbqj.Text = "Options";
            SetGroupBoxTabStop(aL3Aperbqj, false);
            Fd6l8amZ91YOwmdg4g3(aL3Aperbqj, "aL3Aperbqj");
            lblBadItemLimit.Location = new Point(6, 22);
            lblBadItemLimit.Size = new Size(120, 13);
            lblBadItemLimit.Text = "Bad item limit:";
            gHaAmovv9L.Location = new Point(132, 19);
            gHaAmovv9L.Size = new Size(80, 21);
            SetDropDownStyle(gHaAmovv9L, ComboBoxStyle.DropDownList);
            SetFormattingEnabled(gHaAmovv9L, true);
            AddComboBoxItems(gHaAmovv9L.Items, new object[] { "0", "10", "50", "100" });
            gHaAmovv9L.SelectedIndex = 0;
            Fd6l8amZ91YOwmdg4g3(gHaAmovv9L, "gHaAmovv9L");
            Dy8AwNsH37.Location = new Point(230, 21);
            Dy8AwNsH37.Size = new Size(200, 17);
            Dy8AwNsH37.Text = "Accept large data loss";
            SetUseVisualStyleBackColor(Dy8AwNsH37, true);
            Fd6l8amZ91YOwmdg4g3(Dy8AwNsH37, "Dy8AwNsH37");
            NCPAU4m0ay.Location = new Point(440, 21);
            NCPAU4m0ay.Size = new Size(226, 17);
            NCPAU4m0ay.Text = "Suspend when ready to complete";
            SetUseVisualStyleBackColor(NCPAU4m0ay, true);
            Fd6l8amZ91YOwmdg4g3(NCPAU4m0ay, "NCPAU4m0ay");
            lblBatchBadItemLimit.Location = new Point(6, 49);
            lblBatchBadItemLimit.Size = new Size(80, 13);
            lblBatchBadItemLimit.Text = "Bad items:";
            oJnAPflKgR.Location = new Point(92, 46);
            oJnAPflKgR.Size = new Size(60, 20);
            oJnAPflKgR.Text = "0";
            SetTextAlign(oJnAPflKgR, HorizontalAlignment.Right);
            Fd6l8amZ91YOwmdg4g3(oJnAPflKgR, "oJnAPflKgR");
            lblBatchLargeItemLimit.Location = new Point(160, 49);
            lblBatchLargeItemLimit.Size = new Size(80, 13);
            lblBatchLargeItemLimit.Text = "Large items:";
            W90AJADObO.Location = new Point(246, 46);
            W90AJADObO.Size = new Size(60, 20);
            W90AJADObO.Text = "0";
            SetTextAlign(W90AJADObO, HorizontalAlignment.Right);
            Fd6l8amZ91YOwmdg4g3(W90AJADObO, "W90AJADObO");
            lblBatchArchiveDatabase.Location = new Point(320, 49);
            lblBatchArchiveDatabase.Size = new Size(140, 13);
            lblBatchArchiveDatabase.Text = "Archive target database:";
            nP3AiTsaI3.Location = new Point(466, 46);
            nP3AiTsaI3.Size = new Size(200, 20);
            Fd6l8amZ91YOwmdg4g3(nP3AiTsaI3, "nP3AiTsaI3");
            AddControl(GetControls(aL3Aperbqj), lblBadItemLimit);
            AddControl(GetControls(aL3Aperbqj), gHaAmovv9L);
            AddControl(GetControls(aL3Aperbqj), Dy8AwNsH37);
            AddControl(GetControls(aL3Aperbqj), NCPAU4m0ay);
            AddControl(GetControls(aL3Aperbqj), lblBatchBadItemLimit);
            AddControl(GetControls(aL3Aperbqj), oJnAPflKgR);
            AddControl(GetControls(aL3Aperbqj), lblBatchLargeItemLimit);
            AddControl(GetControls(aL3Aperbqj), W90AJADObO);
            AddControl(GetControls(aL3Aperbqj), lblBatchArchiveDatabase);
            AddControl(GetControls(aL3Aperbqj), nP3AiTsaI3);
            // 
            // SDbAhAt4kX (schedule)
            // 
            SDbAhAt4kX.Location = new Point(12, 301);
            SDbAhAt4kX.Size = new Size(672, 50);
            SDbAhAt4kX.Text = "Schedule";
            SetGroupBoxTabStop(SDbAhAt4kX, false);
            Fd6l8amZ91YOwmdg4g3(SDbAhAt4kX, "SDbAhAt4kX");
            lblStartAfter.Location = new Point(6, 23);
            lblStartAfter.Size = new Size(80, 13);
            lblStartAfter.Text = "Start after:";
            kDHAvcLckU.Location = new Point(92, 19);
            kDHAvcLckU.Size = new Size(220, 20);
            SetDateTimePickerFormat(kDHAvcLckU, DateTimePickerFormat.Custom);
            SetCustomFormat(kDHAvcLckU, "yyyy-MM-dd HH:mm");
            SetShowCheckBox(kDHAvcLckU, true);
            SetDateTimePickerChecked(kDHAvcLckU, false);
            Fd6l8amZ91YOwmdg4g3(kDHAvcLckU, "kDHAvcLckU");
            lblCompleteAfter.Location = new Point(340, 23);
            lblCompleteAfter.Size = new Size(100, 13);
            lblCompleteAfter.Text = "Complete after:";
            o7fAtajIOY.Location = new Point(446, 19);
            o7fAtajIOY.Size = new Size(220, 20);
            SetDateTimePickerFormat(o7fAtajIOY, DateTimePickerFormat.Custom);
            SetCustomFormat(o7fAtajIOY, "yyyy-MM-dd HH:mm");
            SetShowCheckBox(o7fAtajIOY, true);
            SetDateTimePickerChecked(o7fAtajIOY, false);
            Fd6l8amZ91YOwmdg4g3(o7fAtajIOY, "o7fAtajIOY");
            AddControl(GetControls(SDbAhAt4kX), lblStartAfter);
            AddControl(GetControls(SDbAhAt4kX), kDHAvcLckU);
            AddControl(GetControls(SDbAhAt4kX), lblCompleteAfter);
            AddControl(GetControls(SDbAhAt4kX), o7fAtajIOY);
            // 
            // ajCjWMnnwB (the step list of a single move: image, step, status, details)
            // 
            SetColumnHeaderText(colImage, "");
            SetColumnHeaderWidth(colImage, 24);
            SetColumnHeaderText(colStep, "Step");
            SetColumnHeaderWidth(colStep, 220);
            SetColumnHeaderText(colStatus, "Status");
            SetColumnHeaderWidth(colStatus, 80);
            SetColumnHeaderText(colDetails, "Details");
            SetColumnHeaderWidth(colDetails, 320);
            AddColumnHeaders(GetListViewColumns(ajCjWMnnwB), new ColumnHeader[] { colImage, colStep, colStatus, colDetails });
            ajCjWMnnwB.Location = new Point(12, 357);
            ajCjWMnnwB.Size = new Size(672, 160);
            SetFullRowSelect(ajCjWMnnwB, true);
            SetGridLines(ajCjWMnnwB, true);
            SetHeaderStyle(ajCjWMnnwB, ColumnHeaderStyle.Nonclickable);
            SetHideSelection(ajCjWMnnwB, false);
            SetMultiSelect(ajCjWMnnwB, false);
            SetUseCompatibleStateImageBehavior(ajCjWMnnwB, false);
            SetListViewView(ajCjWMnnwB, View.Details);
            Fd6l8amZ91YOwmdg4g3(ajCjWMnnwB, "ajCjWMnnwB");
            AddClickHandler(ajCjWMnnwB, new EventHandler(lsvMoveQueue_Click));
            AddMouseMoveHandler(ajCjWMnnwB, new MouseEventHandler(lsvMoveQueue_MouseMove));
            // 
            // kyiABtRiao (the queue of a batch: number, mailbox), NIcAKiw5Ng (count)
            // 
            SetColumnHeaderText(colNumber, "#");
            SetColumnHeaderWidth(colNumber, 50);
            SetColumnHeaderText(colQueuedMailbox, "Mailbox");
            SetColumnHeaderWidth(colQueuedMailbox, 600);
            AddColumnHeaders(GetListViewColumns(kyiABtRiao), new ColumnHeader[] { colNumber, colQueuedMailbox });
            kyiABtRiao.Location = new Point(12, 357);
            kyiABtRiao.Size = new Size(672, 160);
            SetFullRowSelect(kyiABtRiao, true);
            SetGridLines(kyiABtRiao, true);
            SetUseCompatibleStateImageBehavior(kyiABtRiao, false);
            SetListViewView(kyiABtRiao, View.Details);
            Fd6l8amZ91YOwmdg4g3(kyiABtRiao, "kyiABtRiao");
            NIcAKiw5Ng.Location = new Point(12, 529);
            NIcAKiw5Ng.Size = new Size(300, 13);
            Fd6l8amZ91YOwmdg4g3(NIcAKiw5Ng, "NIcAKiw5Ng");
            // 
            // vxnAYy1Zai (progress picture, shown while the move thread runs)
            // 
            SetPictureBoxImage(vxnAYy1Zai, GetResourceImage());
            vxnAYy1Zai.Location = new Point(420, 527);
            SetPictureBoxSizeMode(vxnAYy1Zai, PictureBoxSizeMode.AutoSize);
            SetPictureBoxTabStop(vxnAYy1Zai, false);
            vxnAYy1Zai.Visible = false;
            Fd6l8amZ91YOwmdg4g3(vxnAYy1Zai, "vxnAYy1Zai");
            // 
            // lJQAXFUpFs (Start), okButton (create the batch)
            // 
            lJQAXFUpFs.Location = new Point(561, 524);
            lJQAXFUpFs.Size = new Size(123, 23);
            lJQAXFUpFs.Text = "Start";
            SetUseVisualStyleBackColor(lJQAXFUpFs, true);
            Fd6l8amZ91YOwmdg4g3(lJQAXFUpFs, "lJQAXFUpFs");
            AddClickHandler(lJQAXFUpFs, new EventHandler(btnStart_Click));
            okButton.Location = new Point(561, 524);
            okButton.Size = new Size(123, 23);
            okButton.Text = "OK";
            SetUseVisualStyleBackColor(okButton, true);
            Fd6l8amZ91YOwmdg4g3(okButton, "okButton");
            AddClickHandler(okButton, new EventHandler(okButton_Click));
            // 
            // MawAsQkbQB (polls the move thread from btnStart_Click), r5tA3bXdKb (the other poll)
            // 
            AddTimerTickHandler(MawAsQkbQB, new EventHandler(mdlTimer_Tick));
            r5tA3bXdKb.Interval = 100;
            AddTimerTickHandler(r5tA3bXdKb, new EventHandler(McsjRICef8));
            // 
            // Form3
            // 
            SetAutoScaleDimensions(this, new SizeF(6F, 13F));
            SetAutoScaleMode(this, AutoScaleMode.Font);
            SetClientSize(this, new Size(696, 559));
            AddControl(GetFormControls(this), qiBAxyPGxd);
            AddControl(GetFormControls(this), cijAGDI5OA);
            AddControl(GetFormControls(this), uZrA4dGi9e);
            AddControl(GetFormControls(this), N6GA7gn6lh);
            AddControl(GetFormControls(this), lCqArH3YKi);
            AddControl(GetFormControls(this), lblMailbox);
            AddControl(GetFormControls(this), jBLjZjoDj8);
            AddControl(GetFormControls(this), joFAkrbUjh);
            AddControl(GetFormControls(this), browseButton);
            AddControl(GetFormControls(this), SqQAqjKqVO);
            AddControl(GetFormControls(this), jSaA0KtlC5);
            AddControl(GetFormControls(this), dIsAdRholL);
            AddControl(GetFormControls(this), aL3Aperbqj);
            AddControl(GetFormControls(this), SDbAhAt4kX);
            AddControl(GetFormControls(this), ajCjWMnnwB);
            AddControl(GetFormControls(this), kyiABtRiao);
            AddControl(GetFormControls(this), NIcAKiw5Ng);
            AddControl(GetFormControls(this), vxnAYy1Zai);
            AddControl(GetFormControls(this), lJQAXFUpFs);
            AddControl(GetFormControls(this), okButton);
            // The pick list sits over the options and hides on a click anywhere on the form.
            BringControlToFront(cijAGDI5OA);
            BringControlToFront(qiBAxyPGxd);
            AddClickHandler(this, new EventHandler(HideMailboxListOnClick));
            SetFormBorderStyle(this, FormBorderStyle.FixedDialog);
            UOiyoImkpaAq31At0se(this, false);
            SetName(this, "Form3");
            ResumeControlLayout(dIsAdRholL, false);
            ResumeControlLayout(aL3Aperbqj, false);
            ResumeControlLayout(SDbAhAt4kX, false);
            EndInit(vxnAYy1Zai);
            ResumeFormLayout(this, false);
            PerformFormLayout(this);
        }
    }
}
