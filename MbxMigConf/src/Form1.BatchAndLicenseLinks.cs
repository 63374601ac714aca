/*
 * Event handlers on the main form that act on the selected migration batch, the domain and the
 * mailbox list. Batch start and stop pick either the on-premises or the cloud calls of
 * MbxMigOperations from MigrationSettings.MigrationMethod, then on success update the stored batch
 * and reload the views. On failure they show GetError text. The license combo edits column 6 of
 * the mailbox row held in editedMailboxItem and writes changes to the SQLite store at once. Each
 * handler opens its own SQLite connection and closes it before returning.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MbxMigLib;
using Newtonsoft.Json;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartBatchLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
            // Batch options come from the store as JSON for this batch name and domain and are
            // deserialized here; they are passed to both the preparation and the batch call.
            BatchParameters batchParameters = JsonConvert.DeserializeObject<BatchParameters>(database.GetBatchParameters(batchNameLabel.Text, domainComboBox.SelectedItem.ToString()));
            MbxMigOperations mbxMigOperations = new MbxMigOperations(MigrationSettings);
            bool prepared = false;
            // Method 0 uses the on-premises calls and method 1 the Ex calls. With any other value
            // prepared stays false and the error box is shown. In method 0 the flag after
            // batchParameters is true only in connection mode 0. The SSL flag is true only when
            // the mode is not 0 and UseSsl converts to true, so mode 0 never asks for SSL.
            if (MigrationSettings.MigrationMethod == 0)
            {
                prepared = mbxMigOperations.MigrationEndpoint(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), batchParameters, MigrationSettings.ConnectionMode == 0, MigrationSettings.ConnectionMode != 0 && Convert.ToBoolean(MigrationSettings.UseSsl));
            }
            else if (MigrationSettings.MigrationMethod == 1)
            {
                // The cloud path always passes true for the connection flag and sends the
                // modern-auth setting instead of SSL.
                prepared = mbxMigOperations.MigrationEndpointEx(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), batchParameters, true, Convert.ToBoolean(MigrationSettings.UseModernAuth));
            }

            // Starting is attempted only after preparation succeeds. Either failure shows the
            // GetError text from the operations object.
            if (prepared)
            {
                // Collects the text of column 1 of each row in the mailbox list, in list order,
                // after an empty first entry.
                List<string> list = new List<string>();
                list.Add("");
                for (int i = 0; i < mailboxListView.Items.Count; i++)
                {
                    list.Add(mailboxListView.Items[i].SubItems[1].Text);
                }

                string mailboxCsv = string.Join("", list);
                bool flag = false;
                if (MigrationSettings.MigrationMethod == 0)
                {
                    // The server argument is TargetExchange in connection mode 0. In any other
                    // mode the selected domain name is passed instead.
                    flag = mbxMigOperations.MigrationBatch(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), mailboxCsv, ((ComboBoxItem)moveDatabaseComboBox.SelectedItem).Value.ToString(), (MigrationSettings.ConnectionMode == 0) ? MigrationSettings.TargetExchange : domainComboBox.SelectedItem.ToString(), MigrationSettings.TargetDomain, batchParameters, MigrationSettings.ConnectionMode == 0, MigrationSettings.ConnectionMode != 0 && Convert.ToBoolean(MigrationSettings.UseSsl));
                }
                else if (MigrationSettings.MigrationMethod == 1)
                {
                    flag = mbxMigOperations.MigrationBatchEx(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), mailboxCsv, ((ComboBoxItem)moveDatabaseComboBox.SelectedItem).Value.ToString(), (MigrationSettings.ConnectionMode == 0) ? MigrationSettings.TargetExchange : domainComboBox.SelectedItem.ToString(), MigrationSettings.TargetDomain, batchParameters, true, Convert.ToBoolean(MigrationSettings.UseModernAuth));
                }

                // The batch is recorded with its own name in both name arguments and an empty
                // final argument. The list is then reloaded at the index of the selected batch
                // row, so a batch row must be selected; otherwise SelectedItems[0] throws.
                if (flag)
                {
                    database.UpdateBatch(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), batchNameLabel.Text, "");
                    LoadBatches(true, migrationBatchListView.SelectedItems[0].Index);
                    updateDatabaseDropdownValues();
                }
                else
                {
                    MessageBox.Show(mbxMigOperations.GetError(), "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }
            else
            {
                MessageBox.Show(mbxMigOperations.GetError(), "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            // Cleanup runs on success and on both error paths, but not if an earlier call throws.
            mbxMigOperations.Dispose();
            database.Close();
            Cursor.Current = Cursors.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StopBatchLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
            MbxMigOperations mbxMigOperations = new MbxMigOperations(MigrationSettings);
            bool flag = false;
            // Uses the same mode and flag choice as the start handler. The stop call returns a
            // single flag, with no preparation step.
            if (MigrationSettings.MigrationMethod == 0)
            {
                flag = mbxMigOperations.StopOnPremisesBatch(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), MigrationSettings.ConnectionMode == 0, MigrationSettings.ConnectionMode != 0 && Convert.ToBoolean(MigrationSettings.UseSsl));
            }
            else if (MigrationSettings.MigrationMethod == 1)
            {
                flag = mbxMigOperations.StopCloudBatch(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), true, Convert.ToBoolean(MigrationSettings.UseModernAuth));
            }

            // Success refreshes the store, list and dropdowns as the start handler does, so the
            // same selected-row requirement holds.
            if (flag)
            {
                database.UpdateBatch(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), batchNameLabel.Text, "");
                LoadBatches(true, migrationBatchListView.SelectedItems[0].Index);
                updateDatabaseDropdownValues();
            }
            else
            {
                MessageBox.Show(mbxMigOperations.GetError(), "", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }

            mbxMigOperations.Dispose();
            database.Close();
            Cursor.Current = Cursors.Default;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LicenseCombo_Leave(object sender, EventArgs e)
        {
            // The store is written only when the combo text differs from the cell, which avoids a
            // database call when nothing changed. The new text is stored through
            // SetMailboxMoveDatabase, keyed by the address in column 1 and the selected domain.
            if (editedMailboxItem.SubItems[6].Text != licenseComboBox.Text)
            {
                SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
                database.SetMailboxMoveDatabase(editedMailboxItem.SubItems[1].Text, domainComboBox.SelectedItem.ToString(), licenseComboBox.Text);
                database.Close();
            }

            // The cell is updated and the combo hidden even when nothing was written.
            editedMailboxItem.SubItems[6].Text = licenseComboBox.Text;
            licenseComboBox.Visible = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LicenseCombo_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same steps as LicenseCombo_Leave, so picking an entry commits it at once without
            // waiting for focus to leave.
            if (editedMailboxItem.SubItems[6].Text != licenseComboBox.Text)
            {
                SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
                database.SetMailboxMoveDatabase(editedMailboxItem.SubItems[1].Text, domainComboBox.SelectedItem.ToString(), licenseComboBox.Text);
                database.Close();
            }

            editedMailboxItem.SubItems[6].Text = licenseComboBox.Text;
            licenseComboBox.Visible = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LicenseCombo_KeyPress(object sender, KeyPressEventArgs e)
        {
            char key = e.KeyChar;
            // Enter only hides the combo and leaves the saving to the other handlers. Escape (char
            // 27) first puts the cell's stored text back into the combo, so a later comparison
            // with the cell finds no change and nothing is written.
            if (key == '\r')
            {
                licenseComboBox.Visible = false;
            }
            else if (key == (char)27)
            {
                licenseComboBox.Text = editedMailboxItem.SubItems[6].Text;
                licenseComboBox.Visible = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DomainSettingsLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
            // The domain's stored detail JSON is deserialized and handed to Form2. The dialog is
            // skipped when Form2 reports err after construction.
            string domainDetail = database.GetAcceptedDomainDetail(domainComboBox.SelectedItem.ToString());
            Form2 domainForm = new Form2(domainComboBox.SelectedItem.ToString(), MigrationSettings, JsonConvert.DeserializeObject<AcceptedDomainDetailItem>(domainDetail));
            domainForm.ShowInTaskbar = false;
            domainForm.StartPosition = FormStartPosition.CenterParent;
            if (!domainForm.err && domainForm.ShowDialog() == DialogResult.OK)
            {
                // On OK a new detail object is built from only the usage location and default
                // license read from the dialog. Its JSON replaces the stored detail for the
                // domain.
                AcceptedDomainDetailItem detail = new AcceptedDomainDetailItem();
                detail.UsageLocation = domainForm.usageLocation;
                detail.DefaultUserLicense = domainForm.defaultLicense;
                database.SetAcceptedDomainDetail(domainComboBox.SelectedItem.ToString(), JsonConvert.SerializeObject(detail));
            }

            database.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddMailboxesLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The batch name from column 1 of the selected batch row goes to Form9. Cancelling
            // returns before any database is opened.
            Form9 addForm = new Form9(domainComboBox.SelectedItem.ToString(), MigrationSettings, migrationBatchListView.SelectedItems[0].SubItems[1].Text);
            addForm.ShowInTaskbar = false;
            addForm.StartPosition = FormStartPosition.CenterParent;
            if (addForm.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            SQLite database = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
            // The chosen mailboxes are added as Queued to the selected batch. Their move database
            // is the value of the currently selected move-database entry.
            database.AddMailboxEx(addForm.toBeAdd, domainComboBox.SelectedItem.ToString(), GetComboValue(moveDatabaseComboBox.SelectedIndex), _MoveStatus.Queued, migrationBatchListView.SelectedItems[0].SubItems[1].Text);
            database.Close();
            // The mailbox view is reloaded with the current search text, status filter index and
            // batch name, so the new rows appear under the active filters.
            UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, (migrationBatchListView.SelectedItems[0].SubItems[1].Text == "") ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
            Helpers.SetText(accountPolicyStatsCheckBox, "", false, accountPolicyStatsToolTip, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetComboValue(int index)
        {
            // Walks the items counting positions and returns the Value of the item at index. For
            // example, with items A, B, C and index 1 it returns B's value. An index past the end,
            // or -1, never matches, so the loop ends on the last item and returns C's value. An
            // empty list returns "".
            int position = 0;
            string value = "";
            foreach (object item in moveDatabaseComboBox.Items)
            {
                value = (string)((ComboBoxItem)item).Value;
                if (position == index)
                {
                    break;
                }

                position++;
            }

            return value;
        }
    }
}
