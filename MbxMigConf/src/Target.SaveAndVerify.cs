/*
 * Saves the target-side connection settings from the form into targetSettings and into the HKLM
 * APPREG registry key, then checks that the entered servers can be reached. ApplyTargetSettings
 * runs _IsValid, then SaveTargetSettings, and for mode 0 it then runs CheckTargetConfiguration.
 * SaveTargetSettings fills targetSettings, may look up a missing host name and domain, writes the
 * values with both passwords passed through CryptoHelper.Encrypt, and then calls VerifyConnection.
 * Mode 0 checks TargetDC and then TargetExchange with separate credentials, while mode 1 checks
 * the server field alone, with an optional MFA path. OnServerTypeSelected hands the chosen mode to
 * a ServerTypeJob on a new thread and starts tmrWorker.
 */
using MbxMigLib;
using System;

namespace MbxMigConf
{
    public partial class Target : System.Windows.Forms.Form
    {
        /// <summary>
        /// Copies the form fields for the given mode into targetSettings, checks the mode 0 fields,
        /// writes everything under HKLM APPREG and then runs VerifyConnection. It returns true once
        /// the registry write finishes, even if the connection check then fails. A validation
        /// failure returns false before any values are written. Any exception, including one from
        /// the registry or from VerifyConnection, returns false with a generic error tooltip.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool SaveTargetSettings(int mode)
        {
            Microsoft.Win32.RegistryKey lmKey = default;
            Microsoft.Win32.RegistryKey checkKey = default;
            Microsoft.Win32.RegistryKey rootKey = default;
            Microsoft.Win32.RegistryKey mbxMigTgtKey = default;
            bool ret;
            ret = false;
            try
            {
                // When no settings exist yet, a fresh RegistryValues is filled in from the form.
                if (targetSettings == null)
                    targetSettings = new MbxMigLib.RegistryValues();

                //Make sure the target key exists
                lmKey = Microsoft.Win32.Registry.LocalMachine;
                // The key is opened writable, or created if it is absent, so that it exists before
                // the values are set further down; both handles are closed straight away.
                checkKey = lmKey.OpenSubKey(APPREG, true);
                if (checkKey == null)
                    checkKey = lmKey.CreateSubKey(APPREG);
                checkKey.Close();
                lmKey.Close();

                targetSettings.TargetServerType = mode;
                // MFA is only recorded for modes other than 0; mode 0 always stores 0, whatever
                // the checkbox shows.
                targetSettings.TargetMFA = mode == 0 ? 0 : (chkTargetMfa.Checked ? 1 : 0);
                targetSettings.TargetDC = txtTargetServer.Text;
                targetSettings.TargetDCadmin = txtTargetAdminUser.Text;
                targetSettings.TargetDCadminPwd = txtTargetAdminPassword.Text;
                // Mode 0 takes the Exchange credentials from the admin fields when the
                // same-credentials box is ticked, and from their own fields otherwise; the box
                // itself is stored as 1 or 0.
                if (mode == 0)
                {
                    targetSettings.TargetHostName = txtTargetHostName.Text;
                    targetSettings.TargetDomain = txtTargetDomain.Text;
                    targetSettings.TargetExchange = txtTargetExchangeServer.Text;
                    targetSettings.TargetCredentialsSame = chkTargetSameCredentials.Checked ? 1 : 0;
                    if (chkTargetSameCredentials.Checked)
                    {
                        targetSettings.TargetExchangeAdmin = txtTargetAdminUser.Text;
                        targetSettings.TargetExchangeAdminPwd = txtTargetAdminPassword.Text;
                    }
                    else
                    {
                        targetSettings.TargetExchangeAdmin = txtTargetExchangeAdmin.Text;
                        targetSettings.TargetExchangeAdminPwd = txtTargetExchangeAdminPassword.Text;
                    }
                }
                else if (mode == 1)
                {
                    // Mode 1 treats the server field as the Exchange endpoint and always reuses
                    // the admin credentials. Host name, domain, ADMT, PES and SMTP are not set in
                    // this branch, so they keep whatever targetSettings already held.
                    targetSettings.TargetExchange = txtTargetServer.Text;
                    targetSettings.TargetCredentialsSame = 1;
                    targetSettings.TargetExchangeAdmin = txtTargetAdminUser.Text;
                    targetSettings.TargetExchangeAdminPwd = txtTargetAdminPassword.Text;
                }

                if (mode == 0)
                {
                    // When either the host name or the domain is blank, both are requested from
                    // GetTargetDomain using the settings gathered so far. On success both text
                    // boxes and both settings are overwritten, including a value the user had
                    // typed into the other box.
                    if (txtTargetHostName.Text == "" || txtTargetDomain.Text == "")
                    {
                        MbxMigLib.MbxMigOperations ops = new MbxMigLib.MbxMigOperations(targetSettings);
                        string srcServerName = "";
                        string srcDomain = "";
                        if (ops.GetTargetDomain(ref srcServerName, ref srcDomain))
                        {
                            txtTargetHostName.Text = srcServerName;
                            targetSettings.TargetHostName = srcServerName;
                            txtTargetDomain.Text = srcDomain;
                            targetSettings.TargetDomain = srcDomain;
                        }
                        ops.Dispose();
                        if (txtTargetHostName.Text == "" && targetSettings.TargetServerType == 1)
                        {
                            FocusTextBox(txtTargetHostName);
                            ShowErrorToolTip(Msg.TargetSrvNameNotFilled, tipMessage, lblTargetMessage);
                            return false;
                        }
                        // A domain that is still blank after the lookup stops the save and puts
                        // the focus on that box.
                        if (txtTargetDomain.Text == "")
                        {
                            FocusTextBox(txtTargetDomain);
                            ShowErrorToolTip(Msg.TargetDomainNameNotFilled, tipMessage, lblTargetMessage);
                            return false;
                        }
                    }

                    targetSettings.TargetADMTexe = txtTargetAdmtExe.Text;
                    targetSettings.TargetPES = txtTargetPasswordExportServer.Text;
                    targetSettings.TargetSMTP = txtTargetSmtp.Text;
                    // The ADMT path and the PES field must be filled together or both left empty;
                    // filling only one of them stops the save and focuses the empty box.
                    if (txtTargetAdmtExe.Text != "" && txtTargetPasswordExportServer.Text == "")
                    {
                        FocusTextBox(txtTargetPasswordExportServer);
                        ShowErrorToolTip(Msg.TargetProxyPortNotFilled, tipMessage, lblTargetMessage);
                        return false;
                    }
                    if (txtTargetAdmtExe.Text == "" && txtTargetPasswordExportServer.Text != "")
                    {
                        FocusTextBox(txtTargetAdmtExe);
                        ShowErrorToolTip(Msg.TargetProxyServerNotFilled, tipMessage, lblTargetMessage);
                        return false;
                    }
                }

                //Save the target_X details to registry
                rootKey = Microsoft.Win32.Registry.LocalMachine;
                mbxMigTgtKey = rootKey.OpenSubKey(APPREG, true);
                if (mbxMigTgtKey == null)
                    mbxMigTgtKey = rootKey.CreateSubKey(APPREG);
                // Integer values are written as registry DWORDs and strings as string values;
                // calling ToString on a null property throws, which lands in the catch below.
                mbxMigTgtKey.SetValue("TargetServerType", targetSettings.TargetServerType);
                mbxMigTgtKey.SetValue("TargetMFA", targetSettings.TargetMFA);
                mbxMigTgtKey.SetValue("TargetDC", targetSettings.TargetDC.ToString());
                mbxMigTgtKey.SetValue("TargetDCadmin", targetSettings.TargetDCadmin.ToString());
                // Both passwords are stored only as the output of CryptoHelper.Encrypt, with the
                // matching admin name passed as the second argument.
                mbxMigTgtKey.SetValue("TargetDCadminPwd", CryptoHelper.Encrypt(targetSettings.TargetDCadminPwd.ToString(), targetSettings.TargetDCadmin));
                mbxMigTgtKey.SetValue("TargetHostName", targetSettings.TargetHostName.ToString());
                mbxMigTgtKey.SetValue("TargetDomain", targetSettings.TargetDomain.ToString());
                mbxMigTgtKey.SetValue("TargetADMTexe", targetSettings.TargetADMTexe.ToString());
                mbxMigTgtKey.SetValue("TargetPES", targetSettings.TargetPES.ToString());
                mbxMigTgtKey.SetValue("TargetSMTP", targetSettings.TargetSMTP.ToString());
                mbxMigTgtKey.SetValue("TargetExchange", targetSettings.TargetExchange.ToString());
                mbxMigTgtKey.SetValue("TargetCredentialsSame", targetSettings.TargetCredentialsSame);
                mbxMigTgtKey.SetValue("TargetExchangeAdmin", targetSettings.TargetExchangeAdmin.ToString());
                mbxMigTgtKey.SetValue("TargetExchangeAdminPwd", CryptoHelper.Encrypt(targetSettings.TargetExchangeAdminPwd.ToString(), targetSettings.TargetExchangeAdmin));
                mbxMigTgtKey.Close();
                rootKey.Close();
                // This is set before verification, so a failed connection check still reports a
                // successful save, while an exception thrown during the check resets the result to
                // false.
                ret = true;

                // The MFA checkbox is passed as the secure flag, and VerifyConnection shows its
                // own error tooltips. On success the controls are locked and the change-settings
                // link is shown, unless that link is already visible.
                if (VerifyConnection(mode, chkTargetMfa.Checked))
                {
                    ShowInfoToolTip(Msg.TargetConnectionSucceeded, tipMessage, lblTargetMessage);
                    if (!lnkChangeSettings.Visible)
                    {
                        LockControls();
                        showLL(lnkChangeSettings, true);
                    }
                }
            }
            catch (System.Exception)
            {
                ret = false;
                ShowErrorToolTip(Msg.TargetValueNotFilled, tipMessage, lblTargetMessage);
            }
            return ret;
        }
        /// <summary>
        /// Application.Exit asks the message loops to close the forms, then Environment.Exit ends
        /// the process with exitCode even if other threads, such as a settings worker, are still
        /// running.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CloseApplication(int exitCode)
        {
            System.Windows.Forms.Application.Exit();
            System.Environment.Exit(exitCode);
        }
        /// <summary>
        /// Runs validation, then the save, then, for mode 0 only, CheckTargetConfiguration,
        /// stopping at the first step that fails. A save whose connection check failed still
        /// returns true, so CheckTargetConfiguration runs anyway.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyTargetSettings(int mode)
        {
            if (!_IsValid(mode))
                return;
            if (!SaveTargetSettings(mode))
                return;
            if (mode == 0)
                CheckTargetConfiguration();
        }

