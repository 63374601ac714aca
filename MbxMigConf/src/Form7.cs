/*
 * Edits the migration settings of either one mailbox move or one named batch, keeping them in the
 * local SQLite store as JSON. The constructor picks the mode from whether batchName is empty. In
 * one connection it reads the stored parameters, the target database name and the mailbox database
 * list, closes the connection, and then fills the controls. btnStart_Click checks the text boxes
 * under that mode's rules, builds a new parameters object from the controls, and writes it with
 * the chosen target database. In resume mode it instead sets, suspends and resumes the move
 * request through MbxMigOperations and saves nothing.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace MbxMigConf
{
    /// <summary>
    /// Settings dialog for one mailbox move or one migration batch. batchName chooses the mode, and
    /// settings are read from and written to the local database as JSON.
    /// </summary>
    public class Form7 : System.Windows.Forms.Form
    {
        /// <summary>
        /// Supplies the SQLite installation and log settings used for every connection,
        /// TargetServerType for the mailbox layout, and SourceMFA for the resume calls.
        /// </summary>
        private MbxMigLib.RegistryValues registryValues;
        /// <summary>
        /// Second key, alongside the mailbox or batch name, for every read and write against the
        /// store.
        /// </summary>
        private string acceptedDomain = string.Empty;
        /// <summary>
        /// Loaded in mailbox mode and may be null when nothing is stored. Save replaces it with a
        /// new object built from the controls.
        /// </summary>
        private MbxMigLib.MoveParameters moveParameters;
        /// <summary>
        /// Loaded in batch mode. Save replaces it in the same way as moveParameters.
        /// </summary>
        private MbxMigLib.BatchParameters batchParameters;
        private string mailbox = string.Empty;
        /// <summary>
        /// Empty means mailbox mode. The constructor, btnStart_Click and
        /// chkAllowLargeItems_CheckedChanged all branch on this same test.
        /// </summary>
        private string batchName = string.Empty;
        // Set by Form1.UserCommands (edit plan) before ShowDialog; this dialog has no licence control that reads it.
        private bool bolLicenseOverride = false;

        /// <summary>
        /// viewOnly is honoured only in batch mode and bResume only in mailbox mode. Each flag is
        /// ignored in the other branch.
        /// </summary>
        public Form7(MbxMigLib.RegistryValues regValues, string szAcceptedDomain, string szMailbox, string szBatchName="", bool viewOnly=false, bool bResume=false)
        {
            // Must run first, because every later line writes to controls that it creates.
            InitializeComponent();

            registryValues = regValues;
            mailbox = szMailbox;
            batchName = szBatchName;
            acceptedDomain = szAcceptedDomain;

            // An empty batch name means a single-mailbox dialog. A non-empty one relabels the
            // shared controls so that the large-item checkbox, priority row and force-offline
            // checkbox carry Auto Start, Auto Retry Count and Auto Complete.
            if ( !String.Equals(batchName, String.Empty) )
            {
                lblTitle.Text = batchName;
                lblCaption.Text = "Batch:";
                gboxMoveOptions.Text = "Batch Options";
                labelPriorityHint.Visible = false;
                labelAllowLargeItems.Text = "Auto Start:";
                labelPriority.Text = "Auto Retry Count:";
                labelForceOffline.Text = "Auto Complete:";
                chkForceOffline.Text = "Enabled";
                gboxBatchOptions.Visible = true;
                labelMaxMigrations.Visible = true;
                labelIncSync.Visible = true;
                tboxMaxMigrations.Visible = true;
                tboxIncrementalSyncs.Visible = true;
                // The narrower width leaves room for gboxBatchOptions, which sits at x=306 beside
                // these boxes. Mailbox mode widens them to 405 to fill that space.
                gboxAccountOptions.Size = new Size(276, 50);
                gboxSchedule.Size = new Size(276, 73);
                // tboxAutoRetryCount and cboxPriority share the location (128, 94), so exactly one
                // of them is shown in each mode.
                tboxAutoRetryCount.Visible = true;
                cboxPriority.Visible = false;

                // The connection is closed before any control is touched, so the later control
                // events do no database work.
                MbxMigLib.SQLite o = new MbxMigLib.SQLite(registryValues.InstallationPath, registryValues.LogType, registryValues.LogPath);
                System.Collections.Generic.List<MbxMigLib.DatabaseItem> dbs = o.GetAllMailboxDatabases();
                batchParameters = JsonConvert.DeserializeObject<MbxMigLib.BatchParameters>(o.GetBatchParameters(batchName, acceptedDomain));
                string s = o.GetBatchTargetDatabase(batchName, acceptedDomain);
                o.Close();

                tboxBadItemLimit.Text = batchParameters.BadItemLimit;
                tboxLargeItemLimit.Text = batchParameters.LargeItemLimit;
                // Setting Checked raises chkAllowLargeItems_CheckedChanged, which does nothing in
                // batch mode, so the large-item limit box stays enabled even when Auto Start is
                // on.
                chkAllowLargeItems.Checked = batchParameters.AutoStart;
                tboxAutoRetryCount.Text = batchParameters.AutoRetryCount;
                chkForceOffline.Checked = batchParameters.AutoComplete;
                chkChangePW.Checked = batchParameters.ChangePasswordAtNextLogon;
                tboxMaxMigrations.Text = batchParameters.MaxMigrations;
                tboxIncrementalSyncs.Text = batchParameters.IncrementalSyncs;

                // Dates outside the picker's MinDate..MaxDate range, such as the DateTime.MinValue
                // written on save when a date is unticked, load as an unticked picker. Assigning
                // such a value to Value would throw.
                if ((batchParameters.StartAfter > dComplete.MinDate) && (batchParameters.StartAfter < dComplete.MaxDate))
                {
                    // The range test uses dComplete's MinDate and MaxDate for dBegin too. The
                    // designer sets neither picker's range, so both keep the same default bounds.
                    dBegin.Checked = true;
                    dBegin.Value = batchParameters.StartAfter;
                }
                else
                {
                    dBegin.Checked = false;
                }

                if ((batchParameters.CompleteAfter > dComplete.MinDate) && (batchParameters.CompleteAfter < dComplete.MaxDate))
                {
                    dComplete.Checked = true;
                    // Checked is set before Value, so the ValueChanged raised by this assignment
                    // sees a ticked picker and enables btnStart.
                    dComplete.Value = batchParameters.CompleteAfter;
                }
                else
                {
                    dComplete.Checked = false;
                }

                if ((dbs != null) && (dbs.Count > 0))
                {
                    ComboBoxItem azcb = new ComboBoxItem();
                    // The "None" entry is added only when a database list exists. The fallback
                    // branch adds no such entry.
                    azcb.Text = "None";
                    // The "None" entry sits at index 0 and is a ComboBoxItem, not a string. On
                    // save, index 0 is stored through SelectedItem.ToString(), not through Value,
                    // so its text is what ends up in the archive setting.
                    azcb.Value = "1";
                    cboxArchiveDestination.Items.Add(azcb);
                    cboxArchiveDestination.SelectedIndex = 0;

                    foreach (MbxMigLib.DatabaseItem db in dbs)
                    {
                        // Unmounted databases are left out of both lists, so a setting stored
                        // against one of them cannot be shown as selected.
                        if (!db.IsMounted)
                        {
                            continue;
                        }

                        ComboBoxItem cb = new ComboBoxItem();
                        // The display text is the name, four spaces and the size, while Value
                        // holds only the name. For example, a database "DB01" of size "120 GB"
                        // shows "DB01    120 GB" and stores "DB01".
                        cb.Text = db.MailboxDatabase.ToString() + "    " + db.DatabaseSize.ToString();
                        cb.Value = db.MailboxDatabase.ToString();

                        cboxArchiveDestination.Items.Add(cb);
                        // The database names are compared case-insensitively. If no mounted
                        // database matches the stored archive name, the selection stays on "None".
                        if (String.Equals(batchParameters.ArchiveDatabase.ToLower(), db.MailboxDatabase.ToString().ToLower()))
                        {
                            // Items.Count - 1 is the index of the item just added. If two mounted
                            // names match in lower case, the later one ends up selected.
                            cboxArchiveDestination.SelectedIndex = cboxArchiveDestination.Items.Count - 1;
                        }

                        // The same ComboBoxItem instance is added to both lists. Both combos
                        // therefore show the same mounted databases, but the target list has no
                        // "None" entry.
                        cboxTargetDatabase.Items.Add(cb);
                        // If the stored target name matches no mounted database,
                        // cboxTargetDatabase keeps no selection, and a save then leaves the stored
                        // target as it is.
                        if (String.Equals(s.ToLower(), db.MailboxDatabase.ToString().ToLower()))
                        {
                            // This list has no "None" entry, so the same database sits one index
                            // lower here than in cboxArchiveDestination.
                            cboxTargetDatabase.SelectedIndex = cboxTargetDatabase.Items.Count - 1;
                        }
                    }
                }
                else
                {
                    // With no database list, the stored names are shown as the only entries, so a
                    // save writes the same values back unchanged.
                    ComboBoxItem itemside = new ComboBoxItem();
                    itemside.Text = s.ToString();
                    itemside.Value = s.ToString();
                    // Each combo gets a single item at index 0. On save, that archive item
                    // therefore goes through the SelectedItem.ToString() path, the same path as
                    // the "None" entry.
                    cboxTargetDatabase.Items.Add(itemside);
                    cboxTargetDatabase.SelectedIndex = 0;

                    itemside = new ComboBoxItem();
                    itemside.Text = batchParameters.ArchiveDatabase.ToString();
                    itemside.Value = batchParameters.ArchiveDatabase.ToString();
                    cboxArchiveDestination.Items.Add(itemside);
                    cboxArchiveDestination.SelectedIndex = 0;
                }

                // Read-only batch view: the Save button is hidden, so btnStart_Click cannot run
                // for this dialog.
                if (viewOnly == true)
                {
                    tboxBadItemLimit.Enabled = false;
                    tboxLargeItemLimit.Enabled = false;
                    chkAllowLargeItems.Enabled = false;
                    tboxAutoRetryCount.Enabled = false;
                    chkForceOffline.Enabled = false;
                    chkChangePW.Enabled = false;
                    tboxMaxMigrations.Enabled = false;
                    tboxIncrementalSyncs.Enabled = false;
                    dBegin.Enabled = false;
                    dComplete.Enabled = false;
                    cboxTargetDatabase.Enabled = false;
                    cboxArchiveDestination.Enabled = false;
                    // cboxPriority is already hidden in batch mode, so disabling it has no visible
                    // effect here.
                    cboxPriority.Enabled = false;
                    btnStart.Visible = false;
                    this.Text = "Migration Options (read-only)";
                }
            }
            else
            {
                // Every label, caption, size and visibility that the batch branch changes is set
                // again here, so this mode does not depend on designer defaults.
                lblTitle.Text = mailbox;
                lblCaption.Text = "Mailbox:";
                gboxMoveOptions.Text = "Move Options";
                labelPriorityHint.Visible = true;
                labelAllowLargeItems.Text = "Allow Large Items:";
                labelPriority.Text = "Priority:";
                labelForceOffline.Text = "Force Offline:";
                chkForceOffline.Text = "Offline move";
                gboxBatchOptions.Visible = false;
                labelMaxMigrations.Visible = false;
                labelIncSync.Visible = false;
                tboxMaxMigrations.Visible = false;
                tboxIncrementalSyncs.Visible = false;
                gboxAccountOptions.Size = new Size(405, 50);
                gboxSchedule.Size = new Size(405, 73);

                // A nonzero TargetServerType greys out priority and large-item options. They
                // remain in the saved settings but are shown struck through and cannot be edited.
                if (registryValues.TargetServerType != 0)
                {
                    // Each label gets its own new Font. Text size and family are given explicitly
                    // so that only the strikeout style differs from the designer font.
                    labelAllowLargeItems.Font = new Font(new FontFamily("Microsoft Sans Serif"), 8.25f, FontStyle.Strikeout);
                    labelPriority.Font = new Font(new FontFamily("Microsoft Sans Serif"), 8.25f, FontStyle.Strikeout);
                    labelPriorityHint.Font = new Font(new FontFamily("Microsoft Sans Serif"), 8.25f, FontStyle.Strikeout);
                    // The disabled controls still receive the stored values below, and save still
                    // reads them, so the stored priority and large-item settings carry through
                    // unchanged.
                    cboxPriority.Enabled = false;
                    chkAllowLargeItems.Enabled = false;
                }

                tboxAutoRetryCount.Visible = false;
                cboxPriority.Visible = true;

                MbxMigLib.SQLite q = new MbxMigLib.SQLite(registryValues.InstallationPath, registryValues.LogType, registryValues.LogPath);
                System.Collections.Generic.List<MbxMigLib.DatabaseItem> archivedbs = q.GetAllMailboxDatabases();
                // A missing record deserialises to null, which the check below handles by leaving
                // the controls untouched.
                moveParameters = JsonConvert.DeserializeObject<MbxMigLib.MoveParameters>(q.GetMoveParameters(mailbox, acceptedDomain));
                string a = q.GetMailboxMoveDatabase(mailbox, acceptedDomain);
                q.Close();

                // If no move settings are stored, every control keeps its designer default and
                // both database combos stay empty.
                if (moveParameters != null)
                {
                    tboxBadItemLimit.Text = moveParameters.BadItemLimit;
                    tboxLargeItemLimit.Text = moveParameters.LargeItemLimit;
                    chkAllowLargeItems.Checked = moveParameters.AllowLargeItems;
                    // The string is matched against the eight designer entries. A value not in
                    // that list, or null, leaves no selection.
                    cboxPriority.SelectedItem = moveParameters.Priority;
                    chkForceOffline.Checked = moveParameters.ForceOffline;
                    chkChangePW.Checked = moveParameters.ChangePasswordAtNextLogon;

                    // Same rule as for batches: DateTime.MinValue or any out-of-range date loads
                    // as an unticked picker.
                    if ((moveParameters.StartAfter > dComplete.MinDate) && (moveParameters.StartAfter < dComplete.MaxDate))
                    {
                        dBegin.Checked = true;
                        dBegin.Value = moveParameters.StartAfter;
                    }
                    else
                    {
                        dBegin.Checked = false;
                    }

                    if ((moveParameters.CompleteAfter > dComplete.MinDate) && (moveParameters.CompleteAfter < dComplete.MaxDate))
                    {
                        dComplete.Checked = true;
                        dComplete.Value = moveParameters.CompleteAfter;
                    }
                    else
                    {
                        dComplete.Checked = false;
                    }

                    if ((archivedbs != null) && (archivedbs.Count > 0))
                    {
                        ComboBoxItem aycb = new ComboBoxItem();
                        aycb.Text = "None";
                        // This mirrors the batch branch: "None" sits at index 0 of the archive
                        // list only, and mounted databases follow.
                        aycb.Value = "1";
                        cboxArchiveDestination.Items.Add(aycb);
                        cboxArchiveDestination.SelectedIndex = 0;

                        foreach (MbxMigLib.DatabaseItem archivedb in archivedbs)
                        {
                            if (!archivedb.IsMounted)
                            {
                                continue;
                            }

                            ComboBoxItem aitem = new ComboBoxItem();
                            aitem.Text = archivedb.MailboxDatabase.ToString() + "    " + archivedb.DatabaseSize.ToString();
                            aitem.Value = archivedb.MailboxDatabase.ToString();

                            cboxArchiveDestination.Items.Add(aitem);
                            if (String.Equals(moveParameters.ArchiveDatabase.ToLower(), archivedb.MailboxDatabase.ToString().ToLower()))
                            {
                                cboxArchiveDestination.SelectedIndex = cboxArchiveDestination.Items.Count - 1;
                            }

                            // As in batch mode, one ComboBoxItem instance backs both lists, and
                            // unmounted databases are skipped before reaching this point.
                            cboxTargetDatabase.Items.Add(aitem);
                            if (String.Equals(a.ToLower(), archivedb.MailboxDatabase.ToString().ToLower()))
                            {
                                cboxTargetDatabase.SelectedIndex = cboxTargetDatabase.Items.Count - 1;
                            }
                        }
                    }
                    else
                    {
                        // Fallback when no database list exists. The stored target and archive
                        // names become the only entries, so a save writes them back unchanged.
                        ComboBoxItem itemside = new ComboBoxItem();
                        itemside.Text = a.ToString();
                        itemside.Value = a.ToString();
                        cboxTargetDatabase.Items.Add(itemside);
                        cboxTargetDatabase.SelectedIndex = 0;

                        itemside = new ComboBoxItem();
                        itemside.Text = moveParameters.ArchiveDatabase.ToString();
                        itemside.Value = moveParameters.ArchiveDatabase.ToString();
                        cboxArchiveDestination.Items.Add(itemside);
                        cboxArchiveDestination.SelectedIndex = 0;
                    }
                }

                // Resume locks every option except the completion picker, so the only change the
                // user can make is the new completion time.
                if ( bResume == true )
                {
                    tboxBadItemLimit.Enabled = false;
                    tboxLargeItemLimit.Enabled = false;
                    chkAllowLargeItems.Enabled = false;
                    // tboxAutoRetryCount, tboxMaxMigrations and tboxIncrementalSyncs are already
                    // hidden in mailbox mode. Disabling them has no visible effect.
                    tboxAutoRetryCount.Enabled = false;
                    chkForceOffline.Enabled = false;
                    chkChangePW.Enabled = false;
                    tboxMaxMigrations.Enabled = false;
                    tboxIncrementalSyncs.Enabled = false;
                    dBegin.Enabled = false;
                    // The database choices are locked as well, because the resume path in
                    // btnStart_Click never reads them.
                    cboxTargetDatabase.Enabled = false;
                    cboxArchiveDestination.Enabled = false;
                    cboxPriority.Enabled = false;
                    // Ticking dComplete here raises ValueChanged, which enables the Resume button.
                    dComplete.Checked = true;
                    btnStart.Text = "Resume";
                    // The window caption changes too, while the Cancel button keeps its behaviour.
                    this.Text = "Resume Migration";
                }
            }
        }

        public void set_license_override(bool bolOverride)
        {
            bolLicenseOverride = bolOverride;
        }

        /// <summary>
        /// Close on a modal form with no DialogResult set returns Cancel to the caller, so nothing
        /// is stored.
        /// </summary>
        void btnCancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Two paths: resume, which talks to the migration service and returns early, and save,
        /// which validates the controls and writes them to the SQLite store.
        /// </summary>
        void btnStart_Click(object sender, System.EventArgs e)
        {
            // The button caption doubles as the mode flag: only the constructor's resume branch
            // sets it to "Resume", so renaming that text there or here breaks the resume path.
            if (string.Equals(btnStart.Text, "Resume"))
            {
                // WaitCursor covers the three service calls and the two pauses, and is reset
                // before the dialog closes.
                Cursor.Current = Cursors.WaitCursor;

                // Built from the same registry values as the database connections. It is disposed
                // once the three calls finish.
                MbxMigLib.MbxMigOperations newMove = new MbxMigLib.MbxMigOperations(registryValues);
                // Resume sequence: write the chosen completion time, suspend, then resume, so the
                // move continues with the new time. Reordering these calls changes what the move
                // ends up doing.
                newMove.SetMoveRequest(mailbox, acceptedDomain, dComplete.Value, Convert.ToBoolean(registryValues.SourceMFA));
                // Pause pumps pending UI messages and then blocks the UI thread for the given
                // time, so the window stays frozen for about a second in total across the two
                // waits.
                Pause(500);
                // SourceMFA is converted to bool afresh for each call, so all three requests get
                // the same flag.
                newMove.SuspendMoveRequest(mailbox, acceptedDomain, Convert.ToBoolean(registryValues.SourceMFA));
                Pause(500);
                newMove.ResumeMoveRequest(mailbox, acceptedDomain, Convert.ToBoolean(registryValues.SourceMFA));
                newMove.Dispose();

                // The resume path returns before any SQLite connection opens, so the stored move
                // settings are left as they were.
                Cursor.Current = Cursors.Default;
                this.DialogResult = System.Windows.Forms.DialogResult.OK;
                this.Close();
                return;
            }

            // Save path. The wait cursor stays on if a validation message returns early.
            Cursor.Current = Cursors.WaitCursor;

            // The connection opens before validation, and the early returns below leave without
            // calling Close.
            MbxMigLib.SQLite rvps = new MbxMigLib.SQLite(registryValues.InstallationPath, registryValues.LogType, registryValues.LogPath);

            // Mailbox validation allows "unlimited", and the batch branch below does not.
            if (string.Equals(batchName, string.Empty))
            {
                // Mailbox limits accept digits only, or "unlimited" in any letter case. An empty
                // box fails the digit pattern.
                if (!Regex.IsMatch(tboxBadItemLimit.Text, "^[0-9]+$") && (tboxBadItemLimit.Text.ToLower() != "unlimited"))
                {
                    MessageBox.Show("Bad Item Limit must be a number or 'unlimited'.");
                    // The whole text is selected and focus moved back, so the user can retype the
                    // rejected value directly.
                    tboxBadItemLimit.SelectionStart = 0;
                    tboxBadItemLimit.SelectionLength = tboxBadItemLimit.Text.Length;
                    tboxBadItemLimit.Focus();
                    return;
                }

                // When large items are allowed, the limit box is disabled and its text is saved
                // without being checked.
                if (!chkAllowLargeItems.Checked && !Regex.IsMatch(tboxLargeItemLimit.Text, "^[0-9]+$") && (tboxLargeItemLimit.Text.ToLower() != "unlimited"))
                {
                    MessageBox.Show("Large Item Limit must be a number or 'unlimited'.");
                    tboxLargeItemLimit.SelectionStart = 0;
                    tboxLargeItemLimit.SelectionLength = tboxLargeItemLimit.Text.Length;
                    tboxLargeItemLimit.Focus();
                    return;
                }

                // A new object is built rather than the loaded one updated, so any stored field
                // not set from a control below is written back with its default value.
                moveParameters = new MbxMigLib.MoveParameters();
                moveParameters.BadItemLimit = tboxBadItemLimit.Text;
                moveParameters.LargeItemLimit = tboxLargeItemLimit.Text;
                moveParameters.AllowLargeItems = chkAllowLargeItems.Checked;
                // With no priority selected (none stored, or a stored value outside the list) the
                // priority is saved empty.
                moveParameters.Priority = Convert.ToString(cboxPriority.SelectedItem);
                moveParameters.ForceOffline = chkForceOffline.Checked;
                moveParameters.ChangePasswordAtNextLogon = chkChangePW.Checked;

                // Index 0 is either the "None" entry or the single fallback item. Both take the
                // ToString path instead of Value.
                if (cboxArchiveDestination.SelectedIndex == 0)
                {
                    moveParameters.ArchiveDatabase = cboxArchiveDestination.SelectedItem.ToString();
                }
                else
                {
                    // When no move settings were stored, the archive combo is empty and
                    // SelectedIndex is -1. The null-conditional then yields null, and
                    // Convert.ToString turns it into an empty string.
                    moveParameters.ArchiveDatabase = Convert.ToString(((ComboBoxItem)cboxArchiveDestination.SelectedItem)?.Value);
                }

                if (dBegin.Checked)
                {
                    moveParameters.StartAfter = dBegin.Value;
                }
                else
                {
                    // DateTime.MinValue marks an unset date. The constructor reads it back as
                    // unticked because it lies below the picker's MinDate.
                    moveParameters.StartAfter = DateTime.MinValue;
                }

                if (dComplete.Checked)
                {
                    moveParameters.CompleteAfter = dComplete.Value;
                }
                else
                {
                    moveParameters.CompleteAfter = DateTime.MinValue;
                }

                // The JSON is stored against the mailbox and accepted domain pair that the
                // constructor read it from.
                rvps.SetMailboxMoveParameters(mailbox, acceptedDomain, JsonConvert.SerializeObject(moveParameters));
                // The target database is written only when an item is selected, so an empty combo
                // keeps the stored target.
                if (cboxTargetDatabase.SelectedItem != null) rvps.SetMailboxMoveDatabase(mailbox, acceptedDomain, ((ComboBoxItem)cboxTargetDatabase.SelectedItem).Value.ToString());
            }
            else
            {
                // Batch limits and the retry count accept digits only; "unlimited" is refused here
                // even though the hint label suggests it.
                if (!Regex.IsMatch(tboxBadItemLimit.Text, "^[0-9]+$"))
                {
                    // Digits-only checks: "unlimited", an empty box, a sign or a decimal point
                    // each fail here.
                    MessageBox.Show("Bad Item Limit must be a number.");
                    tboxBadItemLimit.SelectionStart = 0;
                    tboxBadItemLimit.SelectionLength = tboxBadItemLimit.Text.Length;
                    tboxBadItemLimit.Focus();
                    return;
                }

                if (!Regex.IsMatch(tboxLargeItemLimit.Text, "^[0-9]+$"))
                {
                    MessageBox.Show("Large Item Limit must be a number.");
                    tboxLargeItemLimit.SelectionStart = 0;
                    tboxLargeItemLimit.SelectionLength = tboxLargeItemLimit.Text.Length;
                    tboxLargeItemLimit.Focus();
                    return;
                }

                if (!Regex.IsMatch(tboxAutoRetryCount.Text, "^[0-9]+$"))
                {
                    MessageBox.Show("Auto Retry Count must be a number.");
                    tboxAutoRetryCount.SelectionStart = 0;
                    tboxAutoRetryCount.SelectionLength = tboxAutoRetryCount.Text.Length;
                    tboxAutoRetryCount.Focus();
                    return;
                }

                // Max Migrations and Incremental Syncs start empty in the designer, so a new batch
                // cannot be saved until both are filled in.
                if (!Regex.IsMatch(tboxMaxMigrations.Text, "^[0-9]+$") && (tboxMaxMigrations.Text.ToLower() != "unlimited"))
                {
                    MessageBox.Show("Max Migrations must be a number or 'unlimited'.");
                    tboxMaxMigrations.SelectionStart = 0;
                    tboxMaxMigrations.SelectionLength = tboxMaxMigrations.Text.Length;
                    tboxMaxMigrations.Focus();
                    return;
                }

                if (!Regex.IsMatch(tboxIncrementalSyncs.Text, "^[0-9]+$") && (tboxIncrementalSyncs.Text.ToLower() != "unlimited"))
                {
                    MessageBox.Show("Incremental Syncs must be a number or 'unlimited'.");
                    tboxIncrementalSyncs.SelectionStart = 0;
                    tboxIncrementalSyncs.SelectionLength = tboxIncrementalSyncs.Text.Length;
                    tboxIncrementalSyncs.Focus();
                    return;
                }

                // As in mailbox mode, a new object replaces the loaded one, so unset fields get
                // their defaults.
                batchParameters = new MbxMigLib.BatchParameters();
                batchParameters.BadItemLimit = tboxBadItemLimit.Text;
                batchParameters.LargeItemLimit = tboxLargeItemLimit.Text;
                // Batch fields come from the relabelled controls: chkAllowLargeItems holds Auto
                // Start and chkForceOffline holds Auto Complete.
                batchParameters.AutoStart = chkAllowLargeItems.Checked;
                batchParameters.AutoRetryCount = tboxAutoRetryCount.Text;
                batchParameters.AutoComplete = chkForceOffline.Checked;
                batchParameters.ChangePasswordAtNextLogon = chkChangePW.Checked;
                batchParameters.MaxMigrations = tboxMaxMigrations.Text;
                batchParameters.IncrementalSyncs = tboxIncrementalSyncs.Text;

                if (cboxArchiveDestination.SelectedIndex == 0)
                {
                    batchParameters.ArchiveDatabase = cboxArchiveDestination.SelectedItem.ToString();
                }
                else
                {
                    // In batch mode the archive combo is always filled and given a selection by
                    // the constructor, so SelectedItem is set here.
                    batchParameters.ArchiveDatabase = ((ComboBoxItem)cboxArchiveDestination.SelectedItem).Value.ToString();
                }

                if (dBegin.Checked)
                {
                    batchParameters.StartAfter = dBegin.Value;
                }
                else
                {
                    batchParameters.StartAfter = DateTime.MinValue;
                }

                if (dComplete.Checked)
                {
                    batchParameters.CompleteAfter = dComplete.Value;
                }
                else
                {
                    batchParameters.CompleteAfter = DateTime.MinValue;
                }

                // Stored against the batch name and accepted domain, the same pair the constructor
                // read it from.
                rvps.SetBatchMoveParameters(batchName, acceptedDomain, JsonConvert.SerializeObject(batchParameters));
                if (cboxTargetDatabase.SelectedItem != null) rvps.SetBatchMoveDatabase(batchName, acceptedDomain, ((ComboBoxItem)cboxTargetDatabase.SelectedItem).Value.ToString());
            }

            // Reached only after a full save. The connection opened at the start of this path
            // closes here.
            rvps.Close();

            Cursor.Current = Cursors.Default;
            // OK tells the caller that the settings were stored or the move was resumed.
            this.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Close();
        }

        /// <summary>
        /// Called only from the resume path. DoEvents handles the messages already queued once, and
        /// anything arriving during the sleep waits until it ends.
        /// </summary>
        void Pause(int milliseconds)
        {
            System.Windows.Forms.Application.DoEvents();
            System.Threading.Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Runs when the user clicks the box and also when the constructor assigns a loaded value,
        /// so a stored AllowLargeItems of true starts with the limit box disabled.
        /// </summary>
        void chkAllowLargeItems_CheckedChanged(object sender, System.EventArgs e)
        {
            // In batch mode this checkbox means Auto Start, which has nothing to do with the
            // large-item limit, so the box is left alone.
            if (string.Equals(batchName, string.Empty))
            {
                tboxLargeItemLimit.Enabled = !chkAllowLargeItems.Checked;
            }
        }

        void dComplete_ValueChanged(object sender, System.EventArgs e)
        {
            // Save is enabled only while a completion time is ticked. This also drives the resume
            // flow, where the constructor ticks dComplete so the button starts enabled.
            if (dComplete.Checked == true)
            {
                btnStart.Enabled = true;
                return;
            }
            // Once the completion picker is unticked, the dialog cannot be saved or resumed until
            // it is ticked again.
            btnStart.Enabled = false;
        }

        #region "Windows Form Designer generated code"
        //Form overrides dispose to clean up the component list.
        protected override void Dispose(bool disposing)
        {
            // Standard designer pattern: the component container is disposed only on an explicit
            // Dispose, not from the finalizer.
            if (disposing) {
                if ((components != null)) {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        //Required by the Windows Form Designer
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// The fields below are created and laid out by InitializeComponent. Several of them are
        /// relabelled at run time to carry batch settings.
        /// </summary>
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblCaption;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox gboxMoveOptions;
        private System.Windows.Forms.Label labelPriorityHint;
        private System.Windows.Forms.Label labelLargeItemLimitHint;
        private System.Windows.Forms.Label labelBadItemLimitHint;
        private System.Windows.Forms.Label labelLargeItemLimit;
        private System.Windows.Forms.Label labelForceOffline;
        /// <summary>
        /// In batch mode this checkbox carries Auto Complete instead of Force Offline.
        /// </summary>
        private System.Windows.Forms.CheckBox chkForceOffline;
        private System.Windows.Forms.Label labelPriority;
        /// <summary>
        /// Holds the eight fixed priority names. It is shown only in mailbox mode, in the same spot
        /// as tboxAutoRetryCount.
        /// </summary>
        private System.Windows.Forms.ComboBox cboxPriority;
        private System.Windows.Forms.TextBox tboxLargeItemLimit;
        private System.Windows.Forms.TextBox tboxBadItemLimit;
        private System.Windows.Forms.Label labelBadItemLimit;
        /// <summary>
        /// In batch mode this checkbox carries Auto Start instead of Allow Large Items.
        /// </summary>
        private System.Windows.Forms.CheckBox chkAllowLargeItems;
        private System.Windows.Forms.Label labelAllowLargeItems;
        private System.Windows.Forms.GroupBox gboxAccountOptions;
        private System.Windows.Forms.CheckBox chkChangePW;
        private System.Windows.Forms.ComboBox cboxArchiveDestination;
        private System.Windows.Forms.Label labelArchiveTarget;
        private System.Windows.Forms.ComboBox cboxTargetDatabase;
        private System.Windows.Forms.Label labelTargetDatabase;
        private System.Windows.Forms.GroupBox gboxSchedule;
        private System.Windows.Forms.Label labelComplete;
        /// <summary>
        /// Its checkbox both marks whether a completion time is set and, through ValueChanged,
        /// enables or disables btnStart.
        /// </summary>
        private System.Windows.Forms.DateTimePicker dComplete;
        private System.Windows.Forms.Label labelStart;
        private System.Windows.Forms.DateTimePicker dBegin;
        private System.Windows.Forms.TextBox tboxAutoRetryCount;
        private System.Windows.Forms.GroupBox gboxBatchOptions;
        private System.Windows.Forms.Label labelIncSync;
        private System.Windows.Forms.TextBox tboxIncrementalSyncs;
        private System.Windows.Forms.Label labelMaxMigrations;
        /// <summary>
        /// Starts empty, like tboxIncrementalSyncs, so batch validation fails until a value is
        /// entered or loaded.
        /// </summary>
        private System.Windows.Forms.TextBox tboxMaxMigrations;

        //NOTE: The following procedure is required by the Windows Form Designer
        //It can be modified using the Windows Form Designer.  
        //Do not modify it using the code editor.
        private void InitializeComponent()
        {
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblCaption = new System.Windows.Forms.Label();
            this.btnStart = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gboxMoveOptions = new System.Windows.Forms.GroupBox();
            this.tboxAutoRetryCount = new System.Windows.Forms.TextBox();
            this.labelPriorityHint = new System.Windows.Forms.Label();
            this.labelLargeItemLimitHint = new System.Windows.Forms.Label();
            this.labelBadItemLimitHint = new System.Windows.Forms.Label();
            this.labelLargeItemLimit = new System.Windows.Forms.Label();
            this.labelForceOffline = new System.Windows.Forms.Label();
            this.chkForceOffline = new System.Windows.Forms.CheckBox();
            this.labelPriority = new System.Windows.Forms.Label();
            this.cboxPriority = new System.Windows.Forms.ComboBox();
            this.tboxLargeItemLimit = new System.Windows.Forms.TextBox();
            this.tboxBadItemLimit = new System.Windows.Forms.TextBox();
            this.labelBadItemLimit = new System.Windows.Forms.Label();
            this.chkAllowLargeItems = new System.Windows.Forms.CheckBox();
            this.labelAllowLargeItems = new System.Windows.Forms.Label();
            this.gboxAccountOptions = new System.Windows.Forms.GroupBox();
            this.chkChangePW = new System.Windows.Forms.CheckBox();
            this.cboxArchiveDestination = new System.Windows.Forms.ComboBox();
            this.labelArchiveTarget = new System.Windows.Forms.Label();
            this.cboxTargetDatabase = new System.Windows.Forms.ComboBox();
            this.labelTargetDatabase = new System.Windows.Forms.Label();
            this.gboxSchedule = new System.Windows.Forms.GroupBox();
            this.labelComplete = new System.Windows.Forms.Label();
            this.dComplete = new System.Windows.Forms.DateTimePicker();
            this.labelStart = new System.Windows.Forms.Label();
            this.dBegin = new System.Windows.Forms.DateTimePicker();
            this.gboxBatchOptions = new System.Windows.Forms.GroupBox();
            this.labelIncSync = new System.Windows.Forms.Label();
            this.tboxIncrementalSyncs = new System.Windows.Forms.TextBox();
            this.labelMaxMigrations = new System.Windows.Forms.Label();
            this.tboxMaxMigrations = new System.Windows.Forms.TextBox();
            this.gboxMoveOptions.SuspendLayout();
            this.gboxAccountOptions.SuspendLayout();
            this.gboxSchedule.SuspendLayout();
            this.gboxBatchOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTitle
            // 
            this.lblTitle.AutoSize = true;
            this.lblTitle.Location = new System.Drawing.Point(145, 21);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(64, 13);
            this.lblTitle.TabIndex = 0;
            this.lblTitle.Text = "Name";
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Location = new System.Drawing.Point(21, 21);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(86, 13);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.Text = "Mailbox:";
            // 
            // btnStart
            // 
            this.btnStart.Location = new System.Drawing.Point(177, 411);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(123, 23);
            this.btnStart.TabIndex = 16;
            this.btnStart.Text = "Save";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(306, 411);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(123, 23);
            this.btnCancel.TabIndex = 17;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gboxMoveOptions
            // 
            this.gboxMoveOptions.Controls.Add(this.tboxAutoRetryCount);
            this.gboxMoveOptions.Controls.Add(this.labelPriorityHint);
            this.gboxMoveOptions.Controls.Add(this.labelLargeItemLimitHint);
            this.gboxMoveOptions.Controls.Add(this.labelBadItemLimitHint);
            this.gboxMoveOptions.Controls.Add(this.labelLargeItemLimit);
            this.gboxMoveOptions.Controls.Add(this.labelForceOffline);
            this.gboxMoveOptions.Controls.Add(this.chkForceOffline);
            this.gboxMoveOptions.Controls.Add(this.labelPriority);
            this.gboxMoveOptions.Controls.Add(this.cboxPriority);
            this.gboxMoveOptions.Controls.Add(this.tboxLargeItemLimit);
            this.gboxMoveOptions.Controls.Add(this.tboxBadItemLimit);
            this.gboxMoveOptions.Controls.Add(this.labelBadItemLimit);
            this.gboxMoveOptions.Controls.Add(this.chkAllowLargeItems);
            this.gboxMoveOptions.Controls.Add(this.labelAllowLargeItems);
            this.gboxMoveOptions.Location = new System.Drawing.Point(24, 48);
            this.gboxMoveOptions.Name = "gboxMoveOptions";
            this.gboxMoveOptions.Size = new System.Drawing.Size(405, 142);
            this.gboxMoveOptions.TabIndex = 1;
            this.gboxMoveOptions.TabStop = false;
            this.gboxMoveOptions.Text = "Move Options";
            // 
            // tboxAutoRetryCount
            // 
            this.tboxAutoRetryCount.Location = new System.Drawing.Point(128, 94);
            this.tboxAutoRetryCount.Name = "tboxAutoRetryCount";
            this.tboxAutoRetryCount.Size = new System.Drawing.Size(68, 20);
            this.tboxAutoRetryCount.TabIndex = 5;
            this.tboxAutoRetryCount.Text = "0";
            this.tboxAutoRetryCount.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tboxAutoRetryCount.Visible = false;
            // 
            // labelPriorityHint
            // 
            this.labelPriorityHint.AutoSize = true;
            this.labelPriorityHint.Location = new System.Drawing.Point(237, 101);
            this.labelPriorityHint.Name = "labelPriorityHint";
            this.labelPriorityHint.Size = new System.Drawing.Size(101, 13);
            this.labelPriorityHint.TabIndex = 0;
            this.labelPriorityHint.Text = "(Normal by default)";
            // 
            // labelLargeItemLimitHint
            // 
            this.labelLargeItemLimitHint.AutoSize = true;
            this.labelLargeItemLimitHint.Location = new System.Drawing.Point(198, 53);
            this.labelLargeItemLimitHint.Name = "labelLargeItemLimitHint";
            this.labelLargeItemLimitHint.Size = new System.Drawing.Size(180, 13);
            this.labelLargeItemLimitHint.TabIndex = 0;
            this.labelLargeItemLimitHint.Text = "(number or unlimited)";
            // 
            // labelBadItemLimitHint
            // 
            this.labelBadItemLimitHint.AutoSize = true;
            this.labelBadItemLimitHint.Location = new System.Drawing.Point(198, 29);
            this.labelBadItemLimitHint.Name = "labelBadItemLimitHint";
            this.labelBadItemLimitHint.Size = new System.Drawing.Size(180, 13);
            this.labelBadItemLimitHint.TabIndex = 0;
            this.labelBadItemLimitHint.Text = "(number or unlimited)";
            // 
            // labelLargeItemLimit
            // 
            this.labelLargeItemLimit.AutoSize = true;
            this.labelLargeItemLimit.Location = new System.Drawing.Point(6, 50);
            this.labelLargeItemLimit.Name = "labelLargeItemLimit";
            this.labelLargeItemLimit.Size = new System.Drawing.Size(87, 13);
            this.labelLargeItemLimit.TabIndex = 0;
            this.labelLargeItemLimit.Text = "Large Item Limit:";
            // 
            // labelForceOffline
            // 
            this.labelForceOffline.AutoSize = true;
            this.labelForceOffline.Location = new System.Drawing.Point(6, 122);
            this.labelForceOffline.Name = "labelForceOffline";
            this.labelForceOffline.Size = new System.Drawing.Size(73, 13);
            this.labelForceOffline.TabIndex = 0;
            this.labelForceOffline.Text = "Force Offline:";
            // 
            // chkForceOffline
            // 
            this.chkForceOffline.AutoSize = true;
            this.chkForceOffline.Location = new System.Drawing.Point(128, 121);
            this.chkForceOffline.Name = "chkForceOffline";
            this.chkForceOffline.Size = new System.Drawing.Size(264, 17);
            this.chkForceOffline.TabIndex = 6;
            this.chkForceOffline.Text = "Offline move";
            this.chkForceOffline.UseVisualStyleBackColor = true;
            // 
            // labelPriority
            // 
            this.labelPriority.AutoSize = true;
            this.labelPriority.Location = new System.Drawing.Point(6, 98);
            this.labelPriority.Name = "labelPriority";
            this.labelPriority.Size = new System.Drawing.Size(44, 13);
            this.labelPriority.TabIndex = 0;
            this.labelPriority.Text = "Priority:";
            // 
            // cboxPriority
            // 
            this.cboxPriority.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxPriority.FormattingEnabled = true;
            this.cboxPriority.Items.AddRange(new object[] {
            "Lowest",
            "Lower",
            "Low",
            "Normal",
            "High",
            "Higher",
            "Highest",
            "Emergency"});
            this.cboxPriority.Location = new System.Drawing.Point(128, 94);
            this.cboxPriority.Name = "cboxPriority";
            this.cboxPriority.Size = new System.Drawing.Size(102, 21);
            this.cboxPriority.TabIndex = 5;
            // 
            // tboxLargeItemLimit
            // 
            this.tboxLargeItemLimit.Location = new System.Drawing.Point(128, 46);
            this.tboxLargeItemLimit.Name = "tboxLargeItemLimit";
            this.tboxLargeItemLimit.Size = new System.Drawing.Size(68, 20);
            this.tboxLargeItemLimit.TabIndex = 3;
            this.tboxLargeItemLimit.Text = "0";
            this.tboxLargeItemLimit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // tboxBadItemLimit
            // 
            this.tboxBadItemLimit.Location = new System.Drawing.Point(128, 22);
            this.tboxBadItemLimit.Name = "tboxBadItemLimit";
            this.tboxBadItemLimit.Size = new System.Drawing.Size(68, 20);
            this.tboxBadItemLimit.TabIndex = 2;
            this.tboxBadItemLimit.Text = "0";
            this.tboxBadItemLimit.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelBadItemLimit
            // 
            this.labelBadItemLimit.AutoSize = true;
            this.labelBadItemLimit.Location = new System.Drawing.Point(6, 26);
            this.labelBadItemLimit.Name = "labelBadItemLimit";
            this.labelBadItemLimit.Size = new System.Drawing.Size(79, 13);
            this.labelBadItemLimit.TabIndex = 0;
            this.labelBadItemLimit.Text = "Bad Item Limit:";
            // 
            // chkAllowLargeItems
            // 
            this.chkAllowLargeItems.AutoSize = true;
            this.chkAllowLargeItems.Location = new System.Drawing.Point(128, 73);
            this.chkAllowLargeItems.Name = "chkAllowLargeItems";
            this.chkAllowLargeItems.Size = new System.Drawing.Size(44, 17);
            this.chkAllowLargeItems.TabIndex = 4;
            this.chkAllowLargeItems.Text = "Enabled";
            this.chkAllowLargeItems.UseVisualStyleBackColor = true;
            this.chkAllowLargeItems.CheckedChanged += new System.EventHandler(this.chkAllowLargeItems_CheckedChanged);
            // 
            // labelAllowLargeItems
            // 
            this.labelAllowLargeItems.AutoSize = true;
            this.labelAllowLargeItems.Location = new System.Drawing.Point(6, 74);
            this.labelAllowLargeItems.Name = "labelAllowLargeItems";
            this.labelAllowLargeItems.Size = new System.Drawing.Size(96, 13);
            this.labelAllowLargeItems.TabIndex = 0;
            this.labelAllowLargeItems.Text = "Allow Large Items:";
            // 
            // gboxAccountOptions
            // 
            this.gboxAccountOptions.Controls.Add(this.chkChangePW);
            this.gboxAccountOptions.Location = new System.Drawing.Point(24, 193);
            this.gboxAccountOptions.Name = "gboxAccountOptions";
            this.gboxAccountOptions.Size = new System.Drawing.Size(276, 50);
            this.gboxAccountOptions.TabIndex = 7;
            this.gboxAccountOptions.TabStop = false;
            this.gboxAccountOptions.Text = "Account";
            // 
            // chkChangePW
            // 
            this.chkChangePW.AutoSize = true;
            this.chkChangePW.Location = new System.Drawing.Point(9, 26);
            this.chkChangePW.Name = "chkChangePW";
            this.chkChangePW.Size = new System.Drawing.Size(224, 17);
            this.chkChangePW.TabIndex = 8;
            this.chkChangePW.Text = "Change password at next logon";
            this.chkChangePW.UseVisualStyleBackColor = true;
            // 
            // cboxArchiveDestination
            // 
            this.cboxArchiveDestination.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxArchiveDestination.FormattingEnabled = true;
            this.cboxArchiveDestination.Location = new System.Drawing.Point(24, 384);
            this.cboxArchiveDestination.Name = "cboxArchiveDestination";
            this.cboxArchiveDestination.Size = new System.Drawing.Size(405, 21);
            this.cboxArchiveDestination.TabIndex = 15;
            // 
            // labelArchiveTarget
            // 
            this.labelArchiveTarget.AutoSize = true;
            this.labelArchiveTarget.Location = new System.Drawing.Point(21, 368);
            this.labelArchiveTarget.Name = "labelArchiveTarget";
            this.labelArchiveTarget.Size = new System.Drawing.Size(132, 13);
            this.labelArchiveTarget.TabIndex = 0;
            this.labelArchiveTarget.Text = "Archive Database:";
            // 
            // cboxTargetDatabase
            // 
            this.cboxTargetDatabase.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboxTargetDatabase.FormattingEnabled = true;
            this.cboxTargetDatabase.Location = new System.Drawing.Point(24, 341);
            this.cboxTargetDatabase.Name = "cboxTargetDatabase";
            this.cboxTargetDatabase.Size = new System.Drawing.Size(405, 21);
            this.cboxTargetDatabase.TabIndex = 14;
            // 
            // labelTargetDatabase
            // 
            this.labelTargetDatabase.AutoSize = true;
            this.labelTargetDatabase.Location = new System.Drawing.Point(21, 325);
            this.labelTargetDatabase.Name = "labelTargetDatabase";
            this.labelTargetDatabase.Size = new System.Drawing.Size(130, 13);
            this.labelTargetDatabase.TabIndex = 0;
            this.labelTargetDatabase.Text = "Target Database:";
            // 
            // gboxSchedule
            // 
            this.gboxSchedule.Controls.Add(this.labelComplete);
            this.gboxSchedule.Controls.Add(this.dComplete);
            this.gboxSchedule.Controls.Add(this.labelStart);
            this.gboxSchedule.Controls.Add(this.dBegin);
            this.gboxSchedule.Location = new System.Drawing.Point(24, 246);
            this.gboxSchedule.Name = "gboxSchedule";
            this.gboxSchedule.Size = new System.Drawing.Size(276, 73);
            this.gboxSchedule.TabIndex = 8;
            this.gboxSchedule.TabStop = false;
            this.gboxSchedule.Text = "Schedule";
            // 
            // labelComplete
            // 
            this.labelComplete.AutoSize = true;
            this.labelComplete.Location = new System.Drawing.Point(6, 50);
            this.labelComplete.Name = "labelComplete";
            this.labelComplete.Size = new System.Drawing.Size(82, 13);
            this.labelComplete.TabIndex = 0;
            this.labelComplete.Text = "Complete After:";
            // 
            // dComplete
            // 
            this.dComplete.Checked = false;
            this.dComplete.CustomFormat = "yyyy-MM-dd HH:mm";
            this.dComplete.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dComplete.Location = new System.Drawing.Point(124, 43);
            this.dComplete.Name = "dComplete";
            this.dComplete.ShowCheckBox = true;
            this.dComplete.Size = new System.Drawing.Size(131, 20);
            this.dComplete.TabIndex = 11;
            this.dComplete.ValueChanged += new System.EventHandler(this.dComplete_ValueChanged);
            // 
            // labelStart
            // 
            this.labelStart.AutoSize = true;
            this.labelStart.Location = new System.Drawing.Point(6, 26);
            this.labelStart.Name = "labelStart";
            this.labelStart.Size = new System.Drawing.Size(60, 13);
            this.labelStart.TabIndex = 0;
            this.labelStart.Text = "Start After:";
            // 
            // dBegin
            // 
            this.dBegin.Checked = false;
            this.dBegin.CustomFormat = "yyyy-MM-dd HH:mm";
            this.dBegin.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dBegin.Location = new System.Drawing.Point(124, 19);
            this.dBegin.Name = "dBegin";
            this.dBegin.ShowCheckBox = true;
            this.dBegin.Size = new System.Drawing.Size(131, 20);
            this.dBegin.TabIndex = 10;
            // 
            // gboxBatchOptions
            // 
            this.gboxBatchOptions.Controls.Add(this.labelIncSync);
            this.gboxBatchOptions.Controls.Add(this.tboxIncrementalSyncs);
            this.gboxBatchOptions.Controls.Add(this.labelMaxMigrations);
            this.gboxBatchOptions.Controls.Add(this.tboxMaxMigrations);
            this.gboxBatchOptions.Location = new System.Drawing.Point(306, 192);
            this.gboxBatchOptions.Name = "gboxBatchOptions";
            this.gboxBatchOptions.Size = new System.Drawing.Size(123, 127);
            this.gboxBatchOptions.TabIndex = 9;
            this.gboxBatchOptions.TabStop = false;
            this.gboxBatchOptions.Text = "Batch";
            // 
            // labelIncSync
            // 
            this.labelIncSync.AutoSize = true;
            this.labelIncSync.Location = new System.Drawing.Point(6, 77);
            this.labelIncSync.Name = "labelIncSync";
            this.labelIncSync.Size = new System.Drawing.Size(100, 13);
            this.labelIncSync.TabIndex = 0;
            this.labelIncSync.Text = "Incremental Syncs:";
            // 
            // tboxIncrementalSyncs
            // 
            this.tboxIncrementalSyncs.Location = new System.Drawing.Point(9, 97);
            this.tboxIncrementalSyncs.Name = "tboxIncrementalSyncs";
            this.tboxIncrementalSyncs.Size = new System.Drawing.Size(52, 20);
            this.tboxIncrementalSyncs.TabIndex = 13;
            this.tboxIncrementalSyncs.Text = "";
            this.tboxIncrementalSyncs.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // labelMaxMigrations
            // 
            this.labelMaxMigrations.AutoSize = true;
            this.labelMaxMigrations.Location = new System.Drawing.Point(6, 26);
            this.labelMaxMigrations.Name = "labelMaxMigrations";
            this.labelMaxMigrations.Size = new System.Drawing.Size(84, 13);
            this.labelMaxMigrations.TabIndex = 0;
            this.labelMaxMigrations.Text = "Max Migrations:";
            // 
            // tboxMaxMigrations
            // 
            this.tboxMaxMigrations.Location = new System.Drawing.Point(9, 46);
            this.tboxMaxMigrations.Name = "tboxMaxMigrations";
            this.tboxMaxMigrations.Size = new System.Drawing.Size(52, 20);
            this.tboxMaxMigrations.TabIndex = 12;
            this.tboxMaxMigrations.Text = "";
            this.tboxMaxMigrations.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // Form7
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(455, 441);
            this.Controls.Add(this.gboxBatchOptions);
            this.Controls.Add(this.gboxSchedule);
            this.Controls.Add(this.cboxArchiveDestination);
            this.Controls.Add(this.labelArchiveTarget);
            this.Controls.Add(this.cboxTargetDatabase);
            this.Controls.Add(this.labelTargetDatabase);
            this.Controls.Add(this.gboxAccountOptions);
            this.Controls.Add(this.gboxMoveOptions);
            this.Controls.Add(this.lblTitle);
            this.Controls.Add(this.lblCaption);
            this.Controls.Add(this.btnStart);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "Form7";
            this.Text = "Migration Options";
            this.gboxMoveOptions.ResumeLayout(false);
            this.gboxMoveOptions.PerformLayout();
            this.gboxAccountOptions.ResumeLayout(false);
            this.gboxAccountOptions.PerformLayout();
            this.gboxSchedule.ResumeLayout(false);
            this.gboxSchedule.PerformLayout();
            this.gboxBatchOptions.ResumeLayout(false);
            this.gboxBatchOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
