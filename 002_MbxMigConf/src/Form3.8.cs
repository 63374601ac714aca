using System;
using System.IO;
using System.Windows.Forms;
using MbxMigLib;
using Newtonsoft.Json;

namespace MbxMigConf {
    public partial class Form3 : Form {

        /// <summary>
        /// Validates required fields in order and stops at the first empty one, selecting its text
        /// and focusing it; nothing is written to the database until every check passes.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e) {
            if (bH3ANDdGVe.Text == "") {
                MessageBox.Show("");
                bH3ANDdGVe.SelectionStart = 0;
                bH3ANDdGVe.SelectionLength = bH3ANDdGVe.Text.Length;
                bH3ANDdGVe.Focus();
                return;
            }
            if (zLCATAm2lc.Text == "") {
                MessageBox.Show("");
                zLCATAm2lc.SelectionStart = 0;
                zLCATAm2lc.SelectionLength = zLCATAm2lc.Text.Length;
                zLCATAm2lc.Focus();
                return;
            }
            if (nP3AiTsaI3.Text == "") {
                MessageBox.Show("");
                nP3AiTsaI3.SelectionStart = 0;
                nP3AiTsaI3.SelectionLength = nP3AiTsaI3.Text.Length;
                nP3AiTsaI3.Focus();
                return;
            }
            // Only an exactly empty box is rejected here; a box holding only spaces passes,
            // because the first test is already false.
            if (oJnAPflKgR.Text == "" && oJnAPflKgR.Text.Trim() == "") {
                MessageBox.Show("");
                oJnAPflKgR.SelectionStart = 0;
                oJnAPflKgR.SelectionLength = oJnAPflKgR.Text.Length;
                oJnAPflKgR.Focus();
                return;
            }
            if (W90AJADObO.Text == "" && W90AJADObO.Text.Trim() == "") {
                MessageBox.Show("");
                W90AJADObO.SelectionStart = 0;
                W90AJADObO.SelectionLength = W90AJADObO.Text.Length;
                W90AJADObO.Focus();
                return;
            }

            cWijPgRSUN = new BatchParameters();
            cWijPgRSUN.BatchName = bH3ANDdGVe.Text;
            cWijPgRSUN.TargetDatabase = zLCATAm2lc.Text;
            cWijPgRSUN.PrimaryOnly = ASOA64FSiC.Checked;
            cWijPgRSUN.ArchiveDatabase = nP3AiTsaI3.Text;
            cWijPgRSUN.ArchiveOnly = NCPAU4m0ay.Checked;
            cWijPgRSUN.SuspendWhenReadyToComplete = Dy8AwNsH37.Checked;
            cWijPgRSUN.BadItemLimit = oJnAPflKgR.Text;
            cWijPgRSUN.LargeItemLimit = W90AJADObO.Text;
            // Index 0 is stored as the item's own text; every other index is read as a
            // ComboBoxItem and its Value is used.
            if (hEqALLCh9m.SelectedIndex != 0) {
                cWijPgRSUN.Priority = ((ComboBoxItem)hEqALLCh9m.SelectedItem).Value.ToString();
            }
            else {
                cWijPgRSUN.Priority = hEqALLCh9m.SelectedItem.ToString();
            }
            if (kDHAvcLckU.Checked) {
                cWijPgRSUN.StartAfter = kDHAvcLckU.Value;
            }
            else {
                // Convert.ToDateTime(null) yields DateTime.MinValue, so an unchecked picker is
                // stored as that value.
                cWijPgRSUN.StartAfter = Convert.ToDateTime(null);
            }
            if (o7fAtajIOY.Checked) {
                cWijPgRSUN.CompleteAfter = o7fAtajIOY.Value;
            }
            else {
                cWijPgRSUN.CompleteAfter = Convert.ToDateTime(null);
            }

