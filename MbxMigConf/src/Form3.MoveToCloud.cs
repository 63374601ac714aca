/*
 * Runs a mailbox move to the cloud as a chain of steps logged in lvMoveSteps, where each step adds
 * a row through Exec and then marks the newest row DONE or ERROR through lv1item_update. The steps
 * check the mailbox, remove any target recipient that still exists, strip trustee permissions,
 * optionally prepare data, start a move request and apply the accepted domain's SMTP and mail-user
 * details. Each step works on its own MbxMigOperations built from registrySettings. On a failing
 * step the code reports the error, disposes the operations object, re-enables the controls and
 * returns. A timer handler separately polls moveThread and hides picMoveProgress once that thread
 * ends.
 */
using MbxMigLib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MbxMigConf {
    public partial class Form3 : Form {
        /// <summary>
        /// Timer tick. The handler waits until the worker thread has finished, then stops the
        /// timer, clears the thread reference and hides picMoveProgress. With no thread, it only stops
        /// the timer.
        /// </summary>
        private void tmrProgressPicturePoll_Tick(object sender, EventArgs e) {
            if (moveThread == null) {
                tmrProgressPicturePoll.Stop();
                return;
            }
            // Returning here leaves the timer running, so the check repeats on every tick until
            // the thread ends.
            if (moveThread.IsAlive) {
                return;
            }
            tmrProgressPicturePoll.Stop();
            // With the reference cleared, any later tick takes the null branch above.
            moveThread = null;
            picMoveProgress.Visible = false;
        }
        private void StartMoveToCloud() {
            // The mailbox name is read from the text box once, so edits made while the steps run
            // do not change the mailbox being moved.
            mailbox2Move = txtMailbox.Text;
            // ImageList appends in order, so Processing, Done and Error sit at indexes 0, 1 and 2
            // of the list handed to PopulateStatusList.
            var images = new ImageList();
            images.Images.Add(Properties.Resources.Processing);
            images.Images.Add(Properties.Resources.Done);
            images.Images.Add(Properties.Resources.Error);
            PopulateStatusList(images);
            var operations = new MbxMigOperations(registrySettings);
            Exec(CreateListViewItem("Checking mailbox"));
            Wait(100);
            _MoveStatus moveStatus;
            // The check step is a RemoveAllPermissions call on the mailbox itself, and a false
            // result ends the move before any other change is made.
            if (!operations.RemoveAllPermissions(mailbox2Move, lblDomainName.Text, true, false, false)) {
                // The status of the last list entry is updated, which is the entry that Exec
                // most recently added.
                lv1item_update(false, ListViewItem(lvMoveSteps.Items.Count - 1), "ERROR",
                    operations.GetError() == "" ? "Unknown error" : operations.GetError());
                operations.Dispose();
                SetControlsEnabled(true);
                return;
            }
            // Moved is the status recorded if the data-preparation step is not selected. It is
            // overwritten with Started once the move request is issued.
            moveStatus = _MoveStatus.Moved;
            lv1item_update(true, ListViewItem(lvMoveSteps.Items.Count - 1), "DONE", "Mailbox checked");
            Wait(500);
            // The accepted domain is matched case-insensitively, so "Contoso.com" matches a label
            // of "contoso.com". The first match supplies RootOU, and with no match targetDomain
            // stays empty when passed to UserExists.
            var targetDomain = "";
            for (var i = 0; i < registrySettings.AcceptedDomains.Count; i++) {
                if (registrySettings.AcceptedDomains[i].AcceptedDomain.ToLower() == lblDomainName.Text.ToLower()) {
                    targetDomain = registrySettings.AcceptedDomains[i].RootOU;
                    break;
                }
            }
            // The operations object is disposed and rebuilt between steps, so no step reuses the
            // previous step's instance.
            operations.Dispose();
            operations = new MbxMigOperations(registrySettings);
            Exec(CreateListViewItem("Checking target recipient"));
            Wait(100);
            // This flag is read only in the data-preparation step.
            var recipientWasMissing = false;
            if (operations.UserExists(mailbox2Move, lblDomainName.Text, targetDomain, true, Convert.ToBoolean(registrySettings.SvcRUserAllowMailboxRegex))) {
                lv1item_update(true, ListViewItem(lvMoveSteps.Items.Count - 1), "DONE", "Recipient still exists.");
                Wait(500);
                Exec(CreateListViewItem("Removing target recipient"));
                Wait(100);
                if (!operations.RemoveRecipient(lblDomainName.Text, mailbox2Move, true, Convert.ToBoolean(registrySettings.SvcRUserAllowMailboxRegex))) {
                    lv1item_update(false, ListViewItem(lvMoveSteps.Items.Count - 1), "ERROR", "Mailuser can not be removed.");
                    operations.Dispose();
                    SetControlsEnabled(true);
                    return;
                }
                lv1item_update(true, ListViewItem(lvMoveSteps.Items.Count - 1), "DONE", "Target recipient removed");
            } else {
                lv1item_update(true, ListViewItem(lvMoveSteps.Items.Count - 1), "DONE", "No target recipient found");
                recipientWasMissing = true;
            }
            Wait(500);
            operations.Dispose();
            operations = new MbxMigOperations(registrySettings);
            Exec(CreateListViewItem("Fix access"));
            Wait(100);
            var dependencies = new List<MailboxDependencyItem>();
            var primaryIdentity = string.Empty;
            // All three checks append to the same dependencies list through ref. CheckSendOnBehalf
            // may also fill primaryIdentity, which CheckSendAs then uses in place of the mailbox
            // name.
            var sendOnBehalf = operations.CheckSendOnBehalf(lblDomainName.Text, mailbox2Move, ref dependencies, ref primaryIdentity, false, false);
            var sendAs = operations.CheckSendAs(lblDomainName.Text, (primaryIdentity == string.Empty) ? mailbox2Move : primaryIdentity, ref dependencies, false, false);
            var fullAccess = operations.CheckFullAccess(lblDomainName.Text, mailbox2Move, ref dependencies, false, false);
            // The existing move request is fetched at this point and passed unchanged to
            // StartNewMoveRequest later.
            var moveRequest = operations.GetMoveRequest(mailbox2Move, lblDomainName.Text);
            var database = new SQLite(registrySettings.InstallationPath, registrySettings.LogType, registrySettings.LogPath);
            // The domain's exception list is split on commas and each entry is trimmed, so "a, b"
            // becomes "a" and "b".
            var excludedTrustees = database.GetAcceptedDomainExceptions(lblDomainName.Text).Split(new[] { ',' }).Select(trustee => trustee.Trim()).ToList();
            database.Dispose();
            operations.Dispose();
            operations = new MbxMigOperations(registrySettings);
            if (sendOnBehalf | sendAs | fullAccess) {
                var remainingDependencies = new List<MailboxDependencyItem>();
                foreach (var dependency in dependencies) {
                    // Contains is an exact, case-sensitive match against each dependency's
                    // Mailbox.
                    if (excludedTrustees.Contains(dependency.Mailbox)) {
                        continue;
                    }
                    remainingDependencies.Add(dependency);
                }
                var allRemoved = true;
                // Failures do not stop the loop. Every remaining trustee is attempted, and
                // AlreadyMoved marks which ones succeeded, so the error report can list partial
                // progress.
                foreach (var dependency in remainingDependencies) {
                    if (!operations.RemoveAllPermissions(dependency.Mailbox, lblDomainName.Text, false, true, Convert.ToBoolean(registrySettings.SvcRUserAllowMailboxRegex))) {
                        allRemoved = false;
                        continue;
                    }
                    dependency.AlreadyMoved = true;
                }
                if (!allRemoved) {
                    lv1item_update(false, ListViewItem(lvMoveSteps.Items.Count - 1), "ERROR", "Permissions could not be removed", remainingDependencies);
                    operations.Dispose();
                    SetControlsEnabled(true);
                    return;
                }
                lv1item_update(true, ListViewItem(lvMoveSteps.Items.Count - 1), "DONE", "Permissions removed");
            } else {
                lv1item_update(true, ListViewItem(lvMoveSteps.Items.Count - 1), "DONE", "No permissions to remove");
            }
            // The migration group step adds no status row, and its result is not checked, so it
            // cannot stop the move.
            if (registrySettings.MigrationGroup != "") {
                operations.AddToMigrationGroup(mailbox2Move, lblDomainName.Text, lblExchange.Text);
            }
            Wait(500);
            operations.Dispose();
            operations = new MbxMigOperations(registrySettings);
            if (chkPrepareOption.Checked) {
                Exec(CreateListViewItem("Prepare data for move"));
                Wait(100);
                // Because && short-circuits, SetSourceMailboxAsMoved runs only when no target
                // recipient was found. When one existed and was removed, this step passes without
                // that call.
                if (recipientWasMissing && !operations.SetSourceMailboxAsMoved(mailbox2Move, lblDomainName.Text)) {
                    lv1item_update(false, ListViewItem(lvMoveSteps.Items.Count - 1), "ERROR", operations.GetError());
                    operations.Dispose();
                    SetControlsEnabled(true);
                    return;
                }
                moveStatus = _MoveStatus.Started;
                lv1item_update(true, ListViewItem(lvMoveSteps.Items.Count - 1), "DONE", "Data prepared for move");
                Wait(500);
            }
            Wait(2000);
            // The "MigFnf_" string is passed as given and is not interpreted here.
            if (!operations.StartNewMoveRequest(lblDomainName.Text, mailbox2Move, moveRequest, "MigFnf_", true, true,
                Convert.ToBoolean(registrySettings.SvcRUserAllowMailboxRegex))) {
                lv1item_update(false, ListViewItem(lvMoveSteps.Items.Count - 1), "ERROR", operations.GetError());
                operations.Dispose();
                SetControlsEnabled(true);
                return;
            }
            var domainDatabase = new SQLite(registrySettings.InstallationPath, registrySettings.LogType, registrySettings.LogPath);
            // The domain detail is stored as JSON. A null result skips both follow-up steps, and
            // each step also requires its own field to be non-empty.
            var domainDetail = JsonConvert.DeserializeObject<AcceptedDomainDetailItem>(domainDatabase.GetAcceptedDomainDetail(lblDomainName.Text));
            domainDatabase.Dispose();
            if (domainDetail != null) {
                if (domainDetail.SmtpDomain != string.Empty) {
                    Wait(500);
                    // The results of AddSmtpAddress and EnableMailUser are not checked, so these
                    // calls never end the move.
                    operations.AddSmtpAddress(lblDomainName.Text, mailbox2Move, domainDetail.SmtpDomain, true,
                        Convert.ToBoolean(registrySettings.SvcRUserAllowMailboxRegex));
                }
                if (domainDetail.Name != string.Empty) {
                    Wait(500);
                    operations.EnableMailUser(lblDomainName.Text, mailbox2Move, domainDetail.Name, true, false);
                }
            }
            // From here on, moveStatus is Started on every path that reaches the database write.
            moveStatus = _MoveStatus.Started;
            operations.Dispose();
            // The status row is written only when data preparation was selected and chkStartMoveOption is
            // unchecked. On the other paths mailboxMoved stays unset, and SetControlsEnabled is not called
            // on return.
            if (!chkPrepareOption.Checked) {
                return;
            }
            if (chkStartMoveOption.Checked) {
                return;
            }
            var statusDatabase = new SQLite(registrySettings.InstallationPath, registrySettings.LogType, registrySettings.LogPath);
            // The row stores the target database value for the combo's selected index, the move
            // status and the current move parameters serialized as JSON.
            statusDatabase.AddMailbox(mailbox2Move, lblDomainName.Text, GetTargetDatabaseValue(cmbTargetDatabase.SelectedIndex), moveStatus, JsonConvert.SerializeObject(currentMoveParameters), 0);
            statusDatabase.Dispose();
            mailboxMoved = true;
            SetControlsEnabled(true);
        }
        /// <summary>
        /// The items are walked with a counter until the position equals the index, and that item's
        /// value is returned. With items A, B and C, index 1 gives B. An index outside the list,
        /// such as -1 when nothing is selected, lets the loop finish and return the last item's
        /// value, C, and an empty list returns "".
        /// </summary>
        private string GetTargetDatabaseValue(int index) {
            var position = 0;
            var value = "";
            foreach (ComboBoxItem item in cmbTargetDatabase.Items) {
                value = (string)item.Value;
                if (position == index) {
                    break;
                }
                position++;
            }
            return value;
        }
    }
}