        /// <summary>
        /// Tests the saved target settings for the given mode and shows an error tooltip on
        /// failure; for any mode other than 0 or 1 it returns false and shows nothing. Each
        /// MbxMigOperations instance is disposed before the next one is made, and the last one is
        /// disposed at the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool VerifyConnection(int mode, bool useSecureLdap)
        {
            MbxMigLib.MbxMigOperations ops = new MbxMigLib.MbxMigOperations(targetSettings.TargetDC, targetSettings.TargetDCadmin, targetSettings.TargetDCadminPwd, targetSettings.LogType, targetSettings.LogPath);
            bool result = false;
            if (mode == 0)
            {
                // Mode 0 checks TargetDC with the DC admin credentials first and tries
                // TargetExchange with the Exchange credentials only when that succeeds. A DC
                // failure shows the text from GetError when there is any, and a generic message
                // otherwise.
                result = ops.CheckDCconnectivity();
                if (result)
                {
                    ops.Dispose();
                    ops = new MbxMigLib.MbxMigOperations(targetSettings.TargetExchange, targetSettings.TargetExchangeAdmin, targetSettings.TargetExchangeAdminPwd, targetSettings.LogType, targetSettings.LogPath);
                    result = ops.CheckExchangeConnectivity(false);
                    if (!result)
                        ShowErrorToolTip(Msg.MailConnectionFailed, tipMessage, lblTargetMessage);
                }
                else if (ops.GetError() != string.Empty)
                {
                    ShowErrorToolTip(Msg.ConnectionFailedReason + ops.GetError(), tipMessage, lblTargetMessage);
                }
                else
                {
                    ShowErrorToolTip(Msg.ConnectionFailed, tipMessage, lblTargetMessage);
                }
            }
            else if (mode == 1)
            {
                string srv = targetSettings.TargetDC;
                int index = targetSettings.TargetDC.ToLower().IndexOf("https://");
                if (index != -1)
                {
                    srv = targetSettings.TargetDC.Substring(index + 8, targetSettings.TargetDC.Length - (index + 8));
                }
                else
                {
                    index = targetSettings.TargetDC.ToLower().IndexOf("http://");
                    if (index != -1)
                        srv = targetSettings.TargetDC.Substring(index + 7, targetSettings.TargetDC.Length - (index + 7));
                }
                ops.Dispose();
                ops = new MbxMigLib.MbxMigOperations(srv, targetSettings.TargetDCadmin, targetSettings.TargetDCadminPwd, targetSettings.LogType, targetSettings.LogPath);
                // With the secure option on, the cloud check through the MFA session
                // (CheckO365Connectivity) is used instead of the plain remote session.
                if (useSecureLdap)
                    result = ops.CheckO365Connectivity();
                else
                    result = ops.CheckExchangeConnectivity(true);
                // Both mode 1 checks, the MFA one and the plain one, share a single failure
                // message.
                if (!result)
                    ShowErrorToolTip(Msg.ldapfail, tipMessage, lblTargetMessage);
            }
            ops.Dispose();
            return result;
        }

        /// <summary>
        /// Handles a new server type choice by starting a background job for it. Choosing mode 1
        /// again while the saved settings are already mode 1 only shows a help tooltip and starts
        /// nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnServerTypeSelected(object sender, System.EventArgs e)
        {
            Target.ServerTypeJob state = new Target.ServerTypeJob();
            state.target = this;
            if (targetSettings.TargetServerType == cmbTargetServerType.SelectedIndex && cmbTargetServerType.SelectedIndex == 1)
            {
                ShowErrorToolTip(Msg.ToolTipHelp11, tipMessage, lblTargetMessage);
                return;
            }
            // While the job runs, the result icon is hidden and the progress icon is shown.
            picConfigurationResult.Visible = false;
            picTargetProgress.Visible = true;
            state.serverType = cmbTargetServerType.SelectedIndex;
            // state.Run runs on a new thread kept in applySettingsThread, so the UI thread is not
            // blocked, and tmrWorker is started alongside it with a 100 ms interval.
            applySettingsThread = new System.Threading.Thread(new System.Threading.ThreadStart(state.Run));
            applySettingsThread.Start();
            tmrWorker.Interval = 100;
            tmrWorker.Start();
        }
    }
}
