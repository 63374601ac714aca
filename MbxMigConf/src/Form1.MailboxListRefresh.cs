/*
 * Rebuilds the mailbox list and the single row of per-status counts for the selected domain,
 * reading both from a SQLite store on every call. UpdateUI notes roughly where the list was
 * scrolled, clears both controls and restyles the count columns. When a domain is chosen, it loads
 * the totals and the mailbox rows, passing through the sort column, sort order and status filter,
 * and maps each row's status fields to a label and a background colour. It then scrolls back near
 * the earlier position. The database handle is opened and closed inside the call, and no state is
 * kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Principal;
using System.Security.AccessControl;
using System.ServiceProcess;
using LiveCharts;
using LiveCharts.Wpf;
using SIDCloner;
using MbxMigLib;
using Newtonsoft.Json;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        void UpdateUI(string sSortColumn, int iSortOrder, string sStatus = "")
        {
            // An empty sStatus shows "Ready" only when a real domain (index above 0) is chosen;
            // any other sStatus is shown as given.
            batchNameLabel.Text = (sStatus == string.Empty ? (domainComboBox.SelectedIndex > 0 ? "Ready" : "") : sStatus);

            int Counter = 0;
            int iMigrating = 0;
            int iMigrated = 0;
            int iRetries = 0;
            int iStaged = 0;
            int iQueued = 0;

            int iTopRow = 0;

            try
            {
                // The first column holds the 1-based row counter written below, so a top item of
                // "5" gives 15, a target ten rows further down. If there is no top item, the parse
                // fails and iTopRow stays 0.
                iTopRow = Convert.ToInt32(mailboxListView.TopItem.SubItems[0].Text) + 10;

                // With 40 rows and a top item of "35", the target of 45 is capped at 40, the last
                // row.
                if (iTopRow > mailboxListView.Items.Count)
                    iTopRow = mailboxListView.Items.Count;
            }
            catch (Exception)
            {
            }

            // Clearing has to come after reading TopItem, because clearing removes the item the
            // scroll position was read from.
            mailboxListView.Items.Clear();

            mailboxCountsDataGridView.Rows.Clear();
            mailboxCountsDataGridView.ScrollBars = ScrollBars.None;
            mailboxCountsDataGridView.AllowUserToAddRows = false;

            foreach (DataGridViewColumn column in mailboxCountsDataGridView.Columns)
            {
                column.ValueType = typeof(int);
                column.DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                column.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                column.SortMode = DataGridViewColumnSortMode.NotSortable;

                // Header colours match the row colours set further down, e.g. Migrating
                // 172,229,238 equals 0xACE5EE for InProgress rows, and Retries 0,204,153 equals
                // 0x00CC99 for WaitingToResume rows.
                if (column.Name == "colMigrating")
                    column.HeaderCell.Style.BackColor = Color.FromArgb(172, 229, 238);
                else if (column.Name == "colQueued")
                    column.HeaderCell.Style.BackColor = Color.FromArgb(255, 191, 0);
                else if (column.Name == "colStaged")
                    column.HeaderCell.Style.BackColor = Color.FromArgb(221, 183, 138);
                else if (column.Name == "colRetries")
                    column.HeaderCell.Style.BackColor = Color.FromArgb(0, 204, 153);
                else if (column.Name == "colMigrated")
                    column.HeaderCell.Style.BackColor = Color.FromArgb(163, 193, 173);
            }

            // Index 0 is handled the same as having no selection, so every action control is
            // disabled.
            if (domainComboBox.SelectedIndex == 0 || domainComboBox.SelectedIndex == -1)
            {
                setupButton.Enabled = false;
                addMailboxesLinkLabel.Enabled = false;
                stopBatchLinkLabel.Enabled = false;
                extraOperationLinkLabel.Enabled = false;
            }
            else
            {
                setupButton.Enabled = true;

                SQLite db = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);

                // The counters are reset before each ref call so that each query fills them
                // starting from zero.
                iMigrated = 0;
                iMigrating = 0;
                iQueued = 0;
                iStaged = 0;
                iRetries = 0;

                bool result = db.GetAllMailboxCounts(domainComboBox.SelectedValue.ToString(), ref iMigrated, ref iMigrating, ref iQueued, ref iStaged, ref iRetries);

                // The count row is added only on success, so a failed query leaves the count grid
                // empty.
                if (result)
                    mailboxCountsDataGridView.Rows.Add(new object[] { iMigrating.ToString(), iQueued.ToString(), iStaged.ToString(), iRetries.ToString(), iMigrated.ToString() });

                // GetAllMoveMailboxes also fills these counters, but the totals shown come from
                // the earlier query.
                iMigrated = 0;
                iMigrating = 0;
                iQueued = 0;
                iStaged = 0;
                iRetries = 0;

                List<MailboxItem> mItems = new List<MailboxItem>();

                result = db.GetAllMoveMailboxes(domainComboBox.SelectedValue.ToString(), sSortColumn, iSortOrder, ref iMigrated, ref iMigrating, ref iQueued, ref iStaged, ref iRetries, ref mItems, sStatus);

                if (result)
                {
                    foreach (var m in mItems)
                    {
                        ListViewItem li;

                        MoveStatusDetail md = new MoveStatusDetail();

                        // An empty detail string leaves md null, which blanks the percent and
                        // detail columns and fails every "Delayed" check below.
                        if (m.MoveStatusDetail != string.Empty)
                            md = JsonConvert.DeserializeObject<MoveStatusDetail>(m.MoveStatusDetail);
                        else
                            md = null;

                        Counter++;

                        // The status label is chosen in order. First, a Job in WaitingToResume
                        // shows license or delay text. Next, any retry count masks Migrating and
                        // Failed, so a row with RetryCount 2 that is InProgress shows blank. Only
                        // then are InProgress and Failed checked.
                        li = new ListViewItem(new string[] {Counter.ToString(),
                        m.Alias,
                        m.OrderNumber,
                        m.Ticket,
                        m.TargetDeliveryDomain,
                        (m.SystemStatus == _SystemStatus.Job && m.MoveStatus == _MoveStatus.WaitingToResume ? (MigrationSettings.LicenseState == 0 ? "Licensed Throughput" : "Delayed") : 
                    (m.RetryCount > 0 ? (m.MoveStatus == _MoveStatus.Completed && m.JobStatus == _JobStatus.FailParent ? "Retry Limit Exceeded" : ((MigrationSettings.ThrottleState == 1) && (m.MoveStatus == _MoveStatus.Queued) && (md != null) && (md.StatusDetail.IndexOf("Estimating Import Time...") >= 0) ? "Delayed" : "")) :
                    (m.MoveStatus == _MoveStatus.InProgress ? "Migrating" :
                    (m.MoveStatus == _MoveStatus.Failed ? "Failed" :
                    ((MigrationSettings.ThrottleState == 1) && (m.MoveStatus == _MoveStatus.Queued) && (md != null) && (md.StatusDetail.IndexOf("Estimating Import Time...") >= 0) ? "Delayed" : ""))))),
                        m.StartTime,
                        (md == null ? "" : String.Format("{0}", md.PercentComplete)),
                        (m.MoveStatus == _MoveStatus.Completed ? m.FinalComplete : (md == null ? "" : String.Format("{0} {1}", md.StatusTime, md.StatusDetail)))
                        });

                        // Tag carries the mailbox value separately from the displayed alias.
                        li.Tag = m.Mailbox;

                        // Failed rows also get white text so that it stays readable on the red
                        // background.
                        switch (m.MoveStatus)
                        {
                            case _MoveStatus.Failed:
                                li.BackColor = Color.FromArgb(0xFF0000);
                                li.ForeColor = Color.FromArgb(0xFFFFFF);
                                break;
                            case _MoveStatus.Queued:
                                li.BackColor = Color.FromArgb(0xFFBF00);
                                break;
                            case _MoveStatus.Staged:
                                li.BackColor = Color.FromArgb(0xDDB78A);
                                break;
                            case _MoveStatus.WaitingToResume:
                                li.BackColor = Color.FromArgb(0x00CC99);
                                break;
                            case _MoveStatus.InProgress:
                                li.BackColor = Color.FromArgb(0xACE5EE);
                                break;
                            case _MoveStatus.Suspended:
                                li.BackColor = Color.FromArgb(0x00ECB1);
                                break;
                            default:
                                li.BackColor = Color.FromArgb(0xFFFFFF);
                                break;
                        }

                        mailboxListView.Items.Add(li);
                    }

                    // The placeholder row appears only when the query succeeded with no rows; its
                    // "0" still parses on the next refresh.
                    if (Counter == 0)
                        mailboxListView.Items.Add(new ListViewItem(new string[] { 0.ToString(), "No mailboxes found", "", "", "", "", "", "", "" }));
                }

                db.Close();
            }

            // Clears the default highlight on the count row's current cell.
            if (mailboxCountsDataGridView.Rows.Count > 0 && mailboxCountsDataGridView.CurrentCell != null)
                mailboxCountsDataGridView.CurrentCell.Selected = false;

            try
            {
                // Subtracting one turns the 1-based counter into a 0-based index; any error from
                // the call is ignored.
                mailboxListView.EnsureVisible(iTopRow - 1);
            }
            catch (Exception)
            {
            }
        }
    }
}
