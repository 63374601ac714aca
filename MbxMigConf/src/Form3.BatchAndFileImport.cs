/*
 * Imports a CSV list of mailboxes into the dialog's queue and turns the filled-in form into a
 * stored move batch. The browse handler reads the chosen file and checks the store's existing
 * mailbox count plus the file's line count against licensing limits. Only when that check passes
 * does it fill lvMailboxQueue with numbered rows whose second column holds a mailbox. The OK
 * handler checks the required text boxes and copies the controls into a BatchParameters object. It
 * then creates a batch record carrying those parameters as JSON and queues each listed mailbox
 * that the store does not already hold for the domain.
 */
using System;
using System.IO;
using System.Windows.Forms;
using MbxMigLib;
using Newtonsoft.Json;

namespace MbxMigConf {
    public partial class Form3 : Form {

        private void okButton_Click(object sender, EventArgs e) {
            // Fields are checked in a fixed order and the handler stops at the first empty one.
            // That field gets focus with its text selected, so the user fixes one field at a time
            // and nothing reaches the store until every check passes.
            if (txtTargetDatabaseOrBatchName.Text == "") {
                MessageBox.Show("");
                txtTargetDatabaseOrBatchName.SelectionStart = 0;
                txtTargetDatabaseOrBatchName.SelectionLength = txtTargetDatabaseOrBatchName.Text.Length;
                txtTargetDatabaseOrBatchName.Focus();
                return;
            }
            if (txtArchiveDatabase.Text == "") {
                MessageBox.Show("");
                txtArchiveDatabase.SelectionStart = 0;
                txtArchiveDatabase.SelectionLength = txtArchiveDatabase.Text.Length;
                txtArchiveDatabase.Focus();
                return;
            }
            if (txtBatchArchiveDatabase.Text == "") {
                MessageBox.Show("");
                txtBatchArchiveDatabase.SelectionStart = 0;
                txtBatchArchiveDatabase.SelectionLength = txtBatchArchiveDatabase.Text.Length;
                txtBatchArchiveDatabase.Focus();
                return;
            }
            if (txtBatchBadItemLimit.Text == "" && txtBatchBadItemLimit.Text.Trim() == "") {
                MessageBox.Show("");
                txtBatchBadItemLimit.SelectionStart = 0;
                txtBatchBadItemLimit.SelectionLength = txtBatchBadItemLimit.Text.Length;
                txtBatchBadItemLimit.Focus();
                return;
            }
            if (txtBatchLargeItemLimit.Text == "" && txtBatchLargeItemLimit.Text.Trim() == "") {
                MessageBox.Show("");
                txtBatchLargeItemLimit.SelectionStart = 0;
                txtBatchLargeItemLimit.SelectionLength = txtBatchLargeItemLimit.Text.Length;
                txtBatchLargeItemLimit.Focus();
                return;
            }

            // A fresh BatchParameters is built on each click, so values from an earlier failed
            // attempt never carry over. The whole object is later serialized to JSON and handed to
            // CreateBatch.
            currentBatchParameters = new BatchParameters();
            currentBatchParameters.BatchName = txtTargetDatabaseOrBatchName.Text;
            currentBatchParameters.TargetDatabase = txtArchiveDatabase.Text;
            currentBatchParameters.PrimaryOnly = chkPrimaryOnly.Checked;
            currentBatchParameters.ArchiveDatabase = txtBatchArchiveDatabase.Text;
            currentBatchParameters.ArchiveOnly = chkSuspendWhenReadyToComplete.Checked;
            currentBatchParameters.SuspendWhenReadyToComplete = chkAcceptLargeDataLoss.Checked;
            currentBatchParameters.BadItemLimit = txtBatchBadItemLimit.Text;
            currentBatchParameters.LargeItemLimit = txtBatchLargeItemLimit.Text;
            // Index 0 stores the selected item's own text, while any other index is read as a
            // ComboBoxItem and stores its Value.
            if (cmbArchiveDatabase.SelectedIndex != 0) {
                currentBatchParameters.Priority = ((ComboBoxItem)cmbArchiveDatabase.SelectedItem).Value.ToString();
            }
            else {
                currentBatchParameters.Priority = cmbArchiveDatabase.SelectedItem.ToString();
            }
            // An unchecked date picker stores DateTime.MinValue, which is what Convert.ToDateTime
            // returns for null.
            if (dtpStartAfter.Checked) {
                currentBatchParameters.StartAfter = dtpStartAfter.Value;
            }
            else {
                currentBatchParameters.StartAfter = Convert.ToDateTime(null);
            }
            if (dtpCompleteAfter.Checked) {
                currentBatchParameters.CompleteAfter = dtpCompleteAfter.Value;
            }
            else {
                currentBatchParameters.CompleteAfter = Convert.ToDateTime(null);
            }

            SQLite database = new SQLite(registrySettings.InstallationPath, registrySettings.LogType, registrySettings.LogPath);
            int newMoveCount = 0;
            // Column 1 holds the mailbox address; column 0 is the row number assigned on import.
            // Only rows not yet stored for this domain are counted, so CreateBatch receives the
            // number of genuinely new moves. For example, five rows with two already stored gives
            // 3.
            foreach (ListViewItem item in lvMailboxQueue.Items) {
                if (!database.MailboxExists(item.SubItems[1].Text.ToString(), lblDomainName.Text)) {
                    newMoveCount++;
                }
            }
            // Moves are queued only when CreateBatch returns a positive id; otherwise the store's
            // error is shown and the dialog stays open.
            int batchId = database.CreateBatch(lblDomainName.Text, GetMoveOption(), newMoveCount, GetTargetDatabaseValue(cmbTargetDatabase.SelectedIndex), JsonConvert.SerializeObject(currentBatchParameters));
            if (batchId > 0) {
                foreach (ListViewItem item in lvMailboxQueue.Items) {
                    string mailbox = item.SubItems[1].Text.ToString();
                    // Checked again per mailbox so an existing move is never duplicated; two
                    // identical lines in the list are both counted above, yet only the first is
                    // queued if MailboxExists sees the earlier add.
                    if (!database.MailboxExists(mailbox, lblDomainName.Text)) {
                        // Each new mailbox is queued with the same target database value the batch
                        // was created with, serialized null extra data, and the new batch id.
                        database.AddMailbox(mailbox, lblDomainName.Text, GetTargetDatabaseValue(cmbTargetDatabase.SelectedIndex), _MoveStatus.Queued, JsonConvert.SerializeObject(null), batchId);
                    }
                }
            }
            else {
                MessageBox.Show(database.GetError());
                database.Close();
                return;
            }
            // The store is closed on both the success and the failure path. The dialog returns OK
            // only after every add loop has finished.
            database.Close();
            DialogResult = DialogResult.OK;
            Close();
        }

