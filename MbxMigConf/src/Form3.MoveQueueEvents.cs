/*
 * Validates a mailbox move request on Form3, queues it and tracks its progress. The start handler
 * checks the mailbox and database fields and fills currentMoveParameters. It then rejects
 * mailboxes the SQLite store already lists, locks the inputs and starts a background thread chosen
 * by the source and target server types. A 100 ms timer polls that thread and restores the form
 * once it ends. The move-steps list view copies row details on click and opens error or dependency
 * details for rows whose third column is red.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    public partial class Form3 : Form
    {
        // Private Methods
        private void btnStart_Click(object sender, EventArgs e)
        {
            SQLite dBase;
            bool alreadyQueued;

            // An empty mailbox re-enables the start button and returns before any parameters are
            // built or any thread starts.
            if (txtMailbox.Text == "")
            {
                txtMailbox.Focus();
                btnStartMove.Enabled = true;
                return;
            }

            // Names starting with "Auto" skip the space check, so "Auto select" passes while "DB
            // 01" is rejected and selected for retyping.
            if (!txtTargetDatabaseOrBatchName.Text.StartsWith("Auto") && txtTargetDatabaseOrBatchName.Text.ToLower().Contains(" "))
            {
                MessageBox.Show("Please enter a valid target database.");
                txtTargetDatabaseOrBatchName.SelectionStart = 0;
                txtTargetDatabaseOrBatchName.SelectionLength = txtTargetDatabaseOrBatchName.Text.Length;
                txtTargetDatabaseOrBatchName.Focus();
                return;
            }

            // The archive database is only validated when the archive also moves, that is while
            // primary-only is unchecked.
            if (!chkPrimaryOnly.Checked)
            {
                if (!txtArchiveDatabase.Text.StartsWith("Auto") && txtArchiveDatabase.Text.ToLower().Contains(" "))
                {
                    MessageBox.Show("Please enter a valid archive database.");
                    txtArchiveDatabase.SelectionStart = 0;
                    txtArchiveDatabase.SelectionLength = txtArchiveDatabase.Text.Length;
                    txtArchiveDatabase.Focus();
                    return;
                }
            }

            // A new MoveParameters replaces the form-level field on each click, so values from an
            // earlier request are not carried over.
            currentMoveParameters = new MoveParameters();
            currentMoveParameters.TargetDatabase = txtTargetDatabaseOrBatchName.Text;
            currentMoveParameters.ArchiveDatabase = txtArchiveDatabase.Text;
            currentMoveParameters.PrimaryOnly = chkPrimaryOnly.Checked;
            currentMoveParameters.BadItemLimit = cmbBadItemLimit.SelectedItem.ToString();
            currentMoveParameters.SuspendWhenReadyToComplete = chkSuspendWhenReadyToComplete.Checked;
            currentMoveParameters.AcceptLargeDataLoss = chkAcceptLargeDataLoss.Checked;

            // The first entry of cmbArchiveDatabase is used as plain text, while later entries are
            // cast to ComboBoxItem and their Value becomes the priority.
            if (cmbArchiveDatabase.SelectedIndex != 0)
            {
                currentMoveParameters.Priority = ((ComboBoxItem)cmbArchiveDatabase.SelectedItem).Value.ToString();
            }
            else
            {
                currentMoveParameters.Priority = cmbArchiveDatabase.SelectedItem.ToString();
            }

            // An unchecked picker stores DateTime.MinValue, standing for no scheduled start; the
            // completion time below follows the same rule.
            if (dtpStartAfter.Checked)
            {
                currentMoveParameters.StartAfter = dtpStartAfter.Value;
            }
            else
            {
                currentMoveParameters.StartAfter = DateTime.MinValue;
            }

            if (dtpCompleteAfter.Checked)
            {
                currentMoveParameters.CompleteAfter = dtpCompleteAfter.Value;
            }
            else
            {
                currentMoveParameters.CompleteAfter = DateTime.MinValue;
            }

            // The store is opened only for the duplicate check and closed before any thread
            // starts.
            dBase = new SQLite(registrySettings.InstallationPath, registrySettings.LogType, registrySettings.LogPath);
            alreadyQueued = dBase.MailboxExists(txtMailbox.Text, lblDomainName.Text);
            dBase.Close();

            // The duplicate check uses the mailbox text together with the domain label, so the
            // same alias can be queued again under a different domain.
            if (alreadyQueued)
            {
                MessageBox.Show("This mailbox is already queued for a move.", "Mailbox Migration", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                txtMailbox.Focus();
                btnStartMove.Enabled = true;
                return;
            }

            // Hiding the control box keeps the form from being closed while the move thread runs;
            // mdlTimer_Tick shows it again once the thread finishes.
            ControlBox = false;

            btnStartMove.Enabled = false;
            btnLoadMailboxes.Enabled = false;
            chkPrepareOption.Enabled = false;
            chkStartMoveOption.Enabled = false;
            grpDatabases.Enabled = false;
            grpOptions.Enabled = false;
            grpSchedule.Enabled = false;
            cmbTargetDatabase.Enabled = false;
            cmbArchiveDatabase.Enabled = false;
            picMoveProgress.Visible = true;
            lvMoveSteps.Items.Clear();

            // Source/target type pairs 0/0, 0/1 and 1/0 start nextMailbox, StartMoveToCloud and
            // StartMoveForeground respectively; any other pair starts no thread.
            if (registrySettings.SourceServerType == 0)
            {
                if (registrySettings.TargetServerType == 0)
                {
                    moveThread = new Thread(nextMailbox);
                    moveThread.Start();
                }
                else if (registrySettings.TargetServerType == 1)
                {
                    moveThread = new Thread(StartMoveToCloud);
                    moveThread.Start();
                }
            }
            else if (registrySettings.SourceServerType == 1)
            {
                if (registrySettings.TargetServerType == 0)
                {
                    moveThread = new Thread(StartMoveForeground);
                    moveThread.Start();
                }
            }

            // Polling every 100 ms lets the UI thread notice the worker ending without blocking on
            // it.
            tmrMoveThreadPoll.Interval = 100;
            tmrMoveThreadPoll.Start();
        }

        private void lsvMoveQueue_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hitInfo;

            hitInfo = lvMoveSteps.HitTest(e.Location);

            // SubItem is null when the pointer is outside every row, and that check comes first so
            // hitInfo.Item is never read.
            if ((hitInfo.SubItem != null) && (hitInfo.SubItem == hitInfo.Item.SubItems[3]))
            {
                if (hitInfo.Item.SubItems[2].ForeColor == Color.Red)
                {
                    lvMoveSteps.Cursor = Cursors.Hand;
                    return;
                }
            }

            lvMoveSteps.Cursor = Cursors.Default;
        }

        private void lsvMoveQueue_Click(object sender, EventArgs e)
        {
            Point clickPoint;
            ListViewHitTestInfo hitInfo;
            ListViewItem entry;
            string mbxAlias, detailField;

            if (lvMoveSteps.SelectedItems.Count <= 0)
            {
                return;
            }

            // Click carries no coordinates, so the screen cursor position is converted to
            // list-view coordinates for the hit test.
            clickPoint = lvMoveSteps.PointToClient(Cursor.Position);
            hitInfo = lvMoveSteps.HitTest(clickPoint);

            // Any exception is swallowed, for example hitInfo.Item being null when the click lands
            // on empty space, so a stray click does nothing.
            try
            {
                int columnIndex = hitInfo.Item.SubItems.IndexOf(hitInfo.SubItem);
                entry = lvMoveSteps.SelectedItems[0];

                // Column 0 copies "alias (detail)", e.g. "user1 (Moved)", to the clipboard and
                // keeps it after the application exits.
                if (columnIndex == 0)
                {
                    mbxAlias = entry.SubItems[1].Text;
                    detailField = entry.SubItems[3].Text;
                    Clipboard.SetDataObject(string.Format("{0} ({1})", mbxAlias, detailField), true);
                }
                else if (columnIndex == 3)
                {
                    if (entry.SubItems[2].ForeColor == Color.Red)
                    {
                        // A null Tag means the row holds only error text, which is copied and
                        // shown; otherwise the Tag holds a dependency list shown modally in Form4.
                        if (hitInfo.Item.Tag == null)
                        {
                            Clipboard.SetDataObject(hitInfo.SubItem.Text, true);
                            MessageBox.Show(hitInfo.SubItem.Text, "Mailbox Migration", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                        else
                        {
                            Form4 dependencyForm = new Form4((List<MailboxDependencyItem>)hitInfo.Item.Tag);
                            dependencyForm.ShowInTaskbar = false;
                            dependencyForm.StartPosition = FormStartPosition.CenterParent;
                            dependencyForm.ShowDialog();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Prepare being checked always enables start; otherwise the button follows the start-move
        /// option.
        /// </summary>
        private void chkMoveOption_CheckedChanged(object sender, EventArgs e)
        {
            if (chkPrepareOption.Checked)
            {
                btnStartMove.Enabled = true;
                return;
            }

            if (chkStartMoveOption.Checked)
            {
                btnStartMove.Enabled = true;
            }
            else
            {
                btnStartMove.Enabled = false;
            }
        }

        /// <summary>
        /// Uses the same rule as chkMoveOption_CheckedChanged, so either handler leaves the button
        /// in the same state.
        /// </summary>
        private void chkMigrateOption_CheckedChanged(object sender, EventArgs e)
        {
            if (chkPrepareOption.Checked)
            {
                btnStartMove.Enabled = true;
                return;
            }

            if (chkStartMoveOption.Checked)
            {
                btnStartMove.Enabled = true;
            }
            else
            {
                btnStartMove.Enabled = false;
            }
        }

        //The winform timer is used to track task progress and restore the user interface once the move has finished
        private void mdlTimer_Tick(object sender, EventArgs e)
        {
            // With no thread to watch, the timer stops itself.
            if ((moveThread == null))
            {
                tmrMoveThreadPoll.Stop();
                return;
            }

            if ((moveThread.IsAlive))
            {
                return;
            }

            tmrMoveThreadPoll.Stop();
            // Clearing the reference lets the next click create a fresh thread.
            moveThread = null;
            picMoveProgress.Visible = false;

            // When mailboxMoved is false the start button is re-enabled for another attempt; the
            // disabled groups and combo boxes are not re-enabled here.
            if (mailboxMoved == false)
            {
                btnStartMove.Enabled = true;
            }

            ControlBox = true;
        }

        private void chkManageLocal_CheckedChanged(object sender, EventArgs e)
        {
            // The archive database entry stays editable only while primary-only is unchecked,
            // unless the isDirectorySetup flag is set.
            if (isDirectorySetup == false)
            {
                txtArchiveDatabase.Enabled = !chkPrimaryOnly.Checked;
            }
        }
    }
}
