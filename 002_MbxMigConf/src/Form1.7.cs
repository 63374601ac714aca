using MbxMigLib;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {
        public int GetListAcceptedDomainsCount()
        {
            return PWGXfgiVmL.Items.Count;
        }

        public void ListAcceptedDomainsItemsAdd(ListViewItem lvi)
        {
            PWGXfgiVmL.Items.Add(lvi);
        }

        public void AcceptedDomainsItemsAdd(ComboBoxItem item)
        {
            DX3Xp2fehh.Items.Add(item);
        }

        public void ListAcceptedDomainsItemsRemove(ListViewItem lvi)
        {
            PWGXfgiVmL.Items.Remove(lvi);
        }

        public void AcceptedDomainsItemsRemove(ComboBoxItem item)
        {
            DX3Xp2fehh.Items.Remove(item);
        }

        private void IgnoreEvent(object sender, EventArgs e)
        {
        }

        private void btnSetup_Click(object sender, EventArgs e)
        {
            try
            {
                new ContextMenu(new MenuItem[] {
                    new MenuItem("Account Setup", PLigYJfSr),
                    new MenuItem("Active Directory", PLigYJfSr)
                }).Show(b04XhawdHQ, b04XhawdHQ.PointToClient(Cursor.Position));
            }
            catch (Exception)
            {
                RunDirectorySetup();
            }
        }

        private void RunMigration()
        {
            SQLite sQLite = new SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath);
            int num = sQLite.GetTotalMailboxCount();
            sQLite.Close();
            try
            {
                ElvoTra.Licensing licensing = new ElvoTra.Licensing();
                if (Convert.ToBoolean(licensing.CheckLicenseKey((string)a1qX5elFMq.License)))
                {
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
                if (num >= 2)
                {
                    MessageBox.Show("Temporary glitch with registry permissions have been detected.\nPlease rerun wizard again to proceed.", "Unable to continue", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }
            Form3 form = new Form3(a1qX5elFMq, DX3Xp2fehh.SelectedItem.ToString(), (string)((0 == a1qX5elFMq.MigType) ? a1qX5elFMq.MbxExchange : DX3Xp2fehh.SelectedItem.ToString()), (string)a1qX5elFMq.AccessToken, (string)a1qX5elFMq.TenantID, false);
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Text = "Account Setup";
            _ = form.ShowDialog();
            if (!form.mailboxMoved)
            {
                return;
            }
            UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.Items[0].SubItems[1].Text == "1" ? "" : NX5XHVHSHd.Items[0].SubItems[1].Text);
        }

        private void RunDirectorySetup()
        {
            Form3 form = new Form3(a1qX5elFMq, DX3Xp2fehh.SelectedItem.ToString(), (string)((0 == a1qX5elFMq.MigType) ? a1qX5elFMq.MbxExchange : DX3Xp2fehh.SelectedItem.ToString()), (string)a1qX5elFMq.AccessToken, (string)a1qX5elFMq.TenantID, true);
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
            form.Text = "Active Directory";
            if (form.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            LoadBatches(false, 0);
            try
            {
                UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.Items[0].SubItems[1].Text == "1" ? "" : NX5XHVHSHd.Items[0].SubItems[1].Text);
            }
            catch (Exception) { }
            updateDatabaseDropdownValues();
        }
    }
}
