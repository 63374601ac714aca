/*
 * Fills the accepted-domains list view and the domain filter combo box from
 * MigrationSettings.AcceptedDomains, using per-domain counts read through an SQLite helper, and
 * then lists mailbox database IDs in licenseComboBox. Two tooltip helpers set up an owner-drawn
 * ToolTip in error or info colors, and ToolTip_Draw paints it. A checkbox handler changes its
 * label depending on ufNXSaU7Am. A mouse-move handler changes the list view cursor over columns 7
 * to 9, and it finds failed domain rows by the red color set while the rows are built.
 */
using MbxMigLib;
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Security.Principal;
using System.ServiceProcess;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        #region Form Helpers & Validation

        /// <summary>
        /// filter becomes domainComboBox.SelectedIndex after the rebuild, so it must lie between -1
        /// and the number of accepted domains. 0 selects "All Domains" and n selects the nth
        /// domain. Rows are appended to acceptedDomainsListView, which is not cleared here.
        /// </summary>
        private void AddSafeDomainsToCombobox(int filter)
        {
            SQLite dbGetSafeDomains = new SQLite(MigrationSettings.InstallationPath, MigrationSettings.LogType, MigrationSettings.LogPath);

            List<DatabaseItem> SafeDomains = null;

            // Guarantees a selection in moveStatusFilterComboBox before the lists are rebuilt.
            if (moveStatusFilterComboBox.SelectedIndex == -1)
            {
                moveStatusFilterComboBox.SelectedIndex = 0;
            }

            domainComboBox.Items.Clear();

            ComboBoxItem item = new ComboBoxItem();
            item.Text = "All Domains";
            // The tag "0" marks the all-domains entry. Domain entries get tags "1", "2" and so on,
            // matching the row number in column 0.
            item.Tag = "0";
            domainComboBox.Items.Add(item);

            try
            {
                for (int i = 0; i < MigrationSettings.AcceptedDomains.Count; i++)
                {
                    // The counters start at 0 so a row can still be built when the stats query
                    // fails.
                    int CurrentCount = 0, RecipientCount = 0, Complete = 0, Incomplete = 0, Pending = 0;

                    bool CheckAD = dbGetSafeDomains.GetAcceptedDomainStats(MigrationSettings.AcceptedDomains[i].AcceptedDomain, ref CurrentCount, ref RecipientCount, ref Complete, ref Incomplete, ref Pending);

                    string[] arr = new string[10];

                    arr[0] = (i + 1).ToString();
                    arr[1] = MigrationSettings.AcceptedDomains[i].AcceptedDomain;
                    arr[2] = MigrationSettings.AcceptedDomains[i].RootOU;
                    arr[3] = RecipientCount.ToString();
                    arr[4] = Complete.ToString();
                    arr[5] = Incomplete.ToString();
                    arr[6] = Pending.ToString();
                    // Column 7 holds the current count on success. On failure it holds the
                    // helper's error text, or "Failed to query" when that text is empty.
                    arr[7] = CheckAD ? CurrentCount.ToString() : dbGetSafeDomains.GetError() == "" ? "Failed to query" : dbGetSafeDomains.GetError();
                    arr[8] = "NOT STARTED";
                    arr[9] = "NOT STARTED";

                    ListViewItem aditem = new ListViewItem(arr);

                    // UseItemStyleForSubItems must be false for the subitem's red color to show.
                    // The mouse-move handler also relies on this red to spot failed rows.
                    if (!CheckAD)
                    {
                        aditem.SubItems[7].ForeColor = Color.Red;
                        aditem.UseItemStyleForSubItems = false;
                    }

                    // Row shading alternates by the number of rows already present. The first row
                    // (count 0) gets WhiteSmoke and the second gets White.
                    aditem.BackColor = (acceptedDomainsListView.Items.Count % 2) == 0 ? Color.WhiteSmoke : Color.White;

                    acceptedDomainsListView.Items.Add(aditem);

                    item = new ComboBoxItem();
                    item.Text = MigrationSettings.AcceptedDomains[i].AcceptedDomain;
                    item.Tag = (i + 1).ToString();
                    domainComboBox.Items.Add(item);
                }
            }
            catch (Exception)
            {

            }

            domainComboBox.SelectedIndex = filter;

            licenseComboBox.Items.Clear();

            // Only the database IDs are listed. A null or empty result leaves licenseComboBox empty.
            SafeDomains = dbGetSafeDomains.GetAllMailboxDatabases();

            if (SafeDomains != null && SafeDomains.Count > 0)
            {
                foreach (DatabaseItem SafeD in SafeDomains)
                {
                    ComboBoxItem dbItem = new ComboBoxItem();
                    dbItem.Text = SafeD.MailboxDatabase.ToString();
                    dbItem.Tag = SafeD.MailboxDatabase.ToString();
                    licenseComboBox.Items.Add(dbItem);
                }
            }

            dbGetSafeDomains.Dispose();
        }

        /// <summary>
        /// Any tip already shown for a control that has tooltip text is hidden first, so the new
        /// one replaces it.
        /// </summary>
        private void ShowErrorToolTip(string text, ToolTip toolTip, Control control)
        {
            if (!string.IsNullOrEmpty(toolTip.GetToolTip(control)))
            {
                toolTip.Hide(control);
            }

            // With OwnerDraw set, ToolTip_Draw paints the tip, which applies the
            // red-on-light-yellow colors.
            toolTip.OwnerDraw = true;
            toolTip.ShowAlways = true;
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 500;
            toolTip.ReshowDelay = 500;
            toolTip.ForeColor = Color.Red;
            toolTip.BackColor = Color.LightYellow;
            toolTip.IsBalloon = false;

            // The tip appears 5 pixels right of and 10 pixels above the control's origin and stays
            // for 5000 ms.
            toolTip.Show(text.ToString(), control, 5, -10, 5000);
        }

        /// <summary>
        /// This matches ShowErrorToolTip except that it draws black text on white.
        /// </summary>
        private void ShowInfoToolTip(string text, ToolTip toolTip, Control control)
        {
            if (!string.IsNullOrEmpty(toolTip.GetToolTip(control)))
            {
                toolTip.Hide(control);
            }

            toolTip.OwnerDraw = true;
            toolTip.ShowAlways = true;
            toolTip.AutoPopDelay = 5000;
            toolTip.InitialDelay = 500;
            toolTip.ReshowDelay = 500;
            toolTip.ForeColor = Color.Black;
            toolTip.BackColor = Color.White;
            toolTip.IsBalloon = false;

            toolTip.Show(text.ToString(), control, 5, -10, 5000);
        }

        /// <summary>
        /// The tip is painted with its own ForeColor and BackColor, which the two Show helpers set
        /// before each display.
        /// </summary>
        private void ToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            e.DrawText();
        }

        private void ShowAccountPolicyStats_CheckedChanged(object sender, EventArgs e)
        {
            // When ufNXSaU7Am is false, the detailed label is used and true is passed. Otherwise
            // the short label is used with false. Both cases use the same tooltip text.
            if (!ufNXSaU7Am)
            {
                Helpers.SetText(accountPolicyStatsCheckBox, "         Detailed Account Policy Stats", true, accountPolicyStatsToolTip, "Complete collection of stats");
            }
            else
            {
                Helpers.SetText(accountPolicyStatsCheckBox, "         Account Policy Stats", false, accountPolicyStatsToolTip, "Complete collection of stats");
            }
        }

        private void ListView_DomainSyncStats_MouseMove(object sender, MouseEventArgs e)
        {
            var hitTest = acceptedDomainsListView.HitTest(e.Location);

            // SubItem is null when the pointer is not over a row. Columns 8 and 9 always qualify,
            // while column 7 qualifies only when it was colored red after a failed stats query.
            bool showHand = hitTest.SubItem != null
                && (hitTest.SubItem == hitTest.Item.SubItems[9]
                    || hitTest.SubItem == hitTest.Item.SubItems[8]
                    || (hitTest.SubItem == hitTest.Item.SubItems[7] && hitTest.Item.SubItems[7].ForeColor == Color.Red));

            if (showHand)
            {
                try
                {
                    // If creating the cursor from the loaded handle throws, the arrow cursor is
                    // used instead.
                    acceptedDomainsListView.Cursor = new Cursor(LoadCursorHandle(IntPtr.Zero, 32649));
                }
                catch (Exception)
                {
                    acceptedDomainsListView.Cursor = Cursors.Arrow;
                }
            }
            else
            {
                acceptedDomainsListView.Cursor = Cursors.Default;
            }
        }
        #endregion
    }
}
