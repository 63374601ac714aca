/*
 * Rebuilds the migration-job list view from the local SQLite store for the domain selected in the
 * combo box. One row is added per mailbox record, with derived status text, context and detail
 * columns, and a background colour keyed on the move status. The row the user was scrolled to is
 * read before the list is cleared and restored after it is refilled.
 */
using MbxMigLib;
using Microsoft.Win32;
using Newtonsoft.Json;
using SIDCloner;
using System;
using System.Collections.Generic;
using System.DirectoryServices.ActiveDirectory;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        #region Migration Manager
        private void UpdateMigrationJobs(string resultSet, int migJobId, string p = "")
        {
            // An empty p gives the default caption "Migration jobs" when domains are loaded, or a
            // blank caption when none are. Otherwise p is shown, and the same p is passed on to
            // the query.
            batchNameLabel.Text = p == string.Empty ? domainComboBox.Items.Count > 0 ? "Migration jobs" : "" : p;

            int scrollIndex = 0;
            // The first column holds the 1-based running number, so a top row of "25" gives 35.
            // With only 30 rows that is clamped to 30. If there is no top row or its text isn't an
            // integer, the exception is swallowed and the index stays 0.
            try
            {
                // PERSIST EXISTING SCROLL INDEX.
                scrollIndex = int.Parse(mailboxListView.TopItem.SubItems[0].Text) + 10;

                if (scrollIndex > mailboxListView.Items.Count)
                    scrollIndex = mailboxListView.Items.Count;
            }
            catch (Exception) { }

            mailboxListView.Items.Clear();

            // With no domains loaded, nothing is queried and the list stays empty.
            if (domainComboBox.Items.Count > 0)
            {
                SQLite sqlite = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);

                int startIndex = 0, pageSize = 0;
                int totalResult = 0, totalSize = 0, totalResultForMigJob = 0;
                List<MailboxItem> mailboxes = new List<MailboxItem>();

                // The ref counters and paging values are filled by the call but only the mailbox
                // list is used here. A false result adds no rows.
                if (sqlite.GetAllMoveMailboxes(domainComboBox.SelectedItem.ToString(), resultSet, migJobId, ref startIndex, ref pageSize, ref totalResult, ref totalSize, ref totalResultForMigJob, ref mailboxes, p))
                {
                    int iterateIndex = 0;

                    try
                    {
                        // The status column is chosen like this: an allocated, pending record
                        // shows "Select Migration Type" when MigrationType is 0, else
                        // "Full/Delta". With synced bytes, success of both move and job shows
                        // "Sync Completed". Otherwise Completed and Failed map to "Completed" and
                        // "Errored". Failing those, a running move whose detail mentions "Initial
                        // Synchronization" shows "Full Seeding Started", but only when
                        // SkipFullSyncBeforeCutover is 1.
                        foreach (var migration in mailboxes)
                        {
                            MoveStatusDetail detail = new MoveStatusDetail();

                            // An empty MoveStatusDetail leaves detail null, and every column that
                            // reads it checks for null first.
                            if (migration.MoveStatusDetail != "")
                                detail = JsonConvert.DeserializeObject<MoveStatusDetail>(migration.MoveStatusDetail);
                            else
                                detail = null;

                            /* Add/update list view item */
                            ListViewItem mbxItem = new ListViewItem(new string[] { (++iterateIndex).ToString(), migration.Mailbox, migration.Mailbox, migration.SourceServer, migration.TargetServer,
                            (migration.SystemStatus == _SystemStatus.Allocated && migration.MoveStatus == _MoveStatus.Pending) ? MigrationSettings.MigrationType == 0 ? "Select Migration Type" : "Full/Delta" : migration.CompletionPercentageOutOfBytes > 0 ? (migration.MoveStatus == _MoveStatus.Success && migration.JobStatus == _JobStatus.Success) ? "Sync Completed" : ((MigrationSettings.SkipFullSyncBeforeCutover == 1 && migration.MoveStatus == _MoveStatus.Running) && (detail != null && detail.StatusDetail.IndexOf("Initial Synchronization") >= 0) ? "Full Seeding Started" : "") : (migration.MoveStatus == _MoveStatus.Completed) ? "Completed" : (migration.MoveStatus == _MoveStatus.Failed) ? "Errored" : ((MigrationSettings.SkipFullSyncBeforeCutover == 1 && migration.MoveStatus == _MoveStatus.Running) && (detail != null && detail.StatusDetail.IndexOf("Initial Synchronization") >= 0) ? "Full Seeding Started" : ""),
                            migration.DataSynced, (detail != null ? string.Concat("Context", detail.Context) : ""), (migration.MoveStatus == _MoveStatus.Success ? migration.CompletionTimestamp : detail == null ? "" : string.Concat("Name: ", detail.Reason, detail.StatusDetail)) });

                            // Keeps the record's GUID on the row, separate from its visible text.
                            mbxItem.Tag = migration.GUID;

                            _MoveStatus moveStatus = migration.MoveStatus;

                            /* Determine color of list item */
                            switch (moveStatus)
                            {
                                // The Failed case also sets the text colour, and statuses not
                                // listed fall to the same colour as Success.
                                case _MoveStatus.Completed:
                                    mbxItem.BackColor = Color.FromArgb(11331054);
                                    break;
                                case _MoveStatus.Running:
                                    mbxItem.BackColor = Color.FromArgb(16760576);
                                    break;
                                case _MoveStatus.Queued:
                                    mbxItem.BackColor = Color.FromArgb(14530442);
                                    break;
                                case _MoveStatus.Pending:
                                    mbxItem.BackColor = Color.FromArgb(52377);
                                    break;
                                case _MoveStatus.Success:
                                    mbxItem.BackColor = Color.FromArgb(16777215);
                                    break;
                                case _MoveStatus.Failed:
                                    mbxItem.BackColor = Color.FromArgb(16711680);
                                    mbxItem.ForeColor = Color.FromArgb(16777215);
                                    break;
                                case _MoveStatus.Stopped:
                                    mbxItem.BackColor = Color.FromArgb(60593);
                                    break;
                                default:
                                    mbxItem.BackColor = Color.FromArgb(16777215);
                                    break;
                            }

                            mailboxListView.Items.Add(mbxItem);
                        }
                    }
                    finally
                    {
                    }

                    // When no record came back, a single TOTALS row numbered 0 is shown instead of
                    // an empty list.
                    if (iterateIndex == 0)
                    {
                        ListViewItem totalsRow = new ListViewItem(new string[] { 0.ToString(), "TOTALS", "", "", "", "", "", "", "" });
                        mailboxListView.Items.Add(totalsRow);
                    }
                }

                sqlite.Close();
            }

            try
            {
                // EnsureVisible takes a zero-based index, so 30 becomes 29. A saved index of 0
                // gives -1, which throws and is ignored, leaving the view at the top.
                mailboxListView.EnsureVisible(scrollIndex - 1);
            }
            catch (Exception) { }
        }
        #endregion
    }

}