        private void browseButton_Click(object sender, EventArgs e) {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "";
            dialog.Title = "Select CSV file...";
            dialog.FilterIndex = 1;
            dialog.Multiselect = true;
            if (dialog.ShowDialog() != DialogResult.OK) {
                return;
            }
            txtMailbox.Text = dialog.FileName;
            // The list is cleared before the license check, so a rejected file leaves the queue
            // empty even though txtMailbox already shows its path. Any return inside this block
            // still disposes the reader.
            using (StreamReader reader = new StreamReader(dialog.OpenFile())) {
                string content = reader.ReadToEnd();
                lvMailboxQueue.Items.Clear();
                // Splits on CRLF only, so a file with bare LF endings becomes one line, and a
                // trailing CRLF adds an empty entry that counts toward the limit but is not listed.
                string[] lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                SQLite database = new SQLite(registrySettings.InstallationPath, registrySettings.LogType, registrySettings.LogPath);
                // The store is opened only long enough to read how many mailboxes it already
                // holds. That count is added to the file's line count in every limit check below.
                int moveCount = database.GetTotalMailboxCount();
                database.Close();
                // Any exception from the licensing calls falls back to the same limit of 2 used
                // for an invalid key. This includes Decimal.ToInt32 overflowing on a count too
                // large for an int.
                try {
                    ElvoTra.Licensing licensing = new ElvoTra.Licensing();
                    if (Convert.ToBoolean(licensing.CheckLicenseKey(registrySettings.GUID))) {
                        int mailboxLimit = 0;
                        bool perUser = Convert.ToBoolean(licensing.HasPerUserLicensing);
                        bool hasBase = Convert.ToBoolean(licensing.HasBaseLicensing);
                        licensing.Refresh();
                        bool hasArchive = Convert.ToBoolean(licensing.HasArchiveMailboxLicensing);
                        if (Convert.ToBoolean(licensing.HasMailboxCountLimit)) {
                            mailboxLimit = Decimal.ToInt32(licensing.TotalLicensedMailboxCount);
                        }
                        // A per-user license with base licensing is rejected outright, whatever
                        // the counts.
                        if (perUser) {
                            if (hasBase) {
                                MessageBox.Show("", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return;
                            }
                            // Because the test is >=, the total must stay strictly below the
                            // limit. With a limit of 100 and 97 stored mailboxes, a 3-line file
                            // gives 100 and is refused, while a 2-line file gives 99 and is
                            // accepted.
                            if (moveCount + lines.Length >= mailboxLimit) {
                                MessageBox.Show("", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return;
                            }
                        }
                        else {
                            // Without archive licensing the limit becomes 2. An empty store
                            // therefore accepts only a one-line file: 0 + 1 < 2.
                            if (!hasArchive) {
                                mailboxLimit = 2;
                            }
                            if (moveCount + lines.Length >= mailboxLimit) {
                                MessageBox.Show("", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return;
                            }
                        }
                    }
                    else {
                        if (moveCount + lines.Length >= 2) {
                            MessageBox.Show("", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }
                    }
                }
                catch (Exception) {
                    if (moveCount + lines.Length >= 2) {
                        MessageBox.Show("", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                // Numbers advance only for non-empty lines, so after the loop number is one past
                // the last row. For example, three mailboxes give rows 1 to 3, leave number at 4,
                // and show a count of 3.
                int number = 1;
                foreach (string line in lines) {
                    if (line == "") {
                        continue;
                    }
                    ListViewItem item = new ListViewItem(new string[] { number.ToString(), line.ToString() });
                    item.Checked = false;
                    lvMailboxQueue.Items.Add(item);
                    number++;
                }
                SetControlsEnabled(true);
                lblQueuedMailboxCount.Text = string.Format("", number - 1);
                // The start button is enabled only when the prepare or start-move option is
                // already checked.
                if (chkPrepareOption.Checked || chkStartMoveOption.Checked) {
                    btnStartMove.Enabled = true;
                    return;
                }
                btnStartMove.Enabled = false;
            }
        }

        /// <summary>
        /// The designer's component container is disposed only on an explicit dispose, not from a
        /// finalizer. The base form is always disposed afterwards.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && componentContainer != null) {
                componentContainer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
