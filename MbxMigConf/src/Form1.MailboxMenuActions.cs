/*
 * Runs the mailbox list's context-menu commands. Three click handlers compare the clicked item's
 * text with decoded captions and call an action on the mailbox in the first selected row. Actions
 * that change a move (start, cut over, remove) follow the same order: a call through
 * MbxMigOperations or a check in the local SQLite store, then a status change or delete in that
 * store, then a refresh through UpdateMigrationJobs. The refresh uses the search text, the status
 * filter and the selected batch. Every action takes the mailbox name from the second column of the
 * first selected row of mailboxListView and the domain from domainComboBox, so both must be
 * selected before a command runs.
 */
namespace MbxMigConf
{
    using MbxMigLib;
    using System;
    using System.Security;
    using SIDCloner;
    using System.Windows.Forms;

    public partial class Form1 : Form
    {
        /// <summary>
        /// Starts a move for the selected mailbox. When MigrateSID is on, it first clones the
        /// security identifier of the principal held in the row's Tag from the source domain to the
        /// target domain. It copies each admin password one character at a time into a SecureString
        /// for this. A cloning failure is shown in a message box, but the move request is still
        /// created afterwards.
        /// </summary>
        private void StartMoveForSelected(ListView listView)
        {
            Cursor.Current = Cursors.WaitCursor;
            ListViewItem item = mailboxListView.SelectedItems[0];
            if (Convert.ToBoolean(MigrationSettings.MigrateSID))
            {
                try
                {
                    string principal = item.Tag.ToString();
                    SecureString sourcePassword = new SecureString();
                    string password = MigrationSettings.SourceDCadminPwd;
                    for (int i = 0; i < password.Length; i++)
                        sourcePassword.AppendChar(password[i]);
                    SecureString targetPassword = new SecureString();
                    password = MigrationSettings.TargetDCadminPwd;
                    for (int i = 0; i < password.Length; i++)
                        targetPassword.AppendChar(password[i]);
                    // The same principal string is passed as both the source and the target
                    // account name.
                    SidCloner.CloneSid(principal, MigrationSettings.SourceDomain, MigrationSettings.SourceDC, MigrationSettings.SourceDCadmin, sourcePassword, principal, MigrationSettings.TargetDomain, MigrationSettings.TargetDC, MigrationSettings.TargetDCadmin, targetPassword);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, DecodeString(5288), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

            string mailbox = item.SubItems[1].Text;
            MbxMigOperations operations = new MbxMigOperations(MigrationSettings);
            if (operations.NewMoveRequest(mailbox, domainComboBox.SelectedItem.ToString()))
            {
                SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
                // The start flag defaults to false, so a request with no stored move or batch
                // parameters is suspended right after it is created. For example, StartImmediately
                // true with a batch AutoStart of false ends as false and suspends the request.
                bool startImmediately = false;
                MoveParameters moveParameters = Newtonsoft.Json.JsonConvert.DeserializeObject<MoveParameters>(database.GetMoveParameters(mailbox, domainComboBox.SelectedItem.ToString()));
                if (moveParameters != null)
                    startImmediately = moveParameters.StartImmediately;
                // Batch parameters are read after move parameters, so when both exist the batch
                // setting (AutoStart) wins.
                BatchParameters batchParameters = Newtonsoft.Json.JsonConvert.DeserializeObject<BatchParameters>(database.GetBatchParameters(batchNameLabel.Text, domainComboBox.SelectedItem.ToString()));
                if (batchParameters != null)
                    startImmediately = batchParameters.AutoStart;
                // A suspended request stays created but paused; CutOverSelected is the path that
                // later calls ResumeMoveRequest on it.
                if (!startImmediately)
                    operations.SuspendMoveRequest(mailbox, domainComboBox.SelectedItem.ToString());
                // The row is marked Queued whether or not the request was suspended, and the list
                // is refreshed only if the update reports success. For the batch filter, an empty
                // string is passed when the selected batch row's second column equals the caption
                // from DecodeString(1514); otherwise that column's text is used.
                if (database.UpdateMailbox(mailbox, domainComboBox.SelectedItem.ToString(), _MoveStatus.Queued))
                    UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
                database.Close();
            }
            else
            {
                // GetError is shown only on failure; operations is still disposed below on both
                // paths.
                MessageBox.Show(operations.GetError(), DecodeString(788), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            operations.Dispose();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Opens Form7 as a modal dialog centred on this form for the selected mailbox. The job
        /// list is refreshed only when the dialog returns OK, so cancelling leaves the grid as it
        /// was.
        /// </summary>
        private void ShowMoveParametersDialog(ListView listView)
        {
            string mailbox = mailboxListView.SelectedItems[0].SubItems[1].Text;
            Form7 dialog = new Form7(MigrationSettings, domainComboBox.SelectedItem.ToString(), mailbox);
            dialog.ShowInTaskbar = false;
            dialog.StartPosition = FormStartPosition.CenterParent;
            if (dialog.ShowDialog() == DialogResult.OK)
                UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
        }

        /// <summary>
        /// Uses Form7's six-argument constructor, with an empty string and the flags false and
        /// true, instead of the three-argument call in ShowMoveParametersDialog. The list is
        /// refreshed only on OK.
        /// </summary>
        private void ShowMailboxDialog(ListView listView)
        {
            string mailbox = mailboxListView.SelectedItems[0].SubItems[1].Text;
            Form7 dialog = new Form7(MigrationSettings, domainComboBox.SelectedItem.ToString(), mailbox, "", false, true);
            dialog.ShowInTaskbar = false;
            dialog.StartPosition = FormStartPosition.CenterParent;
            if (dialog.ShowDialog() == DialogResult.OK)
                UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
        }

        /// <summary>
        /// Each caption test is a separate if, so a caption that matches none of them does nothing.
        /// The list acted on is the control that opened the context menu (SourceControl), not a
        /// fixed field, so one handler can serve more than one list.
        /// </summary>
        private void ListViewMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            if (menuItem.Text == DecodeString(3700))
                SetAllItemsChecked((ListView)menuItem.GetContextMenu().SourceControl, false);
            if (menuItem.Text == DecodeString(5066))
                SetAllItemsChecked((ListView)menuItem.GetContextMenu().SourceControl, true);
            if (menuItem.Text == DecodeString(5118))
                CopyItemsToClipboard((ListView)menuItem.GetContextMenu().SourceControl);
            if (menuItem.Text == DecodeString(4054))
                ExportItemsToCsv((ListView)menuItem.GetContextMenu().SourceControl);
            if (menuItem.Text == DecodeString(5154))
                InvertItemsChecked((ListView)menuItem.GetContextMenu().SourceControl);
        }

        /// <summary>
        /// Handles the move submenu: one caption shows statistics for the selected mailbox, another
        /// starts its cut-over.
        /// </summary>
        private void MoveMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            if (menuItem.Text == DecodeString(5188))
                ShowMoveStatistics((ListView)menuItem.GetContextMenu().SourceControl);
            if (menuItem.Text == DecodeString(3666))
                CutOverSelected((ListView)menuItem.GetContextMenu().SourceControl);
        }

        /// <summary>
        /// Fetches the detailed move report for the selected mailbox and shows it in an information
        /// box. Nothing is written to the local store.
        /// </summary>
        private void ShowMoveStatistics(ListView listView)
        {
            Cursor.Current = Cursors.WaitCursor;
            string mailbox = mailboxListView.SelectedItems[0].SubItems[1].Text;
            // This overload builds the connection from the whole settings object, as when starting
            // a move.
            MbxMigOperations operations = new MbxMigOperations(MigrationSettings);
            MessageBox.Show(operations.GetDetailMessage(mailbox, domainComboBox.SelectedItem.ToString(), MigrationSettings.UseSsl), DecodeString(5326), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            operations.Dispose();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Resumes the selected mailbox's move request for cut-over. The row is marked ToCutOver
        /// and the list refreshed only when ResumeMoveRequest returns true. When it returns false,
        /// no message is shown and only the operations object is disposed.
        /// </summary>
        private void CutOverSelected(ListView listView)
        {
            Cursor.Current = Cursors.WaitCursor;
            string mailbox = mailboxListView.SelectedItems[0].SubItems[1].Text;
            MbxMigOperations operations = new MbxMigOperations(MigrationSettings);
            if (operations.ResumeMoveRequest(mailbox, domainComboBox.SelectedItem.ToString(), MigrationSettings.UseSsl))
            {
                SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
                if (database.UpdateMailbox(mailbox, domainComboBox.SelectedItem.ToString(), _MoveStatus.ToCutOver))
                    UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
                database.Close();
            }
            operations.Dispose();
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Routes the mailbox submenu either to removal or to the Form7 dialog in its six-argument
        /// mode.
        /// </summary>
        private void MailboxMenuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
                return;
            if (menuItem.Text == DecodeString(3730))
                RemoveSelectedMailbox((ListView)menuItem.GetContextMenu().SourceControl);
            if (menuItem.Text == DecodeString(5226))
                ShowMailboxDialog((ListView)menuItem.GetContextMenu().SourceControl);
        }

        /// <summary>
        /// Asks for confirmation, with the mailbox name added to the end of the prompt; answering
        /// No changes nothing. Only the local record is deleted here, and no MbxMigOperations call
        /// is made. The delete, the job-list refresh and the batch reload run only when
        /// MailboxExists finds the row for this mailbox and domain.
        /// </summary>
        private void RemoveSelectedMailbox(ListView listView)
        {
            Cursor.Current = Cursors.WaitCursor;
            string mailbox = mailboxListView.SelectedItems[0].SubItems[1].Text;
            if (MessageBox.Show(DecodeString(5358) + mailbox, DecodeString(3160), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
                if (database.MailboxExists(mailbox, domainComboBox.SelectedItem.ToString()))
                {
                    database.DeleteMailbox(mailbox, domainComboBox.SelectedItem.ToString());
                    UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
                    LoadBatches();
                }
                database.Close();
            }
            Cursor.Current = Cursors.Default;
        }
    }
}
