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
        /// Starts a move request for the first selected mailbox. Copying security identifiers
        /// happens first, and if that step fails the error is only shown and the move request still
        /// goes ahead.
        /// </summary>
        private void StartMoveForSelected(ListView listView)
        {
            Cursor.Current = Cursors.WaitCursor;
            // Needs at least one selected item, or indexing SelectedItems throws.
            ListViewItem item = E15XwKIfAF.SelectedItems[0];
            if (Convert.ToBoolean(a1qX5elFMq.MigrateSID))
            {
                try
                {
                    // The same principal is passed as both the source and the target account name
                    // to CloneSid.
                    string principal = item.Tag.ToString();
                    // CloneSid takes the passwords as SecureString, so each stored plain string is
                    // copied into one character by character.
                    SecureString sourcePassword = new SecureString();
                    string password = a1qX5elFMq.SourceDCadminPwd;
                    for (int i = 0; i < password.Length; i++)
                        sourcePassword.AppendChar(password[i]);
                    SecureString targetPassword = new SecureString();
                    password = a1qX5elFMq.TargetDCadminPwd;
                    for (int i = 0; i < password.Length; i++)
                        targetPassword.AppendChar(password[i]);
                    SidCloner.CloneSid(principal, a1qX5elFMq.SourceDomain, a1qX5elFMq.SourceDC, a1qX5elFMq.SourceDCadmin, sourcePassword, principal, a1qX5elFMq.TargetDomain, a1qX5elFMq.TargetDC, a1qX5elFMq.TargetDCadmin, targetPassword);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, DecodeString(5288), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

            string mailbox = item.SubItems[1].Text;
            MbxMigOperations operations = new MbxMigOperations(a1qX5elFMq);
            // Everything below, including the database writes, runs only when the target accepted
            // the new move request.
            if (operations.NewMoveRequest(mailbox, DX3Xp2fehh.SelectedItem.ToString()))
            {
                SQLite database = new SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath);
                // Defaults to false, so a mailbox with neither move nor batch parameters stored
                // gets its new request suspended.
                bool startImmediately = false;
                MoveParameters moveParameters = Newtonsoft.Json.JsonConvert.DeserializeObject<MoveParameters>(database.GetMoveParameters(mailbox, DX3Xp2fehh.SelectedItem.ToString()));
                if (moveParameters != null)
                    startImmediately = moveParameters.StartImmediately;
                // Batch parameters are read after move parameters, so when both exist the batch
                // setting (AutoStart) wins.
                BatchParameters batchParameters = Newtonsoft.Json.JsonConvert.DeserializeObject<BatchParameters>(database.GetBatchParameters(tEGM26ddfu.Text, DX3Xp2fehh.SelectedItem.ToString()));
                if (batchParameters != null)
                    startImmediately = batchParameters.AutoStart;
                // The request is created first and suspended afterwards, so an unsuspended request
                // briefly exists on the target.
                if (!startImmediately)
                    operations.SuspendMoveRequest(mailbox, DX3Xp2fehh.SelectedItem.ToString());
                // The list is refreshed only when the database records the move as created.
                if (database.UpdateMailbox(mailbox, DX3Xp2fehh.SelectedItem.ToString(), _MoveStatus.Queued))
                    UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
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

        private void ShowMoveParametersDialog(ListView listView)
        {
            string mailbox = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;
            Form7 dialog = new Form7(a1qX5elFMq, DX3Xp2fehh.SelectedItem.ToString(), mailbox);
            dialog.ShowInTaskbar = false;
            dialog.StartPosition = FormStartPosition.CenterParent;
            if (dialog.ShowDialog() == DialogResult.OK)
                UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
        }

        private void ShowMailboxDialog(ListView listView)
        {
            string mailbox = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;
            Form7 dialog = new Form7(a1qX5elFMq, DX3Xp2fehh.SelectedItem.ToString(), mailbox, "", false, true);
            dialog.ShowInTaskbar = false;
            dialog.StartPosition = FormStartPosition.CenterParent;
            if (dialog.ShowDialog() == DialogResult.OK)
                UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
        }

        /// <summary>
        /// Menu actions are chosen by comparing the displayed item text, so changing a caption
        /// means changing the matching text here too. The checks are independent ifs rather than
        /// else-ifs, so distinct captions keep it to one action per click.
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

        private void ShowMoveStatistics(ListView listView)
        {
            Cursor.Current = Cursors.WaitCursor;
            string mailbox = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;
            // This overload builds the connection from the whole settings object, as when starting
            // a move.
            MbxMigOperations operations = new MbxMigOperations(a1qX5elFMq);
            MessageBox.Show(operations.GetDetailMessage(mailbox, DX3Xp2fehh.SelectedItem.ToString(), a1qX5elFMq.UseSsl), DecodeString(5326), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            operations.Dispose();
            Cursor.Current = Cursors.Default;
        }

        private void CutOverSelected(ListView listView)
        {
            Cursor.Current = Cursors.WaitCursor;
            string mailbox = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;
            MbxMigOperations operations = new MbxMigOperations(a1qX5elFMq);
            // The local status changes to ToCutOver only after the remote cut-over call reports
            // success.
            if (operations.ResumeMoveRequest(mailbox, DX3Xp2fehh.SelectedItem.ToString(), a1qX5elFMq.UseSsl))
            {
                SQLite database = new SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath);
                // A failed status write leaves the list as it was, even though cut-over has
                // already started remotely.
                if (database.UpdateMailbox(mailbox, DX3Xp2fehh.SelectedItem.ToString(), _MoveStatus.ToCutOver))
                    UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
                database.Close();
            }
            operations.Dispose();
            Cursor.Current = Cursors.Default;
        }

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

        private void RemoveSelectedMailbox(ListView listView)
        {
            Cursor.Current = Cursors.WaitCursor;
            string mailbox = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;
            // The wait cursor is already set while the confirmation box is open. Answering No
            // leaves the database untouched.
            if (MessageBox.Show(DecodeString(5358) + mailbox, DecodeString(3160), MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                SQLite database = new SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath);
                // Removal and both refreshes happen only when the mailbox is tracked under the
                // selected entry.
                if (database.MailboxExists(mailbox, DX3Xp2fehh.SelectedItem.ToString()))
                {
                    database.DeleteMailbox(mailbox, DX3Xp2fehh.SelectedItem.ToString());
                    UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == DecodeString(1514) ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
                    // The batch list is refreshed as well as the mailbox list after a removal.
                    LoadBatches();
                }
                database.Close();
            }
            Cursor.Current = Cursors.Default;
        }
    }
}
