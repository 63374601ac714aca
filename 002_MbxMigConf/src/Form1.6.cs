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
        /// Rebuilds the source and target database choices for the selected job. It then sets which
        /// job controls are enabled from the job's status and move counts.
        /// </summary>
        void updateDatabaseDropdownValues()
        {
            // With no job chosen, everything is cleared and disabled, and the method returns
            // before the local store is opened.
            if (tEGM26ddfu.Text == "LABEL_TEXT_1" || tEGM26ddfu.Text == "")
            {
                esgMj0LXBC.SelectedIndex = -1;
                qTjMrD9IcY.SelectedIndex = -1;
                geSM4h4pQm.Enabled = false;
                l7NXbqov2j.Enabled = false;
                ut9MXxCMWu.Enabled = false;
                mB8MMlc8fy.Visible = false;
                J7nMNQhOAN.Enabled = false;
                esgMj0LXBC.Enabled = false;
                qTjMrD9IcY.Enabled = false;
                return;
            }
            mB8MMlc8fy.Visible = true;

            List<DatabaseItem> dbItems = new List<DatabaseItem>();

            var _sqlite = new SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath);
            dbItems = _sqlite.GetAllMailboxDatabases();

            BatchParameters _bParams = JsonConvert.DeserializeObject<BatchParameters>(_sqlite.GetBatchParameters(tEGM26ddfu.Text, DX3Xp2fehh.SelectedItem.ToString()));
            string selectedDb = _sqlite.GetBatchTargetDatabase(tEGM26ddfu.Text, DX3Xp2fehh.SelectedItem.ToString());

            int total = 0;
            int completed = 0;
            int running = 0;
            int queued = 0;
            int failed = 0;
            List<MailboxItem> mbi = new List<MailboxItem>();
            _sqlite.GetAllMoveMailboxes(DX3Xp2fehh.SelectedItem.ToString(), "", 0, ref total, ref completed, ref running, ref queued, ref failed, ref mbi, tEGM26ddfu.Text);
            // All store reads happen before this point, so the store is closed before any list is
            // rebuilt.
            _sqlite.Close();

            // update (available) databases list
            esgMj0LXBC.Items.Clear();
            qTjMrD9IcY.Items.Clear();
            if (dbItems != null && dbItems.Count > 0)
            {
                // The archive list always starts with this fixed entry. It is the fallback
                // selection when the stored archive database is not among the mounted databases.
                ComboBoxItem a = new ComboBoxItem();
                a.Text = "DATABASE_ITEM_TEXT_1";
                a.Value = "1";
                esgMj0LXBC.Items.Add(a);

                bool dbExists = false;
                foreach (DatabaseItem dbItem in dbItems)
                {
                    // Unmounted databases appear in neither list, so a stored choice on such a
                    // database falls back to the default or stays unselected.
                    if (!dbItem.IsMounted)
                    {
                        continue;
                    }

                    ComboBoxItem _a = new ComboBoxItem();
                    _a.Text = string.Format("{0} [{1}]", dbItem.MailboxDatabase, dbItem.DatabaseSize.ToString());
                    _a.Value = dbItem.MailboxDatabase;
                    esgMj0LXBC.Items.Add(_a);

                    // select archive database
                    if (_bParams.ArchiveDatabase.ToLower() == dbItem.MailboxDatabase.ToLower())
                    {
                        esgMj0LXBC.SelectedIndex = esgMj0LXBC.Items.Count - 1;
                        dbExists = true;
                    }

                    // The same item object is shared by both lists.
                    qTjMrD9IcY.Items.Add(_a);
                    if (selectedDb.ToLower() == dbItem.MailboxDatabase.ToLower())
                    {
                        qTjMrD9IcY.SelectedIndex = qTjMrD9IcY.Items.Count - 1;
                    }
                }
                if (dbExists == false)
                {
                    esgMj0LXBC.SelectedIndex = 0;
                }
            }
            else
            {
                // With no database list available, each box holds only its stored value, so the
                // saved choices still show and stay selected.
                ComboBoxItem a = new ComboBoxItem();
                a.Text = "DATABASE_ITEM_PREFIX_1" + selectedDb;
                a.Value = selectedDb;
                qTjMrD9IcY.Items.Add(a);
                qTjMrD9IcY.SelectedIndex = 0;

                a = new ComboBoxItem();
                a.Text = "DATABASE_ITEM_PREFIX_1" + _bParams.ArchiveDatabase;
                a.Value = _bParams.ArchiveDatabase;
                esgMj0LXBC.Items.Add(a);
                esgMj0LXBC.SelectedIndex = 0;
            }

            l7NXbqov2j.Text = "LINK_TEXT_1";
            // Resets the position on every refresh because the STATUS_3 branch shifts this control
            // 12 pixels right. Without the reset, each refresh in that state would push it
            // further, e.g. 307, 319, 331.
            ut9MXxCMWu.Location = new Point(307, 164);

            // update states in gui
            string status = NX5XHVHSHd.SelectedItems[0].SubItems[2].Text;
            // Empty status means the job is not active. Whether the first control may be enabled
            // then depends only on all moves being completed, e.g. 5 of 5 enables it and 4 of 5
            // does not.
            if (completed != total && status == string.Empty)
            {
                geSM4h4pQm.Enabled = false;
                l7NXbqov2j.Enabled = false;
                ut9MXxCMWu.Enabled = false;
                mB8MMlc8fy.Enabled = true;
                mB8MMlc8fy.Text = "LINK_TEXT_2";
                J7nMNQhOAN.Enabled = true;
                esgMj0LXBC.Enabled = true;
                qTjMrD9IcY.Enabled = true;
            }
            else if (completed == total && status == string.Empty)
            {
                geSM4h4pQm.Enabled = true;
                l7NXbqov2j.Enabled = false;
                ut9MXxCMWu.Enabled = false;
                mB8MMlc8fy.Enabled = true;
                mB8MMlc8fy.Text = "LINK_TEXT_2";
                J7nMNQhOAN.Enabled = true;
                esgMj0LXBC.Enabled = true;
                qTjMrD9IcY.Enabled = true;
            }
            else if (status.ToLower() == "STATUS_1".ToLower() || status.ToLower() == "STATUS_2".ToLower())
            {
                geSM4h4pQm.Enabled = false;
                l7NXbqov2j.Enabled = true;
                ut9MXxCMWu.Enabled = false;
                mB8MMlc8fy.Enabled = true;
                mB8MMlc8fy.Text = "LINK_TEXT_3";
                J7nMNQhOAN.Enabled = false;
                esgMj0LXBC.Enabled = false;
                qTjMrD9IcY.Enabled = false;
            }
            else if (status.ToLower() == "STATUS_3".ToLower())
            {
                geSM4h4pQm.Enabled = false;
                l7NXbqov2j.Text = "LINK_TEXT_4";
                l7NXbqov2j.Enabled = true;
                ut9MXxCMWu.Location = new Point(ut9MXxCMWu.Location.X + 12, ut9MXxCMWu.Location.Y);
                ut9MXxCMWu.Enabled = true;
                mB8MMlc8fy.Enabled = true;
                mB8MMlc8fy.Text = "LINK_TEXT_3";
                J7nMNQhOAN.Enabled = false;
                esgMj0LXBC.Enabled = false;
                qTjMrD9IcY.Enabled = false;
            }
            else if (status.ToLower() == "STATUS_4".ToLower() || status.ToLower() == "STATUS_5".ToLower())
            {
                geSM4h4pQm.Enabled = false;
                l7NXbqov2j.Enabled = false;
                ut9MXxCMWu.Enabled = true;
                mB8MMlc8fy.Enabled = true;
                mB8MMlc8fy.Text = "LINK_TEXT_3";
                J7nMNQhOAN.Enabled = false;
                esgMj0LXBC.Enabled = false;
                qTjMrD9IcY.Enabled = false;
            }
            else if (status.ToLower() != "STATUS_4".ToLower())
            {
                geSM4h4pQm.Enabled = false;
                l7NXbqov2j.Enabled = false;
                ut9MXxCMWu.Enabled = false;
                mB8MMlc8fy.Enabled = true;
                mB8MMlc8fy.Text = "LINK_TEXT_3";
                J7nMNQhOAN.Enabled = false;
                esgMj0LXBC.Enabled = false;
                qTjMrD9IcY.Enabled = false;
            }
        }

        /// <summary>
        /// Runs one action chosen by the clicked menu entry's text. Senders that are not a MenuItem
        /// are ignored.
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
            if (menuItem.Text == "MENU_TEXT_2")
            {
                updateDatabaseDropdownValues();
            }
        }
    }
}
