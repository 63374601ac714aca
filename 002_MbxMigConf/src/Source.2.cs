using System;
using System.ComponentModel;
using System.Drawing;
using System.Security.Principal;
using System.Windows.Forms;
using Microsoft.Win32;
using MbxMigLib;
using System.DirectoryServices.ActiveDirectory;

namespace MbxMigConf
{
    public partial class Source : Form
    {
        private void CfgFromReg()
        {
            if (iPQc0ui3K9 != null)
            {
                // Only SyncMethod 1 selects the second entry. Any other value falls back to the
                // first.
                v8DcW4Rckk.SelectedIndex = (iPQc0ui3K9.SyncMethod == 1) ? 1 : 0;
                NkScbSn76C.Checked = Convert.ToBoolean(iPQc0ui3K9.MigrateSidHistory);
                Q5hc1dKtdU.Text = iPQc0ui3K9.ExportThreads.ToString();
                // Parse throws if the stored export count is not numeric. A count of 0 or less
                // leaves the flag unset.
                if (Int32.Parse(Q5hc1dKtdU.Text) > 0)
                    AjlcsA7lYp = true;
                yuAcKdoKfd.Text = iPQc0ui3K9.SourceUser.ToString();
                VhlcxeqDDa.Text = iPQc0ui3K9.SourcePassword.ToString();
                gIZcaAuAm0.Text = iPQc0ui3K9.SourceDomain;
                kK6cna6F1K.Text = iPQc0ui3K9.SourceDomainController;
                tyscOQLZqm.Text = iPQc0ui3K9.SourceContainer;
                V2qctPOd1e.Text = iPQc0ui3K9.ImportThreads.ToString();
                TwicGJPWFL.Checked = Convert.ToBoolean(iPQc0ui3K9.UseSourceCredentials);
                wYwcmN1P7t.Checked = Convert.ToBoolean(iPQc0ui3K9.IncludeGroups);
                kXFclCOY1N.Text = iPQc0ui3K9.TargetUser.ToString();
                WrJcFtDOip.Text = iPQc0ui3K9.TargetPassword.ToString();
            }
            // The size is applied whether or not any values were loaded.
            this.Size = new Size(507, 498);
        }

        private void StyleTextBox(TextBox box, bool readOnly = false)
        {
            box.BorderStyle = BorderStyle.FixedSingle;
            box.ReadOnly = readOnly;
            box.BackColor = SystemColors.Window;
            box.ForeColor = SystemColors.WindowText;
            // Each call moves the box 2 pixels up and left, so calling it twice on one box shifts
            // it 4 pixels.
            box.Left = box.Left - 2;
            box.Top = box.Top - 2;
        }

        private void ShowCombo(ComboBox combo, Label label, bool unused = false)
        {
            combo.Visible = true;
            label.Visible = false;
        }

        private void UnlockControls()
        {
            ShowCombo(v8DcW4Rckk, B36cCGDnHH, false);
            StyleTextBox(Q5hc1dKtdU, false);
            StyleTextBox(yuAcKdoKfd, false);
            StyleTextBox(VhlcxeqDDa, false);
            StyleTextBox(kK6cna6F1K, false);
            StyleTextBox(gIZcaAuAm0, false);
            StyleTextBox(tyscOQLZqm, false);
            wYwcmN1P7t.Enabled = true;
            StyleTextBox(V2qctPOd1e, false);
            TwicGJPWFL.Enabled = true;
            StyleTextBox(kXFclCOY1N, false);
            // The target credential boxes can be edited only while the source credentials are not
            // being reused.
            kXFclCOY1N.Enabled = !TwicGJPWFL.Checked;
            StyleTextBox(WrJcFtDOip, false);
            WrJcFtDOip.Enabled = !TwicGJPWFL.Checked;
            xRG7xlRGoJ(NkScbSn76C, true);
        }

        private void TgUgSrc_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            UnlockControls();
            St5cTsm0r9.Visible = false;
        }