            // The first pass only counts mailboxes not already scheduled under this key, so the
            // batch is created with its final move count before any move is added.
            SQLite database = new SQLite(E1KjegUpDM.InstallationPath, E1KjegUpDM.LogType, E1KjegUpDM.LogPath);
            int newMoveCount = 0;
            foreach (ListViewItem item in kyiABtRiao.Items) {
                if (!database.MailboxExists(item.SubItems[1].Text.ToString(), uZrA4dGi9e.Text)) {
                    newMoveCount++;
                }
            }
            // Moves are queued only when CreateBatch returns a positive id; otherwise the batch is
            // not filled, but the dialog still closes with OK.
            int batchId = database.CreateBatch(uZrA4dGi9e.Text, GetMoveOption(), newMoveCount, Bg3jawVkcT(IviAj8lgal.SelectedIndex), JsonConvert.SerializeObject(cWijPgRSUN));
            if (batchId > 0) {
                foreach (ListViewItem item in kyiABtRiao.Items) {
                    string mailbox = item.SubItems[1].Text.ToString();
                    // Checked again per mailbox so an existing move is never duplicated; two
                    // identical lines in the list are both counted above, yet only the first is
                    // queued if MailboxExists sees the earlier add.
                    if (!database.MailboxExists(mailbox, uZrA4dGi9e.Text)) {
                        database.AddMailbox(mailbox, uZrA4dGi9e.Text, Bg3jawVkcT(IviAj8lgal.SelectedIndex), _MoveStatus.Queued, JsonConvert.SerializeObject(null), batchId);
                    }
                }
            }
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
            jBLjZjoDj8.Text = dialog.FileName;
            // Only the first selected file is read, even though several may be chosen.
            using (StreamReader reader = new StreamReader(dialog.OpenFile())) {
                string content = reader.ReadToEnd();
                kyiABtRiao.Items.Clear();
                // Splits on CRLF only, so a file with bare LF endings becomes one line, and a
                // trailing CRLF adds an empty entry that counts toward the limit and is listed.
                string[] lines = content.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                SQLite database = new SQLite(E1KjegUpDM.InstallationPath, E1KjegUpDM.LogType, E1KjegUpDM.LogPath);
                int moveCount = database.GetTotalMailboxCount();
                database.Close();
                try {
                    // Any failure creating or querying the licensing object falls back to the same
                    // two-mailbox limit as an invalid key.
                    ElvoTra.Licensing licensing = new ElvoTra.Licensing();
                    if (Convert.ToBoolean(licensing.CheckLicenseKey(E1KjegUpDM.GUID))) {
                        int mailboxLimit = 0;
                        bool perUser = Convert.ToBoolean(licensing.HasPerUserLicensing);
                        bool hasBase = Convert.ToBoolean(licensing.HasBaseLicensing);
                        // Refresh runs after the per-user and base flags are read, so only the
                        // archive flag and mailbox limit reflect refreshed state.
                        licensing.Refresh();
                        bool hasArchive = Convert.ToBoolean(licensing.HasArchiveMailboxLicensing);
                        if (Convert.ToBoolean(licensing.HasMailboxCountLimit)) {
                            mailboxLimit = Decimal.ToInt32(licensing.TotalLicensedMailboxCount);
                        }
                        if (perUser) {
                            if (hasBase) {
                                MessageBox.Show("", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return;
                            }
                            // The check uses >=, so the total must stay below the limit; with a
                            // limit of 10 and 7 existing moves, a 3-line file is refused.
                            if (moveCount + lines.Length >= mailboxLimit) {
                                MessageBox.Show("", "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                return;
                            }
                        }
                        else {
                            if (!hasArchive) {
                                // Without archive licensing the limit becomes 2, so existing moves
                                // plus lines must total at most 1.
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
                int number = 1;
                foreach (string line in lines) {
                    ListViewItem item = new ListViewItem(new string[] { number.ToString(), line.ToString() });
                    item.Checked = false;
                    kyiABtRiao.Items.Add(item);
                    number++;
                }
                SetControlsEnabled(true);
                // number starts at 1 and is incremented after each item, so number - 1 is the
                // count of lines listed.
                NIcAKiw5Ng.Text = string.Format("", (object)(number - 1));
                if (SqQAqjKqVO.Checked || jSaA0KtlC5.Checked) {
                    lJQAXFUpFs.Enabled = true;
                    return;
                }
                lJQAXFUpFs.Enabled = false;
            }
        }

        protected override void Dispose(bool disposing) {
            if (disposing && CnWjHKfSyN != null) {
                CnWjHKfSyN.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
