/*
 * Exposes the accepted-domains list view and domain combo box to other code, and drives the Setup
 * button's menu. Account setup first counts mailboxes in the SQLite store and checks the license,
 * then opens Form3 in account mode; directory setup opens Form3 in directory mode. After either
 * dialog, the job list is refreshed from the search text, the status filter and the first batch
 * row. Both paths call ToString on the combo box's selected item, so a domain must already be
 * selected.
 */
using MbxMigLib;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Reports how many rows the accepted-domains list view currently holds.
        /// </summary>
        public int GetListAcceptedDomainsCount()
        {
            return acceptedDomainsListView.Items.Count;
        }

        public void ListAcceptedDomainsItemsAdd(ListViewItem lvi)
        {
            acceptedDomainsListView.Items.Add(lvi);
        }

        public void AcceptedDomainsItemsAdd(ComboBoxItem item)
        {
            domainComboBox.Items.Add(item);
        }

        public void ListAcceptedDomainsItemsRemove(ListViewItem lvi)
        {
            acceptedDomainsListView.Items.Remove(lvi);
        }

        public void AcceptedDomainsItemsRemove(ComboBoxItem item)
        {
            domainComboBox.Items.Remove(item);
        }

        /// <summary>
        /// Has an empty body, so any event wired to it does nothing.
        /// </summary>
        private void IgnoreEvent(object sender, EventArgs e)
        {
        }

        private void btnSetup_Click(object sender, EventArgs e)
        {
            try
            {
                // Pops up a two-item menu at the cursor position, converted into the button's own
                // coordinates; both items share one click handler.
                new ContextMenu(new MenuItem[] {
                    new MenuItem("Account Setup", SetupMenuItem_Click),
                    new MenuItem("Active Directory", SetupMenuItem_Click)
                }).Show(setupButton, setupButton.PointToClient(Cursor.Position));
            }
            catch (Exception)
            {
                // If building or showing the menu throws for any reason, directory setup runs
                // directly instead.
                RunDirectorySetup();
            }
        }

        private void RunMigration()
        {
            // The store is opened only to read the total mailbox count and is closed before the
            // license check.
            SQLite sQLite = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
            int num = sQLite.GetTotalMailboxCount();
            sQLite.Close();
            try
            {
                ElvoTra.Licensing licensing = new ElvoTra.Licensing();
                // If the key check returns false, no limit is applied and the dialog opens.
                if (Convert.ToBoolean(licensing.CheckLicenseKey((string)MigrationSettings.License)))
                {
                    // Limit starts at 0 and is raised only for limited licenses or for unactivated
                    // non-free ones. For example, an unactivated paid key with 2 mailboxes gives
                    // limit 2, so the 2 >= 2 check stops the run.
                    int limit = 0;
                    bool isFree = licensing.IsFree;
                    bool isExpired = licensing.IsExpired;
                    _ = licensing.LicenseType;
                    bool isActivated = licensing.IsActivated;
                    if (licensing.IsLimited)
                    {
                        limit = licensing.MailboxLimit;
                    }

                    if (isFree)
                    {
                        if (isExpired)
                        {
                            MessageBox.Show("Your license has expired. It was valid for more than 7 days.\nPlease renew your licence.", "Unable to continue", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            return;
                        }
                    }
                    else if (!isActivated)
                    {
                        limit = 2;
                    }

                    if (num >= limit)
                    {
                        MessageBox.Show("Temporary glitch with registry permissions have been detected.\nPlease rerun wizard again to proceed.", "Unable to continue", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
            }
            catch (Exception)
            {
                // If licensing throws, the fixed cap of 2 is used instead.
                if (num >= 2)
                {
                    MessageBox.Show("Temporary glitch with registry permissions have been detected.\nPlease rerun wizard again to proceed.", "Unable to continue", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            // When MigType is 0, the Exchange mailbox setting is the second target; otherwise the
            // selected domain is passed twice. The final false selects account mode.
            Form3 form = new Form3(MigrationSettings, domainComboBox.SelectedItem.ToString(), (0 == MigrationSettings.MigType) ? MigrationSettings.MbxExchange : domainComboBox.SelectedItem.ToString(), MigrationSettings.AccessToken, MigrationSettings.TenantID, false);
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Text = "Account Setup";
            _ = form.ShowDialog();
            // The job list is refreshed only if the dialog reports that a mailbox was moved.
            if (!form.mailboxMoved)
            {
                return;
            }
            // A first batch row whose second column reads "1" is sent as an empty batch filter;
            // any other value is passed through.
            UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.Items[0].SubItems[1].Text == "1" ? "" : migrationBatchListView.Items[0].SubItems[1].Text);
        }

        private void RunDirectorySetup()
        {
            Form3 form = new Form3(MigrationSettings, domainComboBox.SelectedItem.ToString(), (0 == MigrationSettings.MigType) ? MigrationSettings.MbxExchange : domainComboBox.SelectedItem.ToString(), MigrationSettings.AccessToken, MigrationSettings.TenantID, true);
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Text = "Active Directory";
            // Anything but OK leaves the batches and the job list unchanged.
            if (form.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            LoadBatches(false, 0);
            try
            {
                // Errors here, such as an empty batch list, are swallowed, so the database
                // dropdown still refreshes.
                UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.Items[0].SubItems[1].Text == "1" ? "" : migrationBatchListView.Items[0].SubItems[1].Text);
            }
            catch (Exception) { }
            updateDatabaseDropdownValues();
        }
    }
}
