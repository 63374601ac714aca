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
            if (N6GA7gn6lh.InvokeRequired)
            {
                // Invoke runs this same method on the UI thread and blocks until it returns. There
                // InvokeRequired is false, so the else branch sets the text.
                Invoke(new Action<string>(UpdateFileIndicator), new object[] { msg });
            }
            else
            {
                N6GA7gn6lh.Text = msg;
            }

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateOverallIndicator(string msg)
        {
            if (lCqArH3YKi.InvokeRequired)
            {
                Invoke(new Action<string>(UpdateOverallIndicator), new object[] { msg });
            }
            else
            {
                lCqArH3YKi.Text = msg;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateProgressIndicator(string msg)
        {
            if (uZrA4dGi9e.InvokeRequired)
            {
                Invoke(new Action<string>(UpdateProgressIndicator), new object[] { msg });
            }
            else
            {
                uZrA4dGi9e.Text = msg;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ClearComboBox(ComboBox box)
        {
            // Combo box calls must run on the thread that owns the box, so worker threads are
            // marshalled here.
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
            // The other branch assigns Enabled on all five controls directly.
            if (SqQAqjKqVO.InvokeRequired && jSaA0KtlC5.InvokeRequired && dIsAdRholL.InvokeRequired && aL3Aperbqj.InvokeRequired && SDbAhAt4kX.InvokeRequired)
            {
                Invoke(new Action<bool>(SetOptionControlsEnabled), new object[] { en });
            }
            else
            {
                SqQAqjKqVO.Enabled = en;
                jSaA0KtlC5.Enabled = en;
                dIsAdRholL.Enabled = en;
                aL3Aperbqj.Enabled = en;
                SDbAhAt4kX.Enabled = en;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetControlsEnabled(bool en)
        {
            if (lJQAXFUpFs.InvokeRequired)
            {
                Invoke(new Action<bool>(SetControlsEnabled), new object[] { en });
            }
            else
            {
                // Hiding the control box removes the close button, so the window cannot be closed
                // while controls are disabled.
                ControlBox = en;
                lJQAXFUpFs.Enabled = en;
                joFAkrbUjh.Enabled = en;
                SqQAqjKqVO.Enabled = en;
                jSaA0KtlC5.Enabled = en;
                dIsAdRholL.Enabled = en;
                aL3Aperbqj.Enabled = en;
                SDbAhAt4kX.Enabled = en;
                IviAj8lgal.Enabled = en;
                hEqALLCh9m.Enabled = en;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void GetAllDbValues(MbxMigLib.RegistryValues conf, string fqdn, string fqdn_sec, string utf, bool di, string midb, string db_count)
        {
            UpdateFileIndicator(fqdn_sec);
            UpdateOverallIndicator(utf);
            UpdateProgressIndicator(fqdn);
            // Only targetMigration values 0 and 1 are handled; any other value leaves both
            // selectors and the enabled state untouched, after the three labels above are updated.
            if (E1KjegUpDM.TargetServerType == 0)
            {
                MbxMigLib.MbxMigOperations msex = new MbxMigLib.MbxMigOperations(E1KjegUpDM.TargetExchange, E1KjegUpDM.TargetExchangeAdmin, E1KjegUpDM.TargetExchangeAdminPwd, E1KjegUpDM.LogType, E1KjegUpDM.LogPath);
                int dc = 0;
                List<MbxMigLib.DatabaseItem> dlist = new List<MbxMigLib.DatabaseItem>();
                bool dbs = msex.GetAllMailboxDatabases(ref dc, ref dlist);
                // The fetched list is written to the store before the success check, so a failed
                // or empty query still overwrites what was stored with whatever dlist holds.
                MbxMigLib.SQLite reg = new MbxMigLib.SQLite(E1KjegUpDM.InstallationPath, E1KjegUpDM.LogType, E1KjegUpDM.LogPath);
                reg.SetAllMailboxDatabases(dlist);
                reg.Close();
                // Covers both a failed query and a count of zero. Each selector then holds a
                // single placeholder with an empty value, and all controls, including the form's
                // close box, are disabled.
                if (!dbs || dc <= 0)
                {
                    ClearComboBox(IviAj8lgal);
                    ClearComboBox(hEqALLCh9m);
                    // The same item instance goes into both selectors.
                    ComboBoxItem noDb = new ComboBoxItem();
                    noDb.Text = "Not available";
                    noDb.Value = "".ToString();
                    AddComboBoxItem(IviAj8lgal, noDb);
                    AddComboBoxItem(hEqALLCh9m, noDb);
                    SetDataIndex(IviAj8lgal, 0);
                    SetDataIndex(hEqALLCh9m, 0);
                    // msex is disposed on this early-return path as well as at the end of the
                    // normal path.
                    msex.Dispose();
                    SetControlsEnabled(false);
                    SetOptionControlsEnabled(false);
                    return;
                }
                bool srcFound = false;
                bool secFound = false;
                ClearComboBox(IviAj8lgal);
                ClearComboBox(hEqALLCh9m);
                ComboBoxItem toExchHost = new ComboBoxItem();
                toExchHost.Text = "Default";
                toExchHost.Value = 1.ToString();
                // Only the second selector gets a "Default" entry at index 0, so a missing saved
                // choice falls back to "Default" there. In the first selector, index 0 is the
                // first mounted database.
                AddComboBoxItem(hEqALLCh9m, toExchHost);
                for (int i = 0; i < dlist.Count; i++)
                {
                    // Unmounted databases are listed in neither selector, so a saved choice naming
                    // one falls back to index 0.
                    if (!dlist[i].IsMounted)
                    {
                        continue;
                    }
                    ComboBoxItem toDb = new ComboBoxItem();
                    toDb.Text = string.Format("{0} ({1})", dlist[i].MailboxDatabase.ToString(), dlist[i].DatabaseSize.ToString());
                    toDb.Value = dlist[i].MailboxDatabase.ToString();
                    AddComboBoxItem(IviAj8lgal, toDb);
                    AddComboBoxItem(hEqALLCh9m, toDb);
                    // The comparison is case-insensitive. Selecting Items.Count - 1 works only
                    // because the item was added just above. If several entries match, the last
                    // one stays selected.
                    if (toDb.Value.ToString().ToLower() == midb.ToLower())
                    {
                        SetDataIndex(IviAj8lgal, IviAj8lgal.Items.Count - 1);
                        srcFound = true;
                    }
                    if (toDb.Value.ToString().ToLower() == db_count.ToLower())
                    {
                        SetDataIndex(hEqALLCh9m, hEqALLCh9m.Items.Count - 1);
                        secFound = true;
                    }
                }
                if (!srcFound)
                {
                    SetDataIndex(IviAj8lgal, 0);
                }
                if (!secFound)
                {
                    SetDataIndex(hEqALLCh9m, 0);
                }
                // When di is false, the enabled state is left as it was rather than being forced
                // off.
                if (di)
                {
                    SetControlsEnabled(true);
                    SetOptionControlsEnabled(true);
                }
                msex.Dispose();
            }
            else if (E1KjegUpDM.TargetServerType == 1)
            {
                ClearComboBox(IviAj8lgal);
                ClearComboBox(hEqALLCh9m);
                ComboBoxItem hybridDb = new ComboBoxItem();
                hybridDb.Text = "Automatic";
                hybridDb.Value = "Automatic".ToString();
                AddComboBoxItem(IviAj8lgal, hybridDb);
                AddComboBoxItem(hEqALLCh9m, hybridDb);
                SetDataIndex(IviAj8lgal, 0);
                SetDataIndex(hEqALLCh9m, 0);
                SetControlsEnabled(true);
                SetOptionControlsEnabled(true);
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private ListViewItem CreateListViewItem(string d)
        {
            ListViewItem r = new ListViewItem();
            r.Checked = false;
            // Image index 2 refers to the list assigned in PopulateStatusList. That list needs at
            // least three images for the icon to show.
            r.ImageIndex = 2;
            // The first subitem is the item's own (empty) text. With d and the two blank columns
            // the row has four columns, e.g. "", d, "", "".
            r.SubItems.Add(d);
            r.SubItems.Add("");
            r.SubItems.Add("");
            return r;

        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Wait(int ms)
        {
            // Pending messages are processed before sleeping so the window can repaint. The sleep
            // itself still blocks the calling thread for ms milliseconds.
            Application.DoEvents();
            System.Threading.Thread.Sleep(ms);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PopulateStatusList(ImageList img)
        {
            if (ajCjWMnnwB.InvokeRequired)
            {
                Invoke(new Action<ImageList>(PopulateStatusList), new object[] { img });
            }
            else
            {
                ajCjWMnnwB.SmallImageList = img;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Exec(ListViewItem e)
        {
            if (ajCjWMnnwB.InvokeRequired)
            {
                Invoke(new Action<ListViewItem>(Exec), new object[] { e });
            }
            else
            {
                // Rows are appended in call order, so the list shows statuses in the order Exec is
                // called.
                ajCjWMnnwB.Items.Add(e);
                rowNumberTextBox.Text = ajCjWMnnwB.Items.Count.ToString();
            }
        }
    }
}
