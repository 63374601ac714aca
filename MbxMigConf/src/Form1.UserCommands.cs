/*
 * Runs user-level commands against the mailbox list of the main form: removing a mailbox record,
 * editing its plan, starting a move, deleting a migrated user and queuing address updates. Each
 * command takes the UPN from column 1 of the first selected mailbox row and the domain from the
 * domain combo box. It opens a short-lived SQLite wrapper wherever the database is touched and
 * calls MbxMigOperations for directory or Exchange work. After a successful step it reloads the
 * job list through UpdateMigrationJobs with the current search text, status filter and selected
 * batch. SelectedItems[0] is read without a check, so a mailbox row, and for the refresh a batch
 * row, must be selected.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using MbxMigLib;
using Newtonsoft.Json;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {

        /// <summary>
        /// Removes only the local database record for the selected mailbox; no directory or
        /// Exchange call is made here.
        /// </summary>
        private void simpleButton5_Click(int e)
        {
            string upn;

            Cursor.Current = Cursors.WaitCursor;

            upn = mailboxListView.SelectedItems[0].SubItems[1].Text;

            // The using block disposes the database wrapper as soon as the delete returns, before
            // the list is rebuilt.
            using (SQLite mySqliteDB = new MbxMigLib.SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath))
            {

                if (mySqliteDB.DeleteMailbox(upn, domainComboBox.SelectedItem.ToString()))
                {
                    // The refresh runs only when the delete reports success. When the selected
                    // batch row shows the PendingDeleted text, an empty batch name is passed
                    // instead of that label.
                    this.UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
                }
            }

            Cursor.Current = Cursors.Default;

        }

        /// <summary>
        /// Opens the plan editor for the selected mailbox as a modal dialog.
        /// </summary>
        private void simpleButton3_Click(int e)
        {
            string upn;

            upn = mailboxListView.SelectedItems[0].SubItems[1].Text;

            Form7 editPlan = new Form7(MigrationSettings, domainComboBox.SelectedItem.ToString(), upn, "", false, false);

            // The license override is turned off for this dialog.
            editPlan.set_license_override( false);
            editPlan.StartPosition = FormStartPosition.CenterParent;

            // The job list is reloaded only when the dialog closes with OK; cancelling leaves it
            // untouched.
            if (editPlan.ShowDialog() == DialogResult.OK)
            {
                this.UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
            }
        }

        /// <summary>
        /// Starts a move for the selected mailbox. It validates the target domain first when a
        /// source directory is configured, then hands the stored move parameters to the engine
        /// chosen in the settings. On success it marks the record Pending. The migrationStatus
        /// argument is not read in this method.
        /// </summary>
        private void populateExistingUser(int migrationStatus, bool forceMove = false)
            {

            string upn;
            string emailAdress;
            MbxMigOperations mbxMigOperations;
            bool canMove = false;

            Cursor.Current = Cursors.WaitCursor;

            upn = mailboxListView.SelectedItems[0].SubItems[1].Text;
            emailAdress = mailboxListView.SelectedItems[0].SubItems[6].Text;

            MoveParameters moveParameters;

            int p;
            string domain;
            string userStatus;
            string ssn;

            // Keeps only the text two characters past the first colon, which drops the colon and
            // the character after it, so "abc: user@x" becomes "user@x". A value without a colon
            // is used unchanged.
            p = emailAdress.IndexOf(':');

            if (p != -1)
            {
                emailAdress = emailAdress.Substring(p + 2);
            }

            mbxMigOperations = new MbxMigLib.MbxMigOperations(MigrationSettings);

            // The move is allowed by default. Only the directory check below can clear this flag,
            // and that check runs only for target server type 0 with both a source DC and a source
            // domain set.
            canMove = true;

            if (MigrationSettings.SourceDC != "" && MigrationSettings.SourceDomain != "" && MigrationSettings.TargetServerType == 0)
            {
                using (SQLite mySqliteDB = new MbxMigLib.SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath))
                {
                    userStatus = mySqliteDB.GetSAMaccountName(upn, domainComboBox.SelectedItem.ToString());
                }

                ssn = "";

                // The stored account name is preferred; the source directory is queried only when
                // the database holds nothing for this user.
                if (userStatus == "")
                {
                    mbxMigOperations.GetUserSystemStatusByUPN(upn, domainComboBox.SelectedItem.ToString(), ref userStatus, ref ssn);
                }

                domain = "";

                // Finds the accepted domain matching the selected one, ignoring case, and takes
                // its target domain. The first match wins. If nothing matches, an empty string is
                // passed to the validity check.
                for (int i = 0; i < MigrationSettings.AcceptedDomains.Count; i++)
                {
                    if (MigrationSettings.AcceptedDomains[i].AcceptedDomain.ToLower() == domainComboBox.SelectedItem.ToString().ToLower())
                    {
                        domain = MigrationSettings.AcceptedDomains[i].TargetDomain;
                        break;
                    }
                }

                canMove = mbxMigOperations.CheckIfTargetDomainValid(userStatus, domainComboBox.SelectedItem.ToString(), domain, MigrationSettings.SourceDC, MigrationSettings.SourceDomain);
            }


            if (canMove)
            {
                using (SQLite mySqliteDB = new MbxMigLib.SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath))
                {
                    // Move parameters are stored per mailbox as a JSON string and are turned back
                    // into a MoveParameters object here.
                    moveParameters = JsonConvert.DeserializeObject<MoveParameters>(mySqliteDB.GetMoveParameters(upn, domainComboBox.SelectedItem.ToString()));

                    bool moved = false;

                    // Engine 0 uses moveApproved and engine 1 uses moveAutomatic. With any other
                    // value, moved stays false and the error dialog below is shown.
                    if (MigrationSettings.MigrationEngine == 0)
                    {
                        // For target server type 0, the configured target domain is passed. For
                        // any other type, the selected source domain is reused as the target.
                        moved = mbxMigOperations.moveApproved(upn, domainComboBox.SelectedItem.ToString(), emailAdress,
                            MigrationSettings.TargetServerType == 0 ? MigrationSettings.TargetDomain : domainComboBox.SelectedItem.ToString(),
                            MigrationSettings.ExchangeAuthentication, MigrationSettings.TargetExchange, moveParameters, forceMove, MigrationSettings.TargetServerType != 0);
                    }
                    else if (MigrationSettings.MigrationEngine == 1)
                    {
                        moved = mbxMigOperations.moveAutomatic(upn, domainComboBox.SelectedItem.ToString(), emailAdress,
                            MigrationSettings.TargetServerType == 0 ? MigrationSettings.TargetDomain : domainComboBox.SelectedItem.ToString(),
                            MigrationSettings.ExchangeAuthentication, MigrationSettings.TargetExchange, moveParameters, forceMove, true, Convert.ToBoolean(MigrationSettings.CheckLicenses));
                    }

                    if (moved)
                    {
                        // Pending is written only after the engine accepts the move, and the list
                        // is reloaded only if that update succeeds.
                        if (mySqliteDB.UpdateMailbox(upn, domainComboBox.SelectedItem.ToString(), _MoveStatus.Pending))
                        {
                            this.UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
                        }
                    }
                    else
                    {
                        // A forced move shows its message with the viewer caption and an
                        // information icon. A normal failure uses the product name and a hand
                        // icon.
                        MessageBox.Show(mbxMigOperations.GetError(), forceMove ? Properties.Resources.ViwerHeader : Application.ProductName, MessageBoxButtons.OK, forceMove ? MessageBoxIcon.Information : MessageBoxIcon.Hand);
                    }
                }
            }

            // The operations object is disposed whether or not the move was attempted.
            mbxMigOperations.Dispose();

            Cursor.Current = Cursors.Default;

        }

        /// <summary>
        /// Deletes a user after a Yes/No confirmation. The path depends on the target server type:
        /// type 0 deletes through Exchange with the admin credentials, then may clean up the
        /// source; type 1 calls RemoveUser. Any other type only resets the cursor.
        /// </summary>
        private void cmdDelNewUsers(int e)
        {
            string upn;
            string error;

            MbxMigOperations mbxMigOperations;

            Cursor.Current = Cursors.WaitCursor;

            upn = mailboxListView.SelectedItems[0].SubItems[1].Text;

            // Answering No skips all work; the cursor is still restored at the end.
            if (MessageBox.Show(string.Format(Properties.Resources.UG2JX_IrD, upn), Properties.Resources.SecurityAndCompliance, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (MigrationSettings.TargetServerType == 0)
                {
                    mbxMigOperations = new MbxMigLib.MbxMigOperations(MigrationSettings.TargetExchange, MigrationSettings.TargetExchangeAdmin, MigrationSettings.TargetExchangeAdminPwd, MigrationSettings.LogType, MigrationSettings.LogPath);

                    error = string.Empty;

                    // The legacy DN filled in here is passed to DeleteX500FromSourceMailbox below,
                    // even when the deletion itself failed.
                    if (mbxMigOperations.DeleteUser(upn, domainComboBox.SelectedItem.ToString(), ref error))
                    {
                        using (SQLite mySqliteDB = new MbxMigLib.SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath))
                        {
                            // The database record is removed only after the remote deletion
                            // succeeds, so a failed deletion leaves the mailbox listed.
                            if (mySqliteDB.DeleteMailbox(upn, domainComboBox.SelectedItem.ToString()))
                            {
                                this.UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(mbxMigOperations.GetError(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }

                    mbxMigOperations.Dispose();

                    // Source-side cleanup runs only for engine 0, through a fresh instance built
                    // from the full settings, because the first instance was created with
                    // target-only credentials.
                    if (MigrationSettings.MigrationEngine == 0)
                    {
                        mbxMigOperations = new MbxMigLib.MbxMigOperations(MigrationSettings);

                        mbxMigOperations.DeleteX500FromSourceMailbox(upn, domainComboBox.SelectedItem.ToString(), error);

                        mbxMigOperations.Dispose();
                    }
                }
                else if (MigrationSettings.TargetServerType == 1)
                {
                    mbxMigOperations = new MbxMigLib.MbxMigOperations(MigrationSettings);

                    if (mbxMigOperations.RemoveUser(upn, domainComboBox.SelectedItem.ToString()))
                    {
                        using (SQLite mySqliteDB = new MbxMigLib.SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath))
                        {
                            if (mySqliteDB.DeleteMailbox(upn, domainComboBox.SelectedItem.ToString()))
                            {
                                this.UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(mbxMigOperations.GetError(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }

                    mbxMigOperations.Dispose();
                }
            }

            Cursor.Current = Cursors.Default;

            return;
        }

        /// <summary>
        /// Processes the pending window messages once, then blocks the UI thread for the given
        /// time. Messages that arrive during the sleep wait until it ends.
        /// </summary>
        private void waitWithEvents(int milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Queues address updates for the selected user toward the source and cloud locations
        /// recorded for the selected accepted domain.
        /// </summary>
        private void btnLogUserConguration_Click(int e)
        {
            string upn;
            AcceptedDomainDetailItem acceptedDomain;

            Cursor.Current = Cursors.WaitCursor;

            upn = mailboxListView.SelectedItems[0].SubItems[1].Text;

            using (SQLite mySqliteDB = new MbxMigLib.SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath))
            {


               // The accepted domain detail is stored as JSON keyed by domain name. Nothing is
               // queued when no object comes back.
               acceptedDomain = JsonConvert.DeserializeObject<AcceptedDomainDetailItem>(mySqliteDB.GetAcceptedDomainDetail(domainComboBox.SelectedItem.ToString()));
            }


            if (acceptedDomain != null)
            {
                MbxMigOperations mbxMigOperations = new MbxMigLib.MbxMigOperations(MigrationSettings);



                // An empty Source skips the on-premises update. The final flag comes from the
                // UpdateTargetAddresses setting.
                if (acceptedDomain.Source != string.Empty)
                    mbxMigOperations.LogTargetUpdate(domainComboBox.SelectedItem.ToString(), upn, acceptedDomain.Source, true, Convert.ToBoolean(MigrationSettings.UpdateTargetAddresses));

                // Waits half a second, with one message pump first, between the two queue entries.
                waitWithEvents(500);

                // An empty SourceCloud skips the cloud queue entry, which is always logged with
                // its last flag false.
                if (acceptedDomain.SourceCloud != string.Empty)
                    mbxMigOperations.LogUpdateQueueCloud(domainComboBox.SelectedItem.ToString(), upn, acceptedDomain.SourceCloud, true, false);

                this.UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);

                mbxMigOperations.Dispose();
            }

            Cursor.Current = Cursors.Default;
        }
    }
}
