/*
 * Loads the source-server settings from currentSettings into the form, unlocks the fields for
 * editing, and writes edited values back to the registry under APPREG. SetState is the save path:
 * it runs ValidateInput, then SaveConfig, then CheckPreRequisites for mode 0 only. SaveConfig
 * updates currentSettings from the controls and may look up a missing domain through
 * MbxMigOperations. It then writes every value to the registry and checks the connection through
 * InitPowerShellAndVerifyConnection. Mode 0 saves the full domain and Exchange set; mode 1 reuses
 * the server and account fields for Exchange.
 */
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
        /// <summary>
        /// Fills the controls from currentSettings. When there are no settings, it leaves the
        /// controls as they are and only resizes the form.
        /// </summary>
        private void CfgFromReg()
        {
            if (currentSettings != null)
            {
                // Only a stored type of 1 selects the second entry; 0 or any other value selects
                // the first.
                cmbSourceServerType.SelectedIndex = (currentSettings.SourceServerType == 1) ? 1 : 0;
                // SaveConfig stores this flag and the two below as 0 or 1, so a stored 1 checks
                // the box.
                chkMfa.Checked = Convert.ToBoolean(currentSettings.SourceMFA);
                txtSourceServer.Text = currentSettings.SourceDC.ToString();
                // A stored domain controller marks the source as configured; an empty one leaves
                // the flag unset.
                if (txtSourceServer.Text.Length > 0)
                    hasSavedServer = true;
                txtSourceUserName.Text = currentSettings.SourceDCadmin.ToString();
                VhlcxeqDDa.Text = currentSettings.SourceDCadminPwd.ToString();
                txtSourceDomain.Text = currentSettings.SourceDomain;
                txtDomainController.Text = currentSettings.SourceHostName;
                txtSmtpDomain.Text = currentSettings.SourceSMTP;
                txtExchangeServer.Text = currentSettings.SourceExchange.ToString();
                chkSameExchangeCredentials.Checked = Convert.ToBoolean(currentSettings.SourceCredentialsSame);
                chkMigrateSid.Checked = Convert.ToBoolean(currentSettings.MigrateSID);
                txtExchangeAdmin.Text = currentSettings.SourceExchangeAdmin.ToString();
                txtExchangeAdminPassword.Text = currentSettings.SourceExchangeAdminPwd.ToString();
            }
            // Runs whether or not settings were loaded, so the form size is the same in both
            // cases.
            this.Size = new Size(507, 498);
        }

        /// <summary>
        /// Gives a text box a flat single border with standard window colours and moves it up and
        /// left by 2 pixels. The move adds up on each call, so two calls shift the box by 4 pixels.
        /// </summary>
        private void StyleTextBox(TextBox box, bool readOnly = false)
        {
            box.BorderStyle = BorderStyle.FixedSingle;
            box.ReadOnly = readOnly;
            box.BackColor = SystemColors.Window;
            box.ForeColor = SystemColors.WindowText;
            box.Left = box.Left - 2;
            box.Top = box.Top - 2;
        }

        /// <summary>
        /// Shows the combo and hides the label that stood in its place.
        /// </summary>
        private void ShowCombo(ComboBox combo, Label label, bool unused = false)
        {
            combo.Visible = true;
            label.Visible = false;
        }

        /// <summary>
        /// Makes every source field editable again.
        /// </summary>
        private void UnlockControls()
        {
            ShowCombo(cmbSourceServerType, lblServerTypeText, false);
            StyleTextBox(txtSourceServer, false);
            StyleTextBox(txtSourceUserName, false);
            StyleTextBox(VhlcxeqDDa, false);
            StyleTextBox(txtDomainController, false);
            StyleTextBox(txtSourceDomain, false);
            StyleTextBox(txtSmtpDomain, false);
            chkMigrateSid.Enabled = true;
            StyleTextBox(txtExchangeServer, false);
            chkSameExchangeCredentials.Enabled = true;
            StyleTextBox(txtExchangeAdmin, false);
            // The separate Exchange account fields stay disabled while the same credentials are
            // reused. SaveConfig ignores them in that case.
            txtExchangeAdmin.Enabled = !chkSameExchangeCredentials.Checked;
            StyleTextBox(txtExchangeAdminPassword, false);
            txtExchangeAdminPassword.Enabled = !chkSameExchangeCredentials.Checked;
            StripCheckbox(chkMfa, true);
        }

        /// <summary>
        /// Unlocks the fields and hides the link, so this runs only once until ResetForm and
        /// ShowLink show the link again.
        /// </summary>
        private void TgUgSrc_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            UnlockControls();
            lnkChangeSettings.Visible = false;
        }

        private void btMoreDetails_Click(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://help.example/source-settings");
        }

        /// <summary>
        /// Each step runs only if the one before succeeded. Prerequisites are checked only for mode
        /// 0 and only after a save that returned true.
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

        /// <summary>
        /// Returns true once the registry write finishes, even when the connection check that
        /// follows fails. It returns false on any exception or when mode 0 has no domain or
        /// controller after lookup.
        /// </summary>
        private bool SaveConfig(int mode)
        {
            bool saved = false;
            try
            {
                // Makes sure the APPREG key exists before any values change. Opening HKLM for
                // writing fails without admin rights, and the catch block below reports that
                // failure.
                if (currentSettings == null)
                    currentSettings = new RegistryValues();
                RegistryKey root = Registry.LocalMachine;
                RegistryKey checkKey = root.OpenSubKey(APPREG, true);
                if (checkKey == null)
                    checkKey = root.CreateSubKey(APPREG);
                checkKey.Close();
                root.Close();

                currentSettings.SourceServerType = mode;
                // Mode 0 always stores MFA as off, whatever the checkbox shows.
                currentSettings.SourceMFA = mode == 0 ? 0 : (chkMfa.Checked ? 1 : 0);
                currentSettings.SourceDC = txtSourceServer.Text;
                currentSettings.SourceDCadmin = txtSourceUserName.Text;
                currentSettings.SourceDCadminPwd = VhlcxeqDDa.Text;
                if (mode == 0)
                {
                    currentSettings.SourceDomain = txtSourceDomain.Text;
                    currentSettings.SourceHostName = txtDomainController.Text;
                    currentSettings.SourceExchange = txtExchangeServer.Text;
                    currentSettings.SourceCredentialsSame = chkSameExchangeCredentials.Checked ? 1 : 0;
                    if (chkSameExchangeCredentials.Checked)
                    {
                        currentSettings.SourceExchangeAdmin = txtSourceUserName.Text;
                        currentSettings.SourceExchangeAdminPwd = VhlcxeqDDa.Text;
                    }
                    else
                    {
                        currentSettings.SourceExchangeAdmin = txtExchangeAdmin.Text;
                        currentSettings.SourceExchangeAdminPwd = txtExchangeAdminPassword.Text;
                    }
                    currentSettings.MigrateSID = chkMigrateSid.Checked ? 1 : 0;
                }
                else if (mode == 1)
                {
                    currentSettings.SourceExchange = txtSourceServer.Text;
                    currentSettings.SourceCredentialsSame = 1;
                    currentSettings.SourceExchangeAdmin = txtSourceUserName.Text;
                    currentSettings.SourceExchangeAdminPwd = VhlcxeqDDa.Text;
                }

                // When either field is blank in mode 0, a lookup fills both. A successful lookup
                // also replaces the field the user did fill. currentSettings already holds the
                // edited values even if this block returns false.
                if (mode == 0 && (txtSourceDomain.Text == "" || txtDomainController.Text == ""))
                {
                    MbxMigOperations ops = new MbxMigOperations(currentSettings);
                    string domain = "";
                    string controller = "";
                    if (ops.GetSourceDomain(ref controller, ref domain))
                    {
                        txtSourceDomain.Text = domain;
                        currentSettings.SourceDomain = domain;
                        txtDomainController.Text = controller;
                        currentSettings.SourceHostName = controller;
                    }
                    ops.Dispose();
                    if (txtSourceDomain.Text == "")
                    {
                        FocusControl(txtSourceDomain);
                        SetMouseEnterTxtToolTip("The source domain is not specified", i98cemavae, lblStatusMessage);
                        return false;
                    }
                    if (txtDomainController.Text == "")
                    {
                        FocusControl(txtDomainController);
                        SetMouseEnterTxtToolTip("The source domain controller is not specified", i98cemavae, lblStatusMessage);
                        return false;
                    }
                }
                // SMTP is only taken from the form in mode 0. In mode 1 the previous value is
                // written again below, as are the domain and host name.
                if (mode == 0)
                    currentSettings.SourceSMTP = txtSmtpDomain.Text;

                // Writes every setting, whatever the mode. Numbers are written as they are, and
                // the two passwords go through CryptoHelper.Encrypt with their matching account
                // name as the second argument.
                RegistryKey baseKey = Registry.LocalMachine;
                RegistryKey key = baseKey.OpenSubKey(APPREG, true);
                if (key == null)
                    key = baseKey.CreateSubKey(APPREG);
                key.SetValue("SourceServerType", currentSettings.SourceServerType);
                key.SetValue("SourceMFA", currentSettings.SourceMFA);
                key.SetValue("SourceDC", currentSettings.SourceDC.ToString());
                key.SetValue("SourceDCadmin", currentSettings.SourceDCadmin.ToString());
                key.SetValue("SourceDCadminPwd", CryptoHelper.Encrypt(currentSettings.SourceDCadminPwd.ToString(), currentSettings.SourceDCadmin));
                key.SetValue("SourceDomain", currentSettings.SourceDomain.ToString());
                key.SetValue("SourceHostName", currentSettings.SourceHostName.ToString());
                key.SetValue("SourceExchange", currentSettings.SourceExchange.ToString());
                key.SetValue("SourceSMTP", currentSettings.SourceSMTP.ToString());
                key.SetValue("SourceCredentialsSame", currentSettings.SourceCredentialsSame);
                key.SetValue("MigrateSID", currentSettings.MigrateSID);
                key.SetValue("SourceExchangeAdmin", currentSettings.SourceExchangeAdmin.ToString());
                key.SetValue("SourceExchangeAdminPwd", CryptoHelper.Encrypt(currentSettings.SourceExchangeAdminPwd.ToString(), currentSettings.SourceExchangeAdmin));
                key.Close();
                baseKey.Close();
                saved = true;

                // Runs after the values are saved. ResetForm and the change-settings link run only
                // when the link is hidden, which means the form is in editing mode.
                if (InitPowerShellAndVerifyConnection(mode, chkMfa.Checked))
                {
                    SetMouseEnterTxtInfoToolTip("Source settings have been saved", i98cemavae, lblStatusMessage);
                    if (!lnkChangeSettings.Visible)
                    {
                        ResetForm();
                        ShowLink(lnkChangeSettings, true);
                    }
                }
            }
            catch (Exception)
            {
                saved = false;
                SetMouseEnterTxtToolTip("An unexpected error occured when saving configuration data", i98cemavae, lblStatusMessage);
            }
            return saved;
        }
    }
}
