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
                v8DcW4Rckk.SelectedIndex = (iPQc0ui3K9.SourceServerType == 1) ? 1 : 0;
                NkScbSn76C.Checked = Convert.ToBoolean(iPQc0ui3K9.SourceMFA);
                Q5hc1dKtdU.Text = iPQc0ui3K9.SourceDC.ToString();
                // A stored domain controller marks the source as configured; an empty one leaves
                // the flag unset.
                if (Q5hc1dKtdU.Text.Length > 0)
                    AjlcsA7lYp = true;
                yuAcKdoKfd.Text = iPQc0ui3K9.SourceDCadmin.ToString();
                VhlcxeqDDa.Text = iPQc0ui3K9.SourceDCadminPwd.ToString();
                gIZcaAuAm0.Text = iPQc0ui3K9.SourceDomain;
                kK6cna6F1K.Text = iPQc0ui3K9.SourceHostName;
                tyscOQLZqm.Text = iPQc0ui3K9.SourceSMTP;
                V2qctPOd1e.Text = iPQc0ui3K9.SourceExchange.ToString();
                TwicGJPWFL.Checked = Convert.ToBoolean(iPQc0ui3K9.SourceCredentialsSame);
                wYwcmN1P7t.Checked = Convert.ToBoolean(iPQc0ui3K9.MigrateSID);
                kXFclCOY1N.Text = iPQc0ui3K9.SourceExchangeAdmin.ToString();
                WrJcFtDOip.Text = iPQc0ui3K9.SourceExchangeAdminPwd.ToString();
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
            StripCheckbox(NkScbSn76C, true);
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
            if (ValidateInput(mode))
            {
                if (SaveConfig(mode))
                {
                    if (mode == 0)
                        CheckPreRequisites();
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
                RegistryKey checkKey = root.OpenSubKey(APPREG, true);
                if (checkKey == null)
                    checkKey = root.CreateSubKey(APPREG);
                checkKey.Close();
                root.Close();

                iPQc0ui3K9.SourceServerType = mode;
                // Mode 0 always stores 0 for this setting, whatever the checkbox shows.
                iPQc0ui3K9.SourceMFA = mode == 0 ? 0 : (NkScbSn76C.Checked ? 1 : 0);
                iPQc0ui3K9.SourceDC = Q5hc1dKtdU.Text;
                iPQc0ui3K9.SourceDCadmin = yuAcKdoKfd.Text;
                iPQc0ui3K9.SourceDCadminPwd = VhlcxeqDDa.Text;
                if (mode == 0)
                {
                    iPQc0ui3K9.SourceDomain = gIZcaAuAm0.Text;
                    iPQc0ui3K9.SourceHostName = kK6cna6F1K.Text;
                    iPQc0ui3K9.SourceExchange = V2qctPOd1e.Text;
                    iPQc0ui3K9.SourceCredentialsSame = TwicGJPWFL.Checked ? 1 : 0;
                    // When the source credentials are reused, the target fields are ignored and
                    // the source user and password are copied over them.
                    if (TwicGJPWFL.Checked)
                    {
                        iPQc0ui3K9.SourceExchangeAdmin = yuAcKdoKfd.Text;
                        iPQc0ui3K9.SourceExchangeAdminPwd = VhlcxeqDDa.Text;
                    }
                    else
                    {
                        iPQc0ui3K9.SourceExchangeAdmin = kXFclCOY1N.Text;
                        iPQc0ui3K9.SourceExchangeAdminPwd = WrJcFtDOip.Text;
                    }
                    iPQc0ui3K9.MigrateSID = wYwcmN1P7t.Checked ? 1 : 0;
                }
                else if (mode == 1)
                {
                    // Mode 1 has no separate import count. It reuses the export count and always
                    // takes the source credentials as the target ones.
                    iPQc0ui3K9.SourceExchange = Q5hc1dKtdU.Text;
                    iPQc0ui3K9.SourceCredentialsSame = 1;
                    iPQc0ui3K9.SourceExchangeAdmin = yuAcKdoKfd.Text;
                    iPQc0ui3K9.SourceExchangeAdminPwd = VhlcxeqDDa.Text;
                }

                // Discovery runs only in mode 0 and only when the domain or the controller is
                // blank. A value the user typed is kept unless discovery succeeds, in which case
                // both fields are overwritten.
                if (mode == 0 && (gIZcaAuAm0.Text == "" || kK6cna6F1K.Text == ""))
                {
                    MbxMigOperations ops = new MbxMigOperations(iPQc0ui3K9);
                    string domain = "";
                    string controller = "";
                    if (ops.GetSourceDomain(ref controller, ref domain))
                    {
                        gIZcaAuAm0.Text = domain;
                        iPQc0ui3K9.SourceDomain = domain;
                        kK6cna6F1K.Text = controller;
                        iPQc0ui3K9.SourceHostName = controller;
                    }
                    ops.Dispose();
                    // These checks still run after discovery. Returning false here exits before
                    // the second registry block, so nothing is written on a failed check.
                    if (gIZcaAuAm0.Text == "")
                    {
                        FocusControl(gIZcaAuAm0);
                        SetMouseEnterTxtToolTip("The source domain is not specified", i98cemavae, saucvoOZxT);
                        return false;
                    }
                    if (kK6cna6F1K.Text == "")
                    {
                        FocusControl(kK6cna6F1K);
                        SetMouseEnterTxtToolTip("The source domain controller is not specified", i98cemavae, saucvoOZxT);
                        return false;
                    }
                }
                // In mode 1 the container keeps its previous in-memory value, and that value is
                // written back unchanged.
                if (mode == 0)
                    iPQc0ui3K9.SourceSMTP = tyscOQLZqm.Text;

                RegistryKey baseKey = Registry.LocalMachine;
                RegistryKey key = baseKey.OpenSubKey(APPREG, true);
                if (key == null)
                    key = baseKey.CreateSubKey(APPREG);
                key.SetValue("SourceServerType", iPQc0ui3K9.SourceServerType);
                key.SetValue("SourceMFA", iPQc0ui3K9.SourceMFA);
                key.SetValue("SourceDC", iPQc0ui3K9.SourceDC.ToString());
                key.SetValue("SourceDCadmin", iPQc0ui3K9.SourceDCadmin.ToString());
                // The user name is passed to the encryption call alongside the password, so the
                // stored password is written together with the user value that is saved beside it.
                // The same applies to the target password.
                key.SetValue("SourceDCadminPwd", CryptoHelper.Encrypt(iPQc0ui3K9.SourceDCadminPwd.ToString(), iPQc0ui3K9.SourceDCadmin));
                key.SetValue("SourceDomain", iPQc0ui3K9.SourceDomain.ToString());
                key.SetValue("SourceHostName", iPQc0ui3K9.SourceHostName.ToString());
                key.SetValue("SourceExchange", iPQc0ui3K9.SourceExchange.ToString());
                key.SetValue("SourceSMTP", iPQc0ui3K9.SourceSMTP.ToString());
                key.SetValue("SourceCredentialsSame", iPQc0ui3K9.SourceCredentialsSame);
                key.SetValue("MigrateSID", iPQc0ui3K9.MigrateSID);
                key.SetValue("SourceExchangeAdmin", iPQc0ui3K9.SourceExchangeAdmin.ToString());
                key.SetValue("SourceExchangeAdminPwd", CryptoHelper.Encrypt(iPQc0ui3K9.SourceExchangeAdminPwd.ToString(), iPQc0ui3K9.SourceExchangeAdmin));
                key.Close();
                baseKey.Close();
                // The flag is set as soon as the registry write ends. An exception thrown by the
                // notification step below still lands in the catch and turns the result back to
                // false.
                saved = true;

                if (InitPowerShellAndVerifyConnection(mode, NkScbSn76C.Checked))
                {
                    SetMouseEnterTxtInfoToolTip("Source settings have been saved", i98cemavae, saucvoOZxT);
                    if (!St5cTsm0r9.Visible)
                    {
                        ResetForm();
                        ShowLink(St5cTsm0r9, true);
                    }
                }
            }
            catch (Exception)
            {
                saved = false;
                SetMouseEnterTxtToolTip("An unexpected error occured when saving configuration data", i98cemavae, saucvoOZxT);
            }
            return saved;
        }
    }
}
