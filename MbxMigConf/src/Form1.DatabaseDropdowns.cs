/*
 * Refreshes the batch detail controls for the batch named in batchNameLabel under the selected
 * domain. It opens an SQLite store and reads four things: the mailbox databases, the batch's JSON
 * parameters, the batch's target database and the mailbox counters. It closes the store before any
 * combo box or link is changed. The archive and move combo boxes are then rebuilt and preselected
 * from the stored values. Which action links are enabled, and what they say, depends on the status
 * column of the selected list view row and on whether the completed count equals the total. A menu
 * click handler runs either LoadBatches or this refresh.
 */
using MbxMigLib;
using LiveCharts;
using LiveCharts.Wpf;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;


namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Once a batch name is set, domainComboBox.SelectedItem and
        /// migrationBatchListView.SelectedItems[0] are read without checks, so both must exist
        /// before this runs.
        /// </summary>
        void updateDatabaseDropdownValues()
        {
            // A placeholder or empty label means no batch is chosen, so selections are cleared,
            // the controls are disabled and the store is never opened.
            if (batchNameLabel.Text == "LABEL_TEXT_1" || batchNameLabel.Text == "")
            {
                archiveDatabaseComboBox.SelectedIndex = -1;
                moveDatabaseComboBox.SelectedIndex = -1;
                addMailboxesLinkLabel.Enabled = false;
                stopBatchLinkLabel.Enabled = false;
                extraOperationLinkLabel.Enabled = false;
                editProfileLinkLabel.Visible = false;
                startBatchLinkLabel.Enabled = false;
                archiveDatabaseComboBox.Enabled = false;
                moveDatabaseComboBox.Enabled = false;
                return;
            }
            editProfileLinkLabel.Visible = true;

            List<DatabaseItem> dbItems = new List<DatabaseItem>();

            // The store is opened for each call, and every read happens before the Close call
            // below.
            var _sqlite = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
            dbItems = _sqlite.GetAllMailboxDatabases();

            // ArchiveDatabase from these JSON parameters drives the archive preselection, and it
            // is also the fallback entry when no databases come back.
            BatchParameters _bParams = JsonConvert.DeserializeObject<BatchParameters>(_sqlite.GetBatchParameters(batchNameLabel.Text, domainComboBox.SelectedItem.ToString()));
            string selectedDb = _sqlite.GetBatchTargetDatabase(batchNameLabel.Text, domainComboBox.SelectedItem.ToString());

            int total = 0;
            int completed = 0;
            int running = 0;
            int queued = 0;
            int prepared = 0;
            List<MailboxItem> mbi = new List<MailboxItem>();
            // Only total and completed are used afterwards, to choose the status branch that
            // enables or disables the links.
            _sqlite.GetAllMoveMailboxes(domainComboBox.SelectedItem.ToString(), "", 0, ref total, ref prepared, ref running, ref queued, ref completed, ref mbi, batchNameLabel.Text);
            _sqlite.Close();

            // update (available) databases list
            archiveDatabaseComboBox.Items.Clear();
            moveDatabaseComboBox.Items.Clear();
            // When the list is null or empty, the else branch shows only the stored target and
            // archive names, each as a single preselected entry.
            if (dbItems != null && dbItems.Count > 0)
            {
                // The archive list always starts with this fixed entry. It is the fallback
                // selection when the stored archive database is not among the mounted databases.
                ComboBoxItem a = new ComboBoxItem();
                a.Text = "DATABASE_ITEM_TEXT_1";
                a.Value = "1";
                archiveDatabaseComboBox.Items.Add(a);

                bool dbExists = false;
                foreach (DatabaseItem dbItem in dbItems)
                {
                    // Unmounted databases are left out of both lists.
                    if (!dbItem.IsMounted)
                    {
                        continue;
                    }

                    ComboBoxItem _a = new ComboBoxItem();
                    // The text shows the name and size, while Value holds only the name, and the
                    // name is what the stored values are matched against, case-insensitively.
                    _a.Text = string.Format("{0} [{1}]", dbItem.MailboxDatabase, dbItem.DatabaseSize.ToString());
                    _a.Value = dbItem.MailboxDatabase;
                    archiveDatabaseComboBox.Items.Add(_a);

                    // select archive database
                    if (_bParams.ArchiveDatabase.ToLower() == dbItem.MailboxDatabase.ToLower())
                    {
                        // Count - 1 points at the item just appended, and because index 0 is the
                        // fixed entry, the first mounted database sits at index 1.
                        archiveDatabaseComboBox.SelectedIndex = archiveDatabaseComboBox.Items.Count - 1;
                        dbExists = true;
                    }

                    // The same item instance goes into the move list, which has no fixed entry, so
                    // there its index is one lower than in the archive list.
                    moveDatabaseComboBox.Items.Add(_a);
                    if (selectedDb.ToLower() == dbItem.MailboxDatabase.ToLower())
                    {
                        moveDatabaseComboBox.SelectedIndex = moveDatabaseComboBox.Items.Count - 1;
                    }
                }
                // No match means the stored archive database is unmounted or absent, so the fixed
                // entry at index 0 is chosen instead.
                if (dbExists == false)
                {
                    archiveDatabaseComboBox.SelectedIndex = 0;
                }
            }
            else
            {
                ComboBoxItem a = new ComboBoxItem();
                a.Text = "DATABASE_ITEM_PREFIX_1" + selectedDb;
                a.Value = selectedDb;
                moveDatabaseComboBox.Items.Add(a);
                moveDatabaseComboBox.SelectedIndex = 0;

                a = new ComboBoxItem();
                a.Text = "DATABASE_ITEM_PREFIX_1" + _bParams.ArchiveDatabase;
                a.Value = _bParams.ArchiveDatabase;
                archiveDatabaseComboBox.Items.Add(a);
                archiveDatabaseComboBox.SelectedIndex = 0;
            }

            // The text and position are reset on every refresh because the STATUS_3 branch changes
            // the text and moves the link 12 pixels right; without this reset the shift would add
            // up with each call.
            stopBatchLinkLabel.Text = "LINK_TEXT_1";
            extraOperationLinkLabel.Location = new Point(307, 164);

            // update states in gui
            string status = migrationBatchListView.SelectedItems[0].SubItems[2].Text;
            // An empty status means the batch has not started, so starting it and choosing
            // databases are allowed; adding mailboxes waits until completed equals total, for
            // example 5 of 5, or 0 of 0.
            if (completed != total && status == string.Empty)
            {
                addMailboxesLinkLabel.Enabled = false;
                stopBatchLinkLabel.Enabled = false;
                extraOperationLinkLabel.Enabled = false;
                editProfileLinkLabel.Enabled = true;
                editProfileLinkLabel.Text = "LINK_TEXT_2";
                startBatchLinkLabel.Enabled = true;
                archiveDatabaseComboBox.Enabled = true;
                moveDatabaseComboBox.Enabled = true;
            }
            else if (completed == total && status == string.Empty)
            {
                addMailboxesLinkLabel.Enabled = true;
                stopBatchLinkLabel.Enabled = false;
                extraOperationLinkLabel.Enabled = false;
                editProfileLinkLabel.Enabled = true;
                editProfileLinkLabel.Text = "LINK_TEXT_2";
                startBatchLinkLabel.Enabled = true;
                archiveDatabaseComboBox.Enabled = true;
                moveDatabaseComboBox.Enabled = true;
            }
            else if (status.ToLower() == "STATUS_1".ToLower() || status.ToLower() == "STATUS_2".ToLower())
            {
                addMailboxesLinkLabel.Enabled = false;
                stopBatchLinkLabel.Enabled = true;
                extraOperationLinkLabel.Enabled = false;
                editProfileLinkLabel.Enabled = true;
                editProfileLinkLabel.Text = "LINK_TEXT_3";
                startBatchLinkLabel.Enabled = false;
                archiveDatabaseComboBox.Enabled = false;
                moveDatabaseComboBox.Enabled = false;
            }
            else if (status.ToLower() == "STATUS_3".ToLower())
            {
                addMailboxesLinkLabel.Enabled = false;
                stopBatchLinkLabel.Text = "LINK_TEXT_4";
                stopBatchLinkLabel.Enabled = true;
                extraOperationLinkLabel.Location = new Point(extraOperationLinkLabel.Location.X + 12, extraOperationLinkLabel.Location.Y);
                extraOperationLinkLabel.Enabled = true;
                editProfileLinkLabel.Enabled = true;
                editProfileLinkLabel.Text = "LINK_TEXT_3";
                startBatchLinkLabel.Enabled = false;
                archiveDatabaseComboBox.Enabled = false;
                moveDatabaseComboBox.Enabled = false;
            }
            else if (status.ToLower() == "STATUS_4".ToLower() || status.ToLower() == "STATUS_5".ToLower())
            {
                addMailboxesLinkLabel.Enabled = false;
                stopBatchLinkLabel.Enabled = false;
                extraOperationLinkLabel.Enabled = true;
                editProfileLinkLabel.Enabled = true;
                editProfileLinkLabel.Text = "LINK_TEXT_3";
                startBatchLinkLabel.Enabled = false;
                archiveDatabaseComboBox.Enabled = false;
                moveDatabaseComboBox.Enabled = false;
            }
            else if (status.ToLower() != "STATUS_4".ToLower())
            {
                addMailboxesLinkLabel.Enabled = false;
                stopBatchLinkLabel.Enabled = false;
                extraOperationLinkLabel.Enabled = false;
                editProfileLinkLabel.Enabled = true;
                editProfileLinkLabel.Text = "LINK_TEXT_3";
                startBatchLinkLabel.Enabled = false;
                archiveDatabaseComboBox.Enabled = false;
                moveDatabaseComboBox.Enabled = false;
            }
        }

        /// <summary>
        /// The clicked item's text decides the action, and senders that are not a MenuItem are
        /// ignored.
        /// </summary>
        private void menuItem_Click(object sender, EventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            if (menuItem == null)
            {
                return;
            }

            if (menuItem.Text == "MENU_TEXT_1")
            {
                LoadBatches();
            }
            // The two text checks run separately rather than as if/else, so both actions would run
            // if both texts matched.
            if (menuItem.Text == "MENU_TEXT_2")
            {
                updateDatabaseDropdownValues();
            }
        }
    }
}
