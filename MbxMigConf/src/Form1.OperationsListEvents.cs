/*
 * Handles events in the main form's operations area. It sets the mouse cursor over the mailbox
 * list's action columns and refreshes the migration job list when the search text, the status
 * filter or a related selection changes. It also saves a batch's move or archive database through
 * SQLite and runs the configured extra operation on a batch. Every refresh calls
 * UpdateMigrationJobs with three values: the search text, the status filter index and the column 1
 * text of the first selected row in migrationBatchListView. Handlers that use the database open a
 * new SQLite object and close it after their calls.
 */
using System;
using System.Windows.Forms;
using MbxMigLib;
using Newtonsoft.Json;
using MbxMigConf.Properties;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Column 5 holds a status text. The hand cursor shows over column 5 only when that text is
        /// one of six resource messages, and over column 8 only when column 5 reads MsgDetails.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void operationsListView_MouseMove(object sender, MouseEventArgs e)
        {
            ListViewHitTestInfo hitTest = mailboxListView.HitTest(e.Location);
            bool showHand = false;
            // SubItem is compared by reference with the row's own subitem, so the check fails over
            // any other cell. A null SubItem means the pointer is over no cell, and the default
            // cursor is set.
            if (hitTest.SubItem != null && hitTest.SubItem == hitTest.Item.SubItems[5])
            {
                string text = hitTest.Item.SubItems[5].Text;
                showHand = text == Resources.Main.Strings.MsgFallbackSelect
                    || text == Resources.Main.Strings.MsgCertify
                    || text == Resources.Main.Strings.MsgIdentify
                    || text == Resources.Main.Strings.MsgFallback
                    || text == Resources.Main.Strings.MsgVerify
                    || text == Resources.Main.Strings.MsgDetails;
            }
            else if (hitTest.SubItem != null && hitTest.SubItem == hitTest.Item.SubItems[8])
            {
                // For example, a row whose column 5 reads MsgVerify gets the default cursor over
                // column 8.
                showHand = hitTest.Item.SubItems[5].Text == Resources.Main.Strings.MsgDetails;
            }

            if (showHand)
            {
                try
                {
                    // The cursor is built from the handle that LoadCursorHandle returns. If that
                    // throws, the standard Hand cursor is used instead.
                    mailboxListView.Cursor = new System.Windows.Forms.Cursor(LoadCursorHandle(IntPtr.Zero, 32649));
                }
                catch (Exception)
                {
                    mailboxListView.Cursor = System.Windows.Forms.Cursors.Hand;
                }
            }
            else
            {
                // The cursor is reset on every move, so the hand does not stay after the pointer
                // leaves a clickable cell.
                mailboxListView.Cursor = System.Windows.Forms.Cursors.Default;
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void cloudConfigOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The placeholder MsgSelect in the selected row's second column counts as no
                // selection and is passed as "".
                UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Resources.Main.Strings.MsgSelect ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
            }
            catch (Exception)
            {
                // Reading the selected row can throw, for example when no row is selected; the view
                // is then refreshed with no selection.
                UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, "");
            }
        }

        /// <summary>
        /// Search text of one to three characters skips the refresh. The list is filtered only from
        /// four characters on, or reset when the box is cleared. For example, "abc" does nothing
        /// and "abcd" refreshes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void cloudConfigText_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (mailboxSearchTextBox.Text.Length <= 3 && mailboxSearchTextBox.Text.Length != 0)
                {
                    return;
                }
                UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Resources.Main.Strings.MsgSelect ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
            }
            catch (Exception)
            {
                // Same length rule as above, so a failed read of the selected row never refreshes
                // for one to three characters.
                if (mailboxSearchTextBox.Text.Length > 3 || mailboxSearchTextBox.Text.Length == 0)
                {
                    UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, "");
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void profileOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any exception in the try block is swallowed. The wait cursor is still reset
            // afterwards, and the job list keeps its old contents.
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SQLite sqlite = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);
                // The move database value is the selected ComboBoxItem's Value. It is stored under
                // the batch label text and the selected domain, before the job list is refreshed.
                sqlite.SetBatchMoveDatabase(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), ((ComboBoxItem)moveDatabaseComboBox.SelectedItem).Value.ToString());
                UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Resources.Main.Strings.MsgSelect ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
                sqlite.Close();
            }
            catch (Exception)
            {
            }
            Cursor.Current = Cursors.Default;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void batchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                SQLite sqlite = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);

                // The stored profile JSON is loaded and only the archive database is changed before
                // it is written back, so the other saved parameters are kept.
                BatchParameters pbp = JsonConvert.DeserializeObject<BatchParameters>(sqlite.GetBatchParameters(batchNameLabel.Text, domainComboBox.SelectedItem.ToString()));
                BatchParameters p = new BatchParameters();
                p = pbp;

                // Index 0 stores the item's ToString text, while later indexes store a
                // ComboBoxItem's Value, so the first entry need not be a ComboBoxItem.
                if (archiveDatabaseComboBox.SelectedIndex == 0)
                {
                    p.ArchiveDatabase = archiveDatabaseComboBox.SelectedItem.ToString();
                }
                else
                {
                    p.ArchiveDatabase = ((ComboBoxItem)archiveDatabaseComboBox.SelectedItem).Value.ToString();
                }

                // The whole object is serialized again and saved as the parameters for this batch
                // and domain.
                sqlite.SetBatchMoveParameters(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), JsonConvert.SerializeObject(p));

                sqlite.Close();
            }
            catch (Exception)
            { }
            Cursor.Current = Cursors.Default;
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void editProfileLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A placeholder or empty profile name is passed as "". The fifth argument is true only
            // while the link reads LinkPrev. With no focused row in the operations list the mailbox is "".
            Form7 form7 = new Form7(MigrationSettings, domainComboBox.SelectedItem.ToString(), mailboxListView.FocusedItem?.SubItems[1].Text ?? "", batchNameLabel.Text == Resources.Main.Strings.MsgSelect || batchNameLabel.Text == "" ? "" : batchNameLabel.Text, editProfileLinkLabel.Text == Resources.Main.Strings.LinkPrev ? true : false, false);
            form7.ShowInTaskbar = false;
            form7.StartPosition = FormStartPosition.CenterParent;
            // The dialog is modal and centred on this form. Only an OK result refreshes the job
            // list and reloads the batches.
            if (form7.ShowDialog() == DialogResult.OK)
            {
                UpdateMigrationJobs(mailboxSearchTextBox.Text, moveStatusFilterComboBox.SelectedIndex, migrationBatchListView.SelectedItems[0].SubItems[1].Text == Resources.Main.Strings.MsgSelect ? "" : migrationBatchListView.SelectedItems[0].SubItems[1].Text);
                LoadBatches();
            }
        }

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void extraOperationLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            SQLite sqlite = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);

            MbxMigOperations OptsM = new MbxMigOperations(MigrationSettings);

            // performed stays false when ExtraOperationType is neither 0 nor 1, so such a setting
            // ends in the error message box.
            bool performed = false;
            if (MigrationSettings.ExtraOperationType == 0)
            {
                // The third argument is true for any nonzero mode. The fourth is true only when
                // the mode is nonzero and ExtraOperationOption converts to true, so with mode 0
                // both are false whatever the option holds.
                performed = OptsM.StartBatch(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), MigrationSettings.ExtraOperationMode != 0, MigrationSettings.ExtraOperationMode != 0 && Convert.ToBoolean(MigrationSettings.ExtraOperationOption));
            }
            else if (MigrationSettings.ExtraOperationType == 1)
            {
                // Type 1 always passes true as the third argument and takes the fourth from
                // ExtraOperationAlternateOption.
                performed = OptsM.StartBatchEx(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), true, Convert.ToBoolean(MigrationSettings.ExtraOperationAlternateOption));
            }

            if (performed)
            {
                // The batch label text is passed both as the batch and as the third argument,
                // together with the domain and the MsgExtraOpPerformed message.
                sqlite.AddLogEntry(batchNameLabel.Text, domainComboBox.SelectedItem.ToString(), batchNameLabel.Text, Resources.Main.Strings.MsgExtraOpPerformed);
                // LoadBatches is called first with true and the index of the selected batch row,
                // then with no arguments. Reading SelectedItems[0] requires a batch row to be
                // selected.
                LoadBatches(true, migrationBatchListView.SelectedItems[0].Index);
                LoadBatches();
            }
            else
            {
                // OptsM.GetError supplies the message text, and MsgErrPerformExtraOp supplies the
                // caption.
                MessageBox.Show(OptsM.GetError(), Resources.Main.Strings.MsgErrPerformExtraOp, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            }

            // OptsM is disposed and the database closed after both outcomes, before the cursor is
            // reset.
            OptsM.Dispose();
            sqlite.Close();
            Cursor.Current = Cursors.Default;
        }
    }
}
