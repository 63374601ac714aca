/*
 * Event handlers for the main window's menu bar and tray context menu, plus helpers that open its
 * child windows. Two handlers map a mailbox-count selector to the nummbx value under the RegData
 * key in HKLM, close their menu, report the outcome in the status label and then call RefreshView.
 * Start starts or stops the MbxMigrationService Windows service, choosing by the menu item's
 * current text. With a true flag, the popup helpers reuse an existing window through BringToFront,
 * and the FormClosed handlers below null the fields they track so a later call builds a new
 * window.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Win32;
using System.Threading;
using System.ServiceProcess;
using MbxMigLib;
using Path = MbxMigConf.Parent.RegistryPath;

namespace MbxMigConf
{
    public partial class Parent : Form
    {
        /// <summary>
        /// Writes the count chosen in MenuMailboxCountCombo as the index plus two: index 0 gives
        /// nummbx 2, index 1 gives 3 and index 2 gives 4.
        /// </summary>
        void MigAccounts(object sender, EventArgs e)
        {
            try
            {
                RegistryKey hive = Registry.LocalMachine;
                // Passing true opens the key for writing. If the key is missing, OpenSubKey
                // returns null and SetValue then throws; a denied write to HKLM also throws.
                // Either way control goes to the catch and the error status.
                RegistryKey key = hive.OpenSubKey(Path.RegData, true);
                // Any other index, such as -1 when nothing is selected, writes no value, and
                // control still reaches the success message.
                if (MenuMailboxCountCombo.SelectedIndex == 0) key.SetValue("nummbx", 2);
                else if (MenuMailboxCountCombo.SelectedIndex == 1) key.SetValue("nummbx", 3);
                else if (MenuMailboxCountCombo.SelectedIndex == 2) key.SetValue("nummbx", 4);
                // Both keys are closed before the UI work so the registry handles are released
                // even though the method continues.
                key.Close();
                hive.Close();

                // Blocks the UI thread for 500 ms before the menus are hidden; the tray path waits
                // 100 ms instead.
                Thread.Sleep(500);
                // Each top-level item is cast to ToolStripDropDownItem, so the cast throws for any
                // MainMenuBar item of another type.
                for (int i = 0; i < MainMenuBar.Items.Count; i++)
                {
                    ((ToolStripDropDownItem)MainMenuBar.Items[i]).HideDropDown();
                }

                // The menu path passes false and an empty string, while the tray path passes true
                // and "Green" to the same status helper.
                ShowSuccessStatus("Settings applied", StatusToolTip, StatusMessageLabel, false, "");
            }
            catch (Exception)
            {
                // The catch repeats the same pause and menu closing, so the menus close whether or
                // not the registry write succeeded.
                Thread.Sleep(500);
                for (int i = 0; i < MainMenuBar.Items.Count; i++)
                {
                    ((ToolStripDropDownItem)MainMenuBar.Items[i]).HideDropDown();
                }

                ShowErrorStatus("Failed to invoke migration", StatusToolTip, StatusMessageLabel, false, "");
            }
            // Runs after both the success and the failure path so the view reflects whatever the
            // registry now holds.
            RefreshView();
        }

        void LaunchSource(object sender, EventArgs e)
        {
            // Passes false, so SourcePopup takes the branch that always creates a new Source
            // window centered on screen.
            SourcePopup(false);
        }

        void LaunchTarget(object sender, EventArgs e)
        {
            TargetPopup(false);
        }

        void LaunchLogging(object sender, EventArgs e)
        {
            ConfigUI(true);
        }

        void LaunchAbout(object sender, EventArgs e)
        {
            AboutPopup(false);
        }

        void ExitApplication(object sender, EventArgs e)
        {
            Close();
        }

        void Start(object sender, EventArgs e)
        {
            // The menu item's text decides the action. Any text other than "Start" or "Stop" skips
            // both branches, and only RefreshView runs.
            string value = ServiceStartStopMenuItem.Text;
            if (value == "Start")
            {
                // Any exception from starting or waiting is caught with no status message, so the
                // label keeps its previous text.
                try
                {
                    ServiceController sc = new ServiceController("MbxMigrationService");
                    sc.Start();
                    // Waits at most 10 s for Running. If that status is not reached in time,
                    // WaitForStatus throws and the catch above ends this branch.
                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(10000));
                    sc.Close();

                    ShowSuccessStatus("Currently Running", StatusToolTip, StatusMessageLabel, true, "Green");
                }
                catch (Exception)
                {

                }
            }
            else if (value == "Stop")
            {
                try
                {
                    ServiceController sc = new ServiceController("MbxMigrationService");
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(10000));
                    sc.Close();

                    // After a successful stop, the label shows the idle message instead of a
                    // stopped message.
                    ShowSuccessStatus("Waiting for migration to begin", StatusToolTip, StatusMessageLabel, true, "Green");
                }
                catch (Exception)
                {

                }
            }
            // Runs whether the toggle succeeded, failed or did nothing, so the view can reflect
            // the service's actual state.
            RefreshView();
        }

        /// <summary>
        /// Context-menu twin of MigAccounts. It uses the same index-to-count mapping, but reads a
        /// different selector and closes TrayContextMenu instead of hiding dropdowns.
        /// </summary>
        void ContextMigAccounts(object sender, EventArgs e)
        {
            try
            {
                RegistryKey hive = Registry.LocalMachine;
                RegistryKey key = hive.OpenSubKey(Path.RegData, true);
                if (TrayMailboxCountCombo.SelectedIndex == 0) key.SetValue("nummbx", 2);
                else if (TrayMailboxCountCombo.SelectedIndex == 1) key.SetValue("nummbx", 3);
                else if (TrayMailboxCountCombo.SelectedIndex == 2) key.SetValue("nummbx", 4);
                key.Close();
                hive.Close();

                // A shorter 100 ms pause than the menu bar path, followed by closing the tray menu
                // instead of hiding dropdowns.
                Thread.Sleep(100);
                TrayContextMenu.Close();
                // The status update is skipped while suppressTrayStatusMessage is set. The flag is cleared
                // afterwards on both paths, so it suppresses only one call.
                if (!suppressTrayStatusMessage) ShowSuccessStatus("Settings applied", StatusToolTip, StatusMessageLabel, true, "Green");
            }
            catch (Exception)
            {
                Thread.Sleep(100);
                TrayContextMenu.Close();
                // The error path also passes true and "Green", the same arguments as the success
                // path.
                if (!suppressTrayStatusMessage) ShowErrorStatus("Failed to invoke migration", StatusToolTip, StatusMessageLabel, true, "Green");
            }
            suppressTrayStatusMessage = false;
            RefreshView();
        }

        void ExitMenu(object sender, EventArgs e)
        {
            Close();
        }

        void LaunchWizard(object sender, EventArgs e)
        {
            WizardPopup(true);
        }

        /// <summary>
        /// Clearing the field lets the next open call build a new window instead of calling
        /// BringToFront on a closed form.
        /// </summary>
        void LoggingForm(object sender, FormClosedEventArgs e)
        {
            LoggingWindow = null;
        }

        void SaveForm(object sender, FormClosedEventArgs e)
        {
            MigrationManagerWindow = null;
        }

        void OptionsForm(object sender, FormClosedEventArgs e)
        {
            Form10Window = null;
        }

        /// <summary>
        /// With visible true, an existing manager window is brought to the front rather than
        /// duplicated. With false, a new Form1 is always created, assigned and centered on screen,
        /// and no Owner is set.
        /// </summary>
        void Checkers(bool visible = true)
        {
            if (visible)
            {
                if (MigrationManagerWindow != null)
                {
                    MigrationManagerWindow.BringToFront();
                    return;
                }
                MigrationManagerWindow = new Form1(this, visible);
                // Setting MdiParent needs this form to be an MDI container; WinForms throws
                // ArgumentException otherwise.
                MigrationManagerWindow.MdiParent = this;
                MigrationManagerWindow.Owner = this;
                MigrationManagerWindow.FormClosed += new FormClosedEventHandler(SaveForm);
                MigrationManagerWindow.ShowInTaskbar = false;
                MigrationManagerWindow.StartPosition = FormStartPosition.CenterParent;
                MigrationManagerWindow.Show();
            }
            else
            {
                MigrationManagerWindow = new Form1(this, visible);
                MigrationManagerWindow.MdiParent = this;
                MigrationManagerWindow.FormClosed += new FormClosedEventHandler(SaveForm);
                MigrationManagerWindow.ShowInTaskbar = false;
                MigrationManagerWindow.StartPosition = FormStartPosition.CenterScreen;
                MigrationManagerWindow.Show();
            }
        }

        /// <summary>
        /// Same reuse-or-create pattern as Checkers, but Form10 gets the shared RegistrySettings
        /// and is shown as a separate owned window, not an MDI child.
        /// </summary>
        void Optioners(bool visible = true)
        {
            if (visible)
            {
                if (Form10Window != null)
                {
                    Form10Window.BringToFront();
                    return;
                }
                Form10Window = new Form10(RegistrySettings, this, visible);
                Form10Window.Owner = this;
                Form10Window.FormClosed += new FormClosedEventHandler(OptionsForm);
                Form10Window.ShowInTaskbar = false;
                Form10Window.StartPosition = FormStartPosition.CenterParent;
                Form10Window.Show();
            }
            else
            {
                Form10Window = new Form10(RegistrySettings, this, visible);
                Form10Window.FormClosed += new FormClosedEventHandler(OptionsForm);
                Form10Window.ShowInTaskbar = false;
                Form10Window.StartPosition = FormStartPosition.CenterScreen;
                Form10Window.Show();
            }
        }

        void TargetPopup(bool visible = true)
        {
            if (visible)
            {
                if (TargetWindow != null)
                {
                    TargetWindow.BringToFront();
                    return;
                }
                // The Target window gets the shared RegistrySettings object, and its layout below
                // depends on TargetServerType read from it.
                TargetWindow = new Target(RegistrySettings);
                TargetWindow.Owner = this;
                TargetWindow.FormClosed += new FormClosedEventHandler(TargetForm);
                TargetWindow.ShowInTaskbar = false;
                // Places the target window at x 540, to the right of the source window, which
                // SourcePopup places at x 10.
                TargetWindow.Location = new Point(540, 30);
                // A non-zero server type gets the short 217-pixel height and type 0 the tall
                // 474-pixel one. The false branch uses 230 and 487, so each is 13 pixels taller.
                if (RegistrySettings.TargetServerType != 0) TargetWindow.ClientSize = new Size(507, 217);
                else TargetWindow.ClientSize = new Size(507, 474);
                TargetWindow.Show();
            }
            else
            {
                TargetWindow = new Target(RegistrySettings);
                TargetWindow.FormClosed += new FormClosedEventHandler(TargetForm);
                TargetWindow.ShowInTaskbar = false;
                TargetWindow.StartPosition = FormStartPosition.CenterScreen;
                if (RegistrySettings.TargetServerType != 0) TargetWindow.ClientSize = new Size(507, 230);
                else TargetWindow.ClientSize = new Size(507, 487);
                TargetWindow.Show();
            }
        }

        void SourcePopup(bool visible = true)
        {
            if (visible)
            {
                if (SourceWindow != null)
                {
                    SourceWindow.BringToFront();
                    return;
                }
                SourceWindow = new Source(RegistrySettings);
                SourceWindow.Owner = this;
                SourceWindow.FormClosed += new FormClosedEventHandler(SourceForm);
                SourceWindow.ShowInTaskbar = false;
                SourceWindow.Location = new Point(10, 30);
                // Same pattern as TargetPopup with 217 or 498 pixels here and 230 or 511 in the
                // false branch, again 13 pixels taller.
                if (RegistrySettings.SourceServerType != 0) SourceWindow.ClientSize = new Size(507, 217);
                else SourceWindow.ClientSize = new Size(507, 498);
                SourceWindow.Show();
            }
            else
            {
                SourceWindow = new Source(RegistrySettings);
                SourceWindow.FormClosed += new FormClosedEventHandler(SourceForm);
                SourceWindow.ShowInTaskbar = false;
                SourceWindow.StartPosition = FormStartPosition.CenterScreen;
                if (RegistrySettings.SourceServerType != 0) SourceWindow.ClientSize = new Size(507, 230);
                else SourceWindow.ClientSize = new Size(507, 511);
                SourceWindow.Show();
            }
        }

        void AboutPopup(bool visible = true)
        {
            if (visible)
            {
                if (AboutWindow != null)
                {
                    AboutWindow.BringToFront();
                    return;
                }
                // About gets the shared settings, this form and the visible flag, like Form10, and
                // is centered on its owner.
                AboutWindow = new About(RegistrySettings, this, visible);
                AboutWindow.Owner = this;
                AboutWindow.FormClosed += new FormClosedEventHandler(settingsHeaderPanel_PaintBorderOnly);
                AboutWindow.ShowInTaskbar = false;
                AboutWindow.StartPosition = FormStartPosition.CenterParent;
                AboutWindow.Show();
            }
            else
            {
                AboutWindow = new About(RegistrySettings, this, visible);
                AboutWindow.FormClosed += new FormClosedEventHandler(settingsHeaderPanel_PaintBorderOnly);
                AboutWindow.ShowInTaskbar = false;
                AboutWindow.StartPosition = FormStartPosition.CenterScreen;
                AboutWindow.Show();
            }
        }
    }
}
