/*
 * Marshals UI updates for this form onto its UI thread and fills the target and archive database
 * pickers. Each setter checks InvokeRequired and, off the UI thread, re-invokes itself through
 * Invoke; on the UI thread it changes the control directly. GetAllDbValues first shows three
 * strings in labels, then branches on registrySettings.TargetServerType. Type 0 queries mailbox
 * databases through MbxMigOperations, saves them with SQLite and fills both combo boxes; type 1
 * fills them with "Automatic". Controls are then enabled or disabled to match the outcome.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Form3 : Form
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateFileIndicator(string msg)
        {
            // Off the UI thread, Invoke re-enters this method on the UI thread and blocks until it
            // returns; there InvokeRequired is false, so only the else branch runs.
            if (lblExchange.InvokeRequired)
            {
                Invoke(new Action<string>(UpdateFileIndicator), new object[] { msg });
            }
            else
            {
                lblExchange.Text = msg;
            }

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateOverallIndicator(string msg)
        {
            // The text goes to lblTenantId, using the same re-invoke pattern as the method above.
            if (lblTenantId.InvokeRequired)
            {
                Invoke(new Action<string>(UpdateOverallIndicator), new object[] { msg });
            }
            else
            {
                lblTenantId.Text = msg;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateProgressIndicator(string msg)
        {
            // The text goes to lblDomainName, using the same re-invoke pattern.
            if (lblDomainName.InvokeRequired)
            {
                Invoke(new Action<string>(UpdateProgressIndicator), new object[] { msg });
            }
            else
            {
                lblDomainName.Text = msg;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ClearComboBox(ComboBox box)
        {
            // The box is passed through Invoke, so the UI-thread call clears the same instance.
            if (box.InvokeRequired)
            {
                Invoke(new Action<ComboBox>(ClearComboBox), new object[] { box });
            }
            else
            {
                box.Items.Clear();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetDataIndex(ComboBox box, int i)
        {
            // SelectedIndex must lie within the box's current items or the assignment throws
            // ArgumentOutOfRangeException, raised on the UI thread.
            if (box.InvokeRequired)
            {
                Invoke(new Action<ComboBox, int>(SetDataIndex), new object[] { box, i });
            }
            else
            {
                box.SelectedIndex = i;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AddComboBoxItem(ComboBox box, ComboBoxItem data)
        {
            if (box.InvokeRequired)
            {
                Invoke(new Action<ComboBox, ComboBoxItem>(AddComboBoxItem), new object[] { box, data });
            }
            else
            {
                box.Items.Add(data);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetOptionControlsEnabled(bool en)
        {
            // Marshalling happens only when all five controls report InvokeRequired; otherwise all
            // five Enabled flags are set in the else branch.
            if (chkPrepareOption.InvokeRequired && chkStartMoveOption.InvokeRequired && grpDatabases.InvokeRequired && grpOptions.InvokeRequired && grpSchedule.InvokeRequired)
            {
                Invoke(new Action<bool>(SetOptionControlsEnabled), new object[] { en });
            }
            else
            {
                chkPrepareOption.Enabled = en;
                chkStartMoveOption.Enabled = en;
                grpDatabases.Enabled = en;
                grpOptions.Enabled = en;
                grpSchedule.Enabled = en;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetControlsEnabled(bool en)
        {
            // ControlBox is switched together with the buttons, so while disabled the window's
            // title-bar control box is hidden as well.
            if (btnStartMove.InvokeRequired)
            {
                Invoke(new Action<bool>(SetControlsEnabled), new object[] { en });
            }
            else
            {
                ControlBox = en;
                btnStartMove.Enabled = en;
                btnLoadMailboxes.Enabled = en;
                chkPrepareOption.Enabled = en;
                chkStartMoveOption.Enabled = en;
                grpDatabases.Enabled = en;
                grpOptions.Enabled = en;
                grpSchedule.Enabled = en;
                cmbTargetDatabase.Enabled = en;
                cmbArchiveDatabase.Enabled = en;
            }
        }
        /// <summary>
        /// fqdn_sec goes to lblExchange, utf to lblTenantId and fqdn to lblDomainName. midb and
        /// db_count are the database names to preselect in the target and archive boxes. di decides
        /// whether controls are enabled after a successful load.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetAllDbValues(MbxMigLib.RegistryValues conf, string fqdn, string fqdn_sec, string utf, bool di, string midb, string db_count)
        {
            UpdateFileIndicator(fqdn_sec);
            UpdateOverallIndicator(utf);
            UpdateProgressIndicator(fqdn);
            if (registrySettings.TargetServerType == 0)
            {
                MbxMigLib.MbxMigOperations msex = new MbxMigLib.MbxMigOperations(registrySettings.TargetExchange, registrySettings.TargetExchangeAdmin, registrySettings.TargetExchangeAdminPwd, registrySettings.LogType, registrySettings.LogPath);
                int dc = 0;
                List<MbxMigLib.DatabaseItem> dlist = new List<MbxMigLib.DatabaseItem>();
                // The count and list come back through ref; the bool result and the count together
                // decide success below.
                bool dbs = msex.GetAllMailboxDatabases(ref dc, ref dlist);
                // The returned list is saved before the success check, so a failed query still
                // writes whatever dlist holds; the store is closed right away.
                MbxMigLib.SQLite reg = new MbxMigLib.SQLite(registrySettings.InstallationPath, registrySettings.LogType, registrySettings.LogPath);
                reg.SetAllMailboxDatabases(dlist);
                reg.Close();
                // Failure path: each box gets the same single "Not available" item with an empty
                // value. All controls are disabled, and the method returns after disposing msex.
                if (!dbs || dc <= 0)
                {
                    ClearComboBox(cmbTargetDatabase);
                    ClearComboBox(cmbArchiveDatabase);
                    ComboBoxItem noDb = new ComboBoxItem();
                    noDb.Text = "Not available";
                    noDb.Value = "".ToString();
                    AddComboBoxItem(cmbTargetDatabase, noDb);
                    AddComboBoxItem(cmbArchiveDatabase, noDb);
                    SetDataIndex(cmbTargetDatabase, 0);
                    SetDataIndex(cmbArchiveDatabase, 0);
                    msex.Dispose();
                    SetControlsEnabled(false);
                    SetOptionControlsEnabled(false);
                    return;
                }
                bool srcFound = false;
                bool secFound = false;
                ClearComboBox(cmbTargetDatabase);
                ClearComboBox(cmbArchiveDatabase);
                // The archive box starts with a "Default" entry (value "1"), so archive indexes
                // run one above target indexes. For example, the first mounted database is index 0
                // in the target box and index 1 in the archive box.
                ComboBoxItem toExchHost = new ComboBoxItem();
                toExchHost.Text = "Default";
                toExchHost.Value = 1.ToString();
                AddComboBoxItem(cmbArchiveDatabase, toExchHost);
                for (int i = 0; i < dlist.Count; i++)
                {
                    // Unmounted databases are left out of both boxes.
                    if (!dlist[i].IsMounted)
                    {
                        continue;
                    }
                    ComboBoxItem toDb = new ComboBoxItem();
                    // The display text adds the size in parentheses, while Value keeps the bare
                    // database name used for matching below.
                    toDb.Text = string.Format("{0} ({1})", dlist[i].MailboxDatabase.ToString(), dlist[i].DatabaseSize.ToString());
                    toDb.Value = dlist[i].MailboxDatabase.ToString();
                    AddComboBoxItem(cmbTargetDatabase, toDb);
                    AddComboBoxItem(cmbArchiveDatabase, toDb);
                    // The match ignores case by comparing ToLower forms. Count - 1 selects the
                    // item just added, and if several items match, the last one stays selected.
                    if (toDb.Value.ToString().ToLower() == midb.ToLower())
                    {
                        SetDataIndex(cmbTargetDatabase, cmbTargetDatabase.Items.Count - 1);
                        srcFound = true;
                    }
                    if (toDb.Value.ToString().ToLower() == db_count.ToLower())
                    {
                        SetDataIndex(cmbArchiveDatabase, cmbArchiveDatabase.Items.Count - 1);
                        secFound = true;
                    }
                }
                // With no match, the target falls back to its first listed database and the
                // archive to "Default".
                if (!srcFound)
                {
                    SetDataIndex(cmbTargetDatabase, 0);
                }
                if (!secFound)
                {
                    SetDataIndex(cmbArchiveDatabase, 0);
                }
                // If di is false, the controls keep whatever enabled state they already had.
                if (di)
                {
                    SetControlsEnabled(true);
                    SetOptionControlsEnabled(true);
                }
                msex.Dispose();
            }
            else if (registrySettings.TargetServerType == 1)
            {
                // For type 1 no server is queried; both boxes offer only "Automatic", and controls
                // are always enabled. Any other type changes only the three labels.
                ClearComboBox(cmbTargetDatabase);
                ClearComboBox(cmbArchiveDatabase);
                ComboBoxItem hybridDb = new ComboBoxItem();
                hybridDb.Text = "Automatic";
                hybridDb.Value = "Automatic".ToString();
                AddComboBoxItem(cmbTargetDatabase, hybridDb);
                AddComboBoxItem(cmbArchiveDatabase, hybridDb);
                SetDataIndex(cmbTargetDatabase, 0);
                SetDataIndex(cmbArchiveDatabase, 0);
                SetControlsEnabled(true);
                SetOptionControlsEnabled(true);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ListViewItem CreateListViewItem(string d)
        {
            // ImageIndex 2 points into the list view's SmallImageList, which PopulateStatusList
            // sets.
            ListViewItem r = new ListViewItem();
            r.Checked = false;
            r.ImageIndex = 2;
            // The item's own text stays empty, so d fills the second column and two blank columns
            // follow.
            r.SubItems.Add(d);
            r.SubItems.Add("");
            r.SubItems.Add("");
            return r;

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Wait(int ms)
        {
            // DoEvents first processes pending window messages so the UI can repaint; Sleep then
            // blocks the calling thread for ms milliseconds.
            Application.DoEvents();
            System.Threading.Thread.Sleep(ms);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PopulateStatusList(ImageList img)
        {
            if (lvMoveSteps.InvokeRequired)
            {
                Invoke(new Action<ImageList>(PopulateStatusList), new object[] { img });
            }
            else
            {
                // This image list is the one that CreateListViewItem's ImageIndex refers to.
                lvMoveSteps.SmallImageList = img;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Exec(ListViewItem e)
        {
            if (lvMoveSteps.InvokeRequired)
            {
                Invoke(new Action<ListViewItem>(Exec), new object[] { e });
            }
            else
            {
                lvMoveSteps.Items.Add(e);
                // After each added row, the text box shows the updated row count.
                rowNumberTextBox.Text = lvMoveSteps.Items.Count.ToString();
            }
        }
    }
}
