/*
 * Runs the tray-side front end of the mailbox migration tool. Tray and menu handlers open popups,
 * start or stop the "MbxMigrationService" Windows service, or call RunBtnClick. RunBtnClick takes
 * an accepted domain from a Form2 dialog and checks it against the target Exchange through
 * MbxMigOperations. It then records a new domain in SQLite and adds it to MigrationManagerWindow's
 * list and combo box, removing those UI items again if the save fails. Results go through
 * ShowSuccessStatus or ShowErrorStatus with StatusToolTip and StatusMessageLabel.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ServiceProcess;

using MbxMigLib;
using MbxMigConf.Properties;

namespace MbxMigConf
{
    public partial class Parent : Form
    {
        /// <summary>
        /// Owner-draws the tray tooltip by painting the background and border first, then the
        /// tooltip text in Verdana 9 at a 2-pixel inset so it sits inside the border.
        /// </summary>
        private void TrayLabelDraw(object sender, DrawToolTipEventArgs e)
        {
            e.DrawBackground();
            e.DrawBorder();
            e.Graphics.DrawString(e.ToolTipText, new Font("Verdana", 9F), Brushes.Black, new PointF(2, 2));
        }
        /// <summary>
        /// Dispatches on the clicked item's caption. If the sender is not a MenuItem, tsmi?.Text is
        /// null, so no case matches and nothing happens. Only "Run / Stop" passes true, and
        /// RunBtnClick forwards that value into its status calls.
        /// </summary>
        private void TrayMenu_ItemClicked(object sender, EventArgs e)
        {
            var tsmi = sender as MenuItem;
            switch (tsmi?.Text)
            {
                case "Settings":
                    SourcePopup(false);
                    break;

                case "About":
                    AboutPopup(false);
                    break;

                case "Run / Stop":
                    RunBtnClick(true);
                    break;

                case "Logs":
                    ConfigUI(false);
                    break;
            }
        }
        /// <summary>
        /// Starts or stops the service depending on the caption. A null sender returns before
        /// RefreshView, but any other caption still reaches RefreshView.
        /// </summary>
        private void TrayMenu_ItemClicked2(object sender, EventArgs e)
        {
            var tsmi = sender as MenuItem;
            if (tsmi == null)
            {
                return;
            }
            switch (tsmi.Text)
            {
                case "Run":
                    try
                    {
                        var service = new ServiceController("MbxMigrationService");
                        service.Start();
                        // WaitForStatus throws if the service is not Running within 10000 ms. The
                        // catch below swallows that and any Start failure, so no message is shown,
                        // but RefreshView still runs.
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(10000));
                        service.Close();
                        ShowSuccessStatus("Migration Monitoring Service process was started.", StatusToolTip, StatusMessageLabel, true, "Migration Monitoring Service");
                    }
                    catch (Exception) { }
                    break;

                case "Stop":
                    try
                    {
                        var service = new ServiceController("MbxMigrationService");
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(10000));
                        service.Close();
                        ShowSuccessStatus("Migration Monitoring Service process was stopped.", StatusToolTip, StatusMessageLabel, true, "Migration Monitoring Service");
                    }
                    catch (Exception) { }
                    break;
            }
            // Runs after success, failure or an unmatched caption, so the view is redrawn after
            // every attempt.
            RefreshView();
        }
        /// <summary>
        /// Refreshes the view, then makes sure a bold label sits at the top of TrayContextMenu
        /// before the menu is attached to the notify icon. The check reads Items[0], so the strip
        /// must already hold at least one item.
        /// </summary>
        private void contextMenuStripBuilder()
        {
            RefreshView();

            // Add the label only if it is not already at the top
            if (TrayContextMenu.Items[0].Text != "label")
            {
                // Create a new Label control for displaying the message
                var label = new ToolStripLabel("label");
                label.Font = new Font(new FontFamily("Verdana"), 9, FontStyle.Bold);

                // Add the Label control at the top of the context menu strip
                TrayContextMenu.Items.Insert(0, label);
            }
            TrayNotifyIcon.ContextMenuStrip = TrayContextMenu;
        }
        private void MbxMigLabel_click(object sender, EventArgs e)
        {
            // do nothing
        }

        /// <summary>
        /// A left click on the tray brings the form back; a right click rebuilds the context menu
        /// before it opens.
        /// </summary>
        private void Form1_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (WindowState != FormWindowState.Maximized)
                {
                    WindowState = FormWindowState.Maximized;
                }
                // Show must come before BringToFront and Activate, because Form1_Minimize hides
                // the form and a hidden form cannot be brought forward.
                Show();
                BringToFront();
                Activate();
            }
            else if (e.Button == MouseButtons.Right)
            {
                contextMenuStripBuilder();
            }
        }

        /// <summary>
        /// Minimizing sends the app to the tray: the form is hidden and a notice is raised with the
        /// tray-notification flag set.
        /// </summary>
        private void Form1_Minimize(object sender, EventArgs e)
        {
            if (FormWindowState.Minimized == WindowState)
            {
                // Hide the form
                Hide();
                NotifyMe("Service Running", false, true, "mbxmig_tray_icon");
            }
        }

        private void mbxmig_tray_icon_MouseDoubleClick(object sender, FormClosedEventArgs e)
        {
            TrayNotifyIcon.Visible = false;
        }

        /// <summary>
        /// Calls RunBtnClick with run set to false, and that value is what its status calls
        /// receive.
        /// </summary>
        private void Form1_FormClosing(object sender, EventArgs e)
        {
            RunBtnClick(false);
        }
        /// <summary>
        /// Shows the domain dialog, checks the entered domain on the target Exchange, then adds it
        /// to the database and the manager window if it is new. The run flag is passed unchanged to
        /// every status call.
        /// </summary>
        private void RunBtnClick(bool run = false)
        {
            Form2 MyDialog;
            MbxMigOperations mbxmig;
            bool status;
            SQLite db;
            bool domainFound;
            int count;
            ListViewItem listViewItem;
            SQLite sqlite;
            bool isConfigured;
            ComboBoxItem comboBoxItem;

            // The tenant is the target Exchange that the preparation below connects to; no setting
            // holds an app id or app secret.
            MyDialog = new Form2(new string[] { RegistrySettings.TargetExchange, "", "", RegistrySettings.TargetExchangeAdmin, RegistrySettings.TargetExchangeAdminPwd, RegistrySettings.InstallationPath }, RegistrySettings, RegistrySettings.SourceServerType != 0);
            MyDialog.ShowInTaskbar = false;
            MyDialog.StartPosition = FormStartPosition.CenterParent;

            // Form2 can report an error while it is being constructed. The check comes before
            // ShowDialog, so the dialog never appears in that case.
            if (MyDialog.err)
            {
                ShowErrorStatus(MyDialog.errMsg, StatusToolTip, StatusMessageLabel, run, "Run / Stop");
                return;
            }
            // A cancelled dialog returns before the wait cursor is set and before mbxmig is
            // created, so nothing is left to reset or dispose.
            if (MyDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            Cursor.Current = Cursors.WaitCursor;
            mbxmig = new MbxMigOperations(RegistrySettings.TargetExchange, RegistrySettings.TargetExchangeAdmin, RegistrySettings.TargetExchangeAdminPwd, RegistrySettings.LogType, RegistrySettings.LogPath);
            status = false;
            // A cloud target (nonzero TargetServerType) has the domain checked online; the
            // on-premises target at index 0 has it checked on its own Exchange.
            if (RegistrySettings.TargetServerType != 0)
            {
                // TargetMFA is stored as a number; any nonzero value is passed as true.
                status = mbxmig.AcceptedDomainExistsOnline(MyDialog.acceptedDomain, RegistrySettings.TargetMFA != 0);
            }
            else
            {
                status = mbxmig.AcceptedDomainExists(MyDialog.acceptedDomain);
            }

            // A failed check shows an error and skips all database work, but execution still
            // reaches Dispose and the cursor reset.
            if (!status)
            {
                ShowErrorStatus("Unable to prepare the migration for this domain.", StatusToolTip, StatusMessageLabel, run, "Run / Stop");
            }
            else
            {
                // The domain list is re-read from the database so the duplicate check below
                // compares against current rows, not a stale copy.
                db = new SQLite(RegistrySettings.InstallationPath, RegistrySettings.LogType, RegistrySettings.LogPath);
                RegistrySettings.AcceptedDomains = db.GetAllAcceptedDomains();
                db.Close();

                domainFound = false;
                // The comparison is case-insensitive: "Example.org" matches a stored
                // "example.org". If the list or an entry is null, the exception is swallowed and
                // domainFound stays false.
                try
                {
                    for (int i = 0; i < RegistrySettings.AcceptedDomains.Count; i++)
                    {
                        if (MyDialog.acceptedDomain.ToLower() == RegistrySettings.AcceptedDomains[i].AcceptedDomain.ToLower())
                        {
                            domainFound = true;
                            break;
                        }
                    }
                }
                catch (Exception) { }

                // A domain already on the list falls through with no message. A new one is added
                // only if a root path was given or the source type is nonzero.
                if (!domainFound && (MyDialog.rootPath != "" || RegistrySettings.SourceServerType != 0))
                {
                    // The row number is one past the current list size; for example, 3 stored
                    // domains give 4. If the list is null, the exception is swallowed and count
                    // stays 1.
                    count = 1;
                    try
                    {
                        count = RegistrySettings.AcceptedDomains.Count + 1;
                    }
                    catch (Exception) { }
                    // The columns are the row number, the domain, the root path (or "N/A" when the
                    // source type is nonzero), five zero counters, and the Starting and
                    // Initializing texts.
                    listViewItem = new ListViewItem(new string[]
                    {
                    count.ToString(),
                    MyDialog.acceptedDomain,
                    (RegistrySettings.SourceServerType == 0) ? MyDialog.rootPath : "N/A",
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    0.ToString(),
                    Resources1.Starting,
                    Resources1.Initializing
                    });

                    try
                    {
                        // Row colours alternate by the existing row count: 0 rows gives
                        // WhiteSmoke, 1 gives LightSteelBlue, 2 gives WhiteSmoke again.
                        listViewItem.BackColor = (MigrationManagerWindow.GetListAcceptedDomainsCount() % 2 == 0) ? Color.WhiteSmoke : Color.LightSteelBlue;
                        MigrationManagerWindow.ListAcceptedDomainsItemsAdd(listViewItem);
                    }
                    catch (Exception) { }
                    sqlite = new SQLite(RegistrySettings.InstallationPath, RegistrySettings.LogType, RegistrySettings.LogPath);
                    // The result of AddAcceptedDomain decides between the success and rollback
                    // branches. The list is reloaded afterwards so RegistrySettings reflects the
                    // database.
                    isConfigured = sqlite.AddAcceptedDomain(MyDialog.acceptedDomain, (RegistrySettings.SourceServerType == 0) ? MyDialog.rootPath : "N/A");
                    RegistrySettings.AcceptedDomains = sqlite.GetAllAcceptedDomains();
                    sqlite.Close();

                    comboBoxItem = new ComboBoxItem();
                    comboBoxItem.Text = MyDialog.acceptedDomain;
                    comboBoxItem.Value = (count + 1).ToString();
                    try
                    {
                        MigrationManagerWindow.AcceptedDomainsItemsAdd(comboBoxItem);
                    }
                    catch (Exception) { }

                    if (isConfigured)
                    {
                        ShowSuccessStatus("Configuration for this domain was saved.", StatusToolTip, StatusMessageLabel, run, "Run / Stop");
                    }
                    else
                    {
                        // The list row and combo item were added before the save, so they are
                        // removed here to keep the window in line with the database.
                        try
                        {
                            MigrationManagerWindow.ListAcceptedDomainsItemsRemove(listViewItem);
                            MigrationManagerWindow.AcceptedDomainsItemsRemove(comboBoxItem);
                        }
                        catch (Exception) { }
                        ShowErrorStatus("Unable to save the configuration for this domain.", StatusToolTip, StatusMessageLabel, run, "Run / Stop");
                    }
                }
            }

            // Reached on every path after the dialog, so mbxmig is released and the cursor
            // restored whether the check passed or not.
            mbxmig.Dispose();
            Cursor.Current = Cursors.Default;
        }
        /// <summary>
        /// Routes a message to the success or error status display, passing the tray flag and title
        /// through unchanged.
        /// </summary>
        public void NotifyMe(string msg, bool error, bool trayIcon, string trayTitle)
        {
            if (!error)
            {
                ShowSuccessStatus(msg, StatusToolTip, StatusMessageLabel, trayIcon, trayTitle);
            }
            else
            {
                ShowErrorStatus(msg, StatusToolTip, StatusMessageLabel, trayIcon, trayTitle);
            }
        }

        private void settingsHeaderPanel_PaintBorderOnly(object sender, FormClosedEventArgs e)
        {
            AboutWindow = null;
        }

        private void LogsBtn_Click(object sender, EventArgs e)
        {
            ConfigUI(true);
        }

        /// <summary>
        /// Same start/stop logic as TrayMenu_ItemClicked2, but driven by ServiceRunStopMenuItem's
        /// caption, with the tray flag false and an empty title. Any other caption does nothing
        /// except RefreshView.
        /// </summary>
        private void startServiceToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (ServiceRunStopMenuItem.Text == "Stop")
            {
                try
                {
                    var service = new ServiceController("MbxMigrationService");
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(10000));
                    service.Close();
                    ShowSuccessStatus("Migration Monitoring Service process was stopped.", StatusToolTip, StatusMessageLabel, false, "");
                }
                catch (Exception) { }
            }
            else if (ServiceRunStopMenuItem.Text == "Run")
            {
                try
                {
                    var service = new ServiceController("MbxMigrationService");
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(10000));
                    service.Close();
                    ShowSuccessStatus("Migration Monitoring Service process was started.", StatusToolTip, StatusMessageLabel, false, "");
                }
                catch (Exception) { }
            }
            RefreshView();
        }
    }
}