        private void btMoreDetails_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://help.example/source-settings");
        }

        /// <summary>
        /// Validation, then saving, then the mode 0 follow-up step. Each step runs only if the one
        /// before it succeeded.
        /// </summary>
        private void SetState(int mode)
        {
            if (A1YcjKYSnV(mode))
            {
                if (SaveConfig(mode))
                {
                    if (mode == 0)
                        OI1cM68P3m();
                }
            }
        }

        private bool SaveConfig(int mode)
        {
            bool saved = false;
            try
            {
                // If nothing was loaded, a new set of values is started so the assignments below
                // have somewhere to go.
                if (iPQc0ui3K9 == null)
                    iPQc0ui3K9 = new RegistryValues();
                RegistryKey root = Registry.LocalMachine;
                // This makes sure the key exists, creating it if absent, before any field is
                // changed.
                RegistryKey checkKey = root.OpenSubKey("SOFTWARE\\Microsoft\\ArchiveTools", true);
                if (checkKey == null)
                    checkKey = root.CreateSubKey("SOFTWARE\\Microsoft\\ArchiveTools");
                checkKey.Close();
                root.Close();

                iPQc0ui3K9.SyncMethod = mode;
                // Mode 0 always stores 0 for this setting, whatever the checkbox shows.
                iPQc0ui3K9.MigrateSidHistory = mode == 0 ? 0 : (NkScbSn76C.Checked ? 1 : 0);
                iPQc0ui3K9.ExportThreads = Q5hc1dKtdU.Text;
                iPQc0ui3K9.SourceUser = yuAcKdoKfd.Text;
                iPQc0ui3K9.SourcePassword = VhlcxeqDDa.Text;
                if (mode == 0)
                {
                    iPQc0ui3K9.SourceDomain = gIZcaAuAm0.Text;
                    iPQc0ui3K9.SourceDomainController = kK6cna6F1K.Text;
                    iPQc0ui3K9.ImportThreads = V2qctPOd1e.Text;
                    iPQc0ui3K9.UseSourceCredentials = TwicGJPWFL.Checked ? 1 : 0;
                    // When the source credentials are reused, the target fields are ignored and
                    // the source user and password are copied over them.
                    if (TwicGJPWFL.Checked)
                    {
                        iPQc0ui3K9.TargetUser = yuAcKdoKfd.Text;
                        iPQc0ui3K9.TargetPassword = VhlcxeqDDa.Text;
                    }
                    else
                    {
                        iPQc0ui3K9.TargetUser = kXFclCOY1N.Text;
                        iPQc0ui3K9.TargetPassword = WrJcFtDOip.Text;
                    }
                    iPQc0ui3K9.IncludeGroups = wYwcmN1P7t.Checked ? 1 : 0;
                }
                else if (mode == 1)
                {
                    // Mode 1 has no separate import count. It reuses the export count and always
                    // takes the source credentials as the target ones.
                    iPQc0ui3K9.ImportThreads = Q5hc1dKtdU.Text;
                    iPQc0ui3K9.UseSourceCredentials = 1;
                    iPQc0ui3K9.TargetUser = yuAcKdoKfd.Text;
                    iPQc0ui3K9.TargetPassword = VhlcxeqDDa.Text;
                }

                // Discovery runs only in mode 0 and only when the domain or the controller is
                // blank. A value the user typed is kept unless discovery succeeds, in which case
                // both fields are overwritten.
                if (mode == 0 && (gIZcaAuAm0.Text == "" || kK6cna6F1K.Text == ""))
                {
                    MbxMigOperations ops = new MbxMigOperations(iPQc0ui3K9);
                    string domain = "";
                    string controller = "";
                    if (ops.GetSourceDomain(ref domain, ref controller))
                    {
                        gIZcaAuAm0.Text = domain;
                        iPQc0ui3K9.SourceDomain = domain;
                        kK6cna6F1K.Text = controller;
                        iPQc0ui3K9.SourceDomainController = controller;
                    }
                    ops.Dispose();
                    // These checks still run after discovery. Returning false here exits before
                    // the second registry block, so nothing is written on a failed check.
                    if (gIZcaAuAm0.Text == "")
                    {
                        usf7uo92Zi(gIZcaAuAm0);
                        DH47bdGcby("The source domain is not specified", i98cemavae, saucvoOZxT);
                        return false;
                    }
                    if (kK6cna6F1K.Text == "")
                    {
                        usf7uo92Zi(kK6cna6F1K);
                        DH47bdGcby("The source domain controller is not specified", i98cemavae, saucvoOZxT);
                        return false;
                    }
                }
                // In mode 1 the container keeps its previous in-memory value, and that value is
                // written back unchanged.
                if (mode == 0)
                    iPQc0ui3K9.SourceContainer = tyscOQLZqm.Text;

                RegistryKey baseKey = Registry.LocalMachine;
                RegistryKey key = baseKey.OpenSubKey("SOFTWARE\\Microsoft\\ArchiveTools", true);
                if (key == null)
                    key = baseKey.CreateSubKey("SOFTWARE\\Microsoft\\ArchiveTools");
                key.SetValue("SyncMethod", iPQc0ui3K9.SyncMethod);
                key.SetValue("MigrateSidHistory", iPQc0ui3K9.MigrateSidHistory);
                key.SetValue("ExportThreads", iPQc0ui3K9.ExportThreads.ToString());
                key.SetValue("SourceUser", iPQc0ui3K9.SourceUser.ToString());
                // The user name is passed to the encryption call alongside the password, so the
                // stored password is written together with the user value that is saved beside it.
                // The same applies to the target password.
                key.SetValue("SourcePassword", Crypto.Encrypt(iPQc0ui3K9.SourcePassword.ToString(), iPQc0ui3K9.SourceUser));
                key.SetValue("SourceDomain", iPQc0ui3K9.SourceDomain.ToString());
                key.SetValue("SourceDomainController", iPQc0ui3K9.SourceDomainController.ToString());
                key.SetValue("ImportThreads", iPQc0ui3K9.ImportThreads.ToString());
                key.SetValue("SourceContainer", iPQc0ui3K9.SourceContainer.ToString());
                key.SetValue("UseSourceCredentials", iPQc0ui3K9.UseSourceCredentials);
                key.SetValue("IncludeGroups", iPQc0ui3K9.IncludeGroups);
                key.SetValue("TargetUser", iPQc0ui3K9.TargetUser.ToString());
                key.SetValue("TargetPassword", Crypto.Encrypt(iPQc0ui3K9.TargetPassword.ToString(), iPQc0ui3K9.TargetUser));
                key.Close();
                baseKey.Close();
                // The flag is set as soon as the registry write ends. An exception thrown by the
                // notification step below still lands in the catch and turns the result back to
                // false.
                saved = true;

                if (AtX7WQ8dIx(mode, NkScbSn76C.Checked))
                {
                    FTb7z9xxRe("Source settings have been saved", i98cemavae, saucvoOZxT);
                    if (!St5cTsm0r9.Visible)
                    {
                        ykU7exHVsk();
                        H957BfOr9t(St5cTsm0r9, true);
                    }
                }
            }
            catch (Exception)
            {
                saved = false;
                DH47bdGcby("An unexpected error occured when saving configuration data", i98cemavae, saucvoOZxT);
            }
            return saved;
        }
    }
}
