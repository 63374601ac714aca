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
        /// Stores the chosen concurrency under "nummbx" in the machine registry. Combo index 0, 1
        /// and 2 map to 2, 3 and 4 mailboxes. Any other index writes nothing, but the success
        /// status is still shown.
        /// </summary>
        void MigAccounts(object sender, EventArgs e)
        {
            try
            {
                RegistryKey hive = Registry.LocalMachine;
                // Opened writable, so this needs rights to write under LocalMachine. If the subkey
                // is missing, key is null and the SetValue call throws. The catch below then
                // reports the failure.
                RegistryKey key = hive.OpenSubKey(Path.RegData, true);
                if (bfD7jVp6Fi.SelectedIndex == 0) key.SetValue("nummbx", 2);
                else if (bfD7jVp6Fi.SelectedIndex == 1) key.SetValue("nummbx", 3);
                else if (bfD7jVp6Fi.SelectedIndex == 2) key.SetValue("nummbx", 4);
                key.Close();
                hive.Close();

                // The pause and the dropdown hiding run the same way on both paths, so the menu
                // closes before the status label changes.
                Thread.Sleep(500);
                for (int i = 0; i < sdO9iTFln9.Items.Count; i++)
                {
                    ((ToolStripDropDownItem)sdO9iTFln9.Items[i]).HideDropDown();
                }

                // Passes false and an empty string here, while the context-menu variant passes
                // true and "Green".
                P4M4Zq0Px3("Settings applied", GG89uprGnE, M8Q9bXg8MV, false, "");
            }
            catch (Exception)
            {
                Thread.Sleep(500);
                for (int i = 0; i < sdO9iTFln9.Items.Count; i++)
                {
                    ((ToolStripDropDownItem)sdO9iTFln9.Items[i]).HideDropDown();
                }

                L0f4HH7TW1("Failed to invoke migration", GG89uprGnE, M8Q9bXg8MV, false, "");
            }
            // Runs after either outcome, so the view reflects whatever the registry and service
            // now hold.
            RefreshView();
        }

        void LaunchSource(object sender, EventArgs e)
        {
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
            // The button caption decides the action. Any caption other than "Start" or "Stop" only
            // refreshes the view.
            string value = zxL7YSCStf.Text;
            if (value == "Start")
            {
                try
                {
                    ServiceController sc = new ServiceController("MbxMigrationService");
                    sc.Start();
                    // Waits up to 10 seconds for the service to reach Running. A timeout or start
                    // failure is swallowed, so the status label is left as it was.
                    sc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMilliseconds(10000));
                    sc.Close();

                    P4M4Zq0Px3("Currently Running", GG89uprGnE, M8Q9bXg8MV, true, "Green");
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
                    // Same 10-second limit for reaching Stopped. On success the label goes back to
                    // waiting for migration.
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMilliseconds(10000));
                    sc.Close();

                    P4M4Zq0Px3("Waiting for migration to begin", GG89uprGnE, M8Q9bXg8MV, true, "Green");
                }
                catch (Exception)
                {

                }
            }
            RefreshView();
        }

        /// <summary>
        /// Context-menu twin of MigAccounts. It uses the same index-to-count mapping, but reads a
        /// different selector and closes gsp78rqHCB instead of hiding dropdowns.
        /// </summary>
        void ContextMigAccounts(object sender, EventArgs e)
        {
            try
            {
                RegistryKey hive = Registry.LocalMachine;
                RegistryKey key = hive.OpenSubKey(Path.RegData, true);
                if (TFe70s3rFm.SelectedIndex == 0) key.SetValue("nummbx", 2);
                else if (TFe70s3rFm.SelectedIndex == 1) key.SetValue("nummbx", 3);
                else if (TFe70s3rFm.SelectedIndex == 2) key.SetValue("nummbx", 4);
                key.Close();
                hive.Close();

                Thread.Sleep(100);
                gsp78rqHCB.Close();
                // The status update is skipped while Rgj9LajkQ6 is set. The flag is cleared
                // afterwards on both paths, so it suppresses only one call.
                if (!Rgj9LajkQ6) P4M4Zq0Px3("Settings applied", GG89uprGnE, M8Q9bXg8MV, true, "Green");
            }
            catch (Exception)
            {
                Thread.Sleep(100);
                gsp78rqHCB.Close();
                if (!Rgj9LajkQ6) L0f4HH7TW1("Failed to invoke migration", GG89uprGnE, M8Q9bXg8MV, true, "Green");
            }
            Rgj9LajkQ6 = false;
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
        /// Clearing the field on close lets the matching popup method create a fresh window next
        /// time instead of bringing a disposed one to front.
        /// </summary>
        void LoggingForm(object sender, FormClosedEventArgs e)
        {
            WRx9BWUlGb = null;
        }

        void SaveForm(object sender, FormClosedEventArgs e)
        {
            n1q9VnSqjN = null;
        }

        void OptionsForm(object sender, FormClosedEventArgs e)
        {
            Of59vthSwe = null;
        }

        /// <summary>
        /// With visible true, an open window is reused and brought to front. The new window is
        /// owned by this form and centred on it. With visible false, a new unowned window is always
        /// created and centred on the screen, replacing the stored reference.
        /// </summary>
        void Checkers(bool visible = true)
        {
            if (visible)
            {
                if (n1q9VnSqjN != null)
                {
                    n1q9VnSqjN.BringToFront();
                    return;
                }
                n1q9VnSqjN = new Form1(this, visible);
                n1q9VnSqjN.MdiParent = this;
                n1q9VnSqjN.Owner = this;
                n1q9VnSqjN.FormClosed += new FormClosedEventHandler(SaveForm);
                n1q9VnSqjN.ShowInTaskbar = false;
                n1q9VnSqjN.StartPosition = FormStartPosition.CenterParent;
                n1q9VnSqjN.Show();
            }
            else
            {
                n1q9VnSqjN = new Form1(this, visible);
                n1q9VnSqjN.MdiParent = this;
                n1q9VnSqjN.FormClosed += new FormClosedEventHandler(SaveForm);
                n1q9VnSqjN.ShowInTaskbar = false;
                n1q9VnSqjN.StartPosition = FormStartPosition.CenterScreen;
                n1q9VnSqjN.Show();
            }
        }

        void Optioners(bool visible = true)
        {
            if (visible)
            {
                if (Of59vthSwe != null)
                {
                    Of59vthSwe.BringToFront();
                    return;
                }
                Of59vthSwe = new Form10(orr9FG2S8k, this, visible);
                Of59vthSwe.Owner = this;
                Of59vthSwe.FormClosed += new FormClosedEventHandler(OptionsForm);
                Of59vthSwe.ShowInTaskbar = false;
                Of59vthSwe.StartPosition = FormStartPosition.CenterParent;
                Of59vthSwe.Show();
            }
            else
            {
                Of59vthSwe = new Form10(orr9FG2S8k, this, visible);
                Of59vthSwe.FormClosed += new FormClosedEventHandler(OptionsForm);
                Of59vthSwe.ShowInTaskbar = false;
                Of59vthSwe.StartPosition = FormStartPosition.CenterScreen;
                Of59vthSwe.Show();
            }
        }

        void TargetPopup(bool visible = true)
        {
            if (visible)
            {
                if (Fmi9K18XQw != null)
                {
                    Fmi9K18XQw.BringToFront();
                    return;
                }
                // Owned windows sit at fixed positions. Source sits at x 10 and is 507 wide, so it
                // ends at 517. Target at x 540 leaves a 23-pixel gap between them.
                Fmi9K18XQw = new Target(orr9FG2S8k);
                Fmi9K18XQw.Owner = this;
                Fmi9K18XQw.FormClosed += new FormClosedEventHandler(TargetForm);
                Fmi9K18XQw.ShowInTaskbar = false;
                Fmi9K18XQw.Location = new Point(540, 30);
                // A non-zero ftc gives the short 217-pixel layout. Otherwise the window is 474
                // pixels tall.
                if (orr9FG2S8k.TargetServerType != 0) Fmi9K18XQw.ClientSize = new Size(507, 217);
                else Fmi9K18XQw.ClientSize = new Size(507, 474);
                Fmi9K18XQw.Show();
            }
            else
            {
                Fmi9K18XQw = new Target(orr9FG2S8k);
                Fmi9K18XQw.FormClosed += new FormClosedEventHandler(TargetForm);
                Fmi9K18XQw.ShowInTaskbar = false;
                Fmi9K18XQw.StartPosition = FormStartPosition.CenterScreen;
                // The screen-centred heights are each 13 pixels taller than the owned ones: 230
                // against 217, and 487 against 474.
                if (orr9FG2S8k.TargetServerType != 0) Fmi9K18XQw.ClientSize = new Size(507, 230);
                else Fmi9K18XQw.ClientSize = new Size(507, 487);
                Fmi9K18XQw.Show();
            }
        }

        void SourcePopup(bool visible = true)
        {
            if (visible)
            {
                if (tU79xQwYgj != null)
                {
                    tU79xQwYgj.BringToFront();
                    return;
                }
                tU79xQwYgj = new Source(orr9FG2S8k);
                tU79xQwYgj.Owner = this;
                tU79xQwYgj.FormClosed += new FormClosedEventHandler(SourceForm);
                tU79xQwYgj.ShowInTaskbar = false;
                tU79xQwYgj.Location = new Point(10, 30);
                // A non-zero fsc selects the short layout, as ftc does for Target. Otherwise the
                // window is 498 pixels tall, or 511 when centred on screen.
                if (orr9FG2S8k.SourceServerType != 0) tU79xQwYgj.ClientSize = new Size(507, 217);
                else tU79xQwYgj.ClientSize = new Size(507, 498);
                tU79xQwYgj.Show();
            }
            else
            {
                tU79xQwYgj = new Source(orr9FG2S8k);
                tU79xQwYgj.FormClosed += new FormClosedEventHandler(SourceForm);
                tU79xQwYgj.ShowInTaskbar = false;
                tU79xQwYgj.StartPosition = FormStartPosition.CenterScreen;
                if (orr9FG2S8k.SourceServerType != 0) tU79xQwYgj.ClientSize = new Size(507, 230);
                else tU79xQwYgj.ClientSize = new Size(507, 511);
                tU79xQwYgj.Show();
            }
        }

        /// <summary>
        /// Follows the same reuse-or-create pattern as Checkers, centring on this form when owned.
        /// </summary>
        void AboutPopup(bool visible = true)
        {
            if (visible)
            {
                if (J9691LOFpY != null)
                {
                    J9691LOFpY.BringToFront();
                    return;
                }
                J9691LOFpY = new About(orr9FG2S8k, this, visible);
                J9691LOFpY.Owner = this;
                J9691LOFpY.FormClosed += new FormClosedEventHandler(settingsHeaderPanel_PaintBorderOnly);
                J9691LOFpY.ShowInTaskbar = false;
                J9691LOFpY.StartPosition = FormStartPosition.CenterParent;
                J9691LOFpY.Show();
            }
            else
            {
                J9691LOFpY = new About(orr9FG2S8k, this, visible);
                J9691LOFpY.FormClosed += new FormClosedEventHandler(settingsHeaderPanel_PaintBorderOnly);
                J9691LOFpY.ShowInTaskbar = false;
                J9691LOFpY.StartPosition = FormStartPosition.CenterScreen;
                J9691LOFpY.Show();
            }
        }
    }
}
