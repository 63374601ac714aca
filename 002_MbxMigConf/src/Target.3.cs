using MbxMigLib;
using System;

namespace MbxMigConf
{
    public partial class Target : System.Windows.Forms.Form
    {
        /// <summary>
        /// Validates the entries for the given mode, fills in a missing domain where possible,
        /// writes everything under the machine key and then tests the connections. Returns false if
        /// a check fails or an exception is thrown.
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
                if (hSt3LP5a0d == null)
                    hSt3LP5a0d = new MbxMigLib.RegistryValues();

                //Make sure the target key exists
                lmKey = Microsoft.Win32.Registry.LocalMachine;
                // The key is opened writable and created if absent, so the later write finds it in
                // place.
                checkKey = lmKey.OpenSubKey(APPREG, true);
                if (checkKey == null)
                    checkKey = lmKey.CreateSubKey(APPREG);
                checkKey.Close();
                lmKey.Close();

                hSt3LP5a0d.TargetServerType = mode;
                // Mode 0 always stores a non-secure connection flag, whatever the checkbox shows.
                hSt3LP5a0d.TargetMFA = mode == 0 ? 0 : (PotYdqWhUb.Checked ? 1 : 0);
                hSt3LP5a0d.TargetDC = eLFYMGcXZH.Text;
                hSt3LP5a0d.TargetDCadmin = JZhYAEoLmN.Text;
                hSt3LP5a0d.TargetDCadminPwd = VJRY2OoO7R.Text;
                if (mode == 0)
                {
                    hSt3LP5a0d.TargetHostName = PwhYSA72MB.Text;
                    hSt3LP5a0d.TargetDomain = qqe3Ji2yYn.Text;
                    hSt3LP5a0d.TargetExchange = TtbYrwiLx8.Text;
                    hSt3LP5a0d.TargetCredentialsSame = fiE3CGyFBm.Checked ? 1 : 0;
                    // With the same-credentials box checked, the separate mail account fields are
                    // ignored.
                    if (fiE3CGyFBm.Checked)
                    {
                        hSt3LP5a0d.TargetExchangeAdmin = JZhYAEoLmN.Text;
                        hSt3LP5a0d.TargetExchangeAdminPwd = VJRY2OoO7R.Text;
                    }
                    else
                    {
                        hSt3LP5a0d.TargetExchangeAdmin = oXc3z59ejD.Text;
                        hSt3LP5a0d.TargetExchangeAdminPwd = UYa3uPO3Kk.Text;
                    }
                }
                else if (mode == 1)
                {
                    // Mode 1 uses the target server as the mail server and always reuses the
                    // administrator account for mail.
                    hSt3LP5a0d.TargetExchange = eLFYMGcXZH.Text;
                    hSt3LP5a0d.TargetCredentialsSame = 1;
                    hSt3LP5a0d.TargetExchangeAdmin = JZhYAEoLmN.Text;
                    hSt3LP5a0d.TargetExchangeAdminPwd = VJRY2OoO7R.Text;
                }

                if (mode == 0)
                {
                    // Only when the domain server or domain name is blank is the lookup tried;
                    // filled entries are kept as typed.
                    if (PwhYSA72MB.Text == "" || qqe3Ji2yYn.Text == "")
                    {
                        MbxMigLib.MbxMigOperations ops = new MbxMigLib.MbxMigOperations(hSt3LP5a0d);
                        string srcServerName = "";
                        string srcDomain = "";
                        // A found domain is written both to the form fields and to the settings
                        // object, so the user sees what will be saved.
                        if (ops.GetTargetDomain(ref srcServerName, ref srcDomain))
                        {
                            PwhYSA72MB.Text = srcServerName;
                            hSt3LP5a0d.TargetHostName = srcServerName;
                            qqe3Ji2yYn.Text = srcDomain;
                            hSt3LP5a0d.TargetDomain = srcDomain;
                        }
                        ops.Dispose();
                        // A blank domain server is an error only when the stored server type is 1;
                        // the domain name is required for any type.
                        if (PwhYSA72MB.Text == "" && hSt3LP5a0d.TargetServerType == 1)
                        {
                            FocusTextBox(PwhYSA72MB);
                            ShowErrorToolTip(Msg.TargetSrvNameNotFilled, aGyY3DZ82b, Qht3WY7wCk);
                            return false;
                        }
                        if (qqe3Ji2yYn.Text == "")
                        {
                            FocusTextBox(qqe3Ji2yYn);
                            ShowErrorToolTip(Msg.TargetDomainNameNotFilled, aGyY3DZ82b, Qht3WY7wCk);
                            return false;
                        }
                    }

                    hSt3LP5a0d.TargetADMTexe = Qmi3Ptsais.Text;
                    hSt3LP5a0d.TargetPES = GLJ3edOHB5.Text;
                    hSt3LP5a0d.TargetSMTP = iw13BapGJH.Text;
                    if (Qmi3Ptsais.Text != "" && GLJ3edOHB5.Text == "")
                    {
                        // A proxy server without a port, or a port without a server, is rejected;
                        // both empty is allowed.
                        FocusTextBox(GLJ3edOHB5);
                        ShowErrorToolTip(Msg.TargetProxyPortNotFilled, aGyY3DZ82b, Qht3WY7wCk);
                        return false;
                    }
                    if (Qmi3Ptsais.Text == "" && GLJ3edOHB5.Text != "")
                    {
                        FocusTextBox(Qmi3Ptsais);
                        ShowErrorToolTip(Msg.TargetProxyServerNotFilled, aGyY3DZ82b, Qht3WY7wCk);
                        return false;
                    }
                }

                //Save the target_X details to registry
                rootKey = Microsoft.Win32.Registry.LocalMachine;
                mbxMigTgtKey = rootKey.OpenSubKey(APPREG, true);
                if (mbxMigTgtKey == null)
                    mbxMigTgtKey = rootKey.CreateSubKey(APPREG);
                mbxMigTgtKey.SetValue("TargetServerType", hSt3LP5a0d.TargetServerType);
                mbxMigTgtKey.SetValue("TargetMFA", hSt3LP5a0d.TargetMFA);
                mbxMigTgtKey.SetValue("TargetDC", hSt3LP5a0d.TargetDC.ToString());
                mbxMigTgtKey.SetValue("TargetDCadmin", hSt3LP5a0d.TargetDCadmin.ToString());
                // Each password is encrypted with its own user id as the second argument, so
                // changing the uid without resaving the password leaves the stored value tied to
                // the old uid.
                mbxMigTgtKey.SetValue("TargetDCadminPwd", CryptoHelper.Encrypt(hSt3LP5a0d.TargetDCadminPwd.ToString(), hSt3LP5a0d.TargetDCadmin));
                mbxMigTgtKey.SetValue("TargetHostName", hSt3LP5a0d.TargetHostName.ToString());
                mbxMigTgtKey.SetValue("TargetDomain", hSt3LP5a0d.TargetDomain.ToString());
                mbxMigTgtKey.SetValue("TargetADMTexe", hSt3LP5a0d.TargetADMTexe.ToString());
                mbxMigTgtKey.SetValue("TargetPES", hSt3LP5a0d.TargetPES.ToString());
                mbxMigTgtKey.SetValue("TargetSMTP", hSt3LP5a0d.TargetSMTP.ToString());
                mbxMigTgtKey.SetValue("TargetExchange", hSt3LP5a0d.TargetExchange.ToString());
                mbxMigTgtKey.SetValue("TargetCredentialsSame", hSt3LP5a0d.TargetCredentialsSame);
                mbxMigTgtKey.SetValue("TargetExchangeAdmin", hSt3LP5a0d.TargetExchangeAdmin.ToString());
                mbxMigTgtKey.SetValue("TargetExchangeAdminPwd", CryptoHelper.Encrypt(hSt3LP5a0d.TargetExchangeAdminPwd.ToString(), hSt3LP5a0d.TargetExchangeAdmin));
                mbxMigTgtKey.Close();
                rootKey.Close();
                // Success is set before the connection test, so a failed test still returns true;
                // the settings stay saved and only a message is shown.
                ret = true;

                if (VerifyConnection(mode, PotYdqWhUb.Checked))
                {
                    ShowInfoToolTip(Msg.TargetConnectionSucceeded, aGyY3DZ82b, Qht3WY7wCk);
                    if (!NVG3xHhnSe.Visible)
                    {
                        LockControls();
                        showLL(NVG3xHhnSe, true);
                    }
                }
            }
            catch (System.Exception)
            {
                ret = false;
                ShowErrorToolTip(Msg.TargetValueNotFilled, aGyY3DZ82b, Qht3WY7wCk);
            }
            return ret;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CloseApplication(int exitCode)
        {
            // Environment.Exit also ends any background thread still running, which
            // Application.Exit alone would not.
            System.Windows.Forms.Application.Exit();
            System.Environment.Exit(exitCode);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ApplyTargetSettings(int mode)
        {
            // Each step runs only if the one before it succeeded.
            if (!_IsValid(mode))
                return;
            if (!SaveTargetSettings(mode))
                return;
            if (mode == 0)
                CheckTargetConfiguration();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool VerifyConnection(int mode, bool useSecureLdap)
        {
            MbxMigLib.MbxMigOperations ops = new MbxMigLib.MbxMigOperations(hSt3LP5a0d.TargetDC, hSt3LP5a0d.TargetDCadmin, hSt3LP5a0d.TargetDCadminPwd, hSt3LP5a0d.LogType, hSt3LP5a0d.LogPath);
            bool result = false;
            if (mode == 0)
            {
                // In mode 0 the directory connection is checked first with the administrator
                // account; the mail check runs only if that succeeds.
                result = ops.CheckDCconnectivity();
                if (result)
                {
                    ops.Dispose();
                    ops = new MbxMigLib.MbxMigOperations(hSt3LP5a0d.TargetExchange, hSt3LP5a0d.TargetExchangeAdmin, hSt3LP5a0d.TargetExchangeAdminPwd, hSt3LP5a0d.LogType, hSt3LP5a0d.LogPath);
                    result = ops.CheckExchangeConnectivity(false);
                    if (!result)
                        ShowErrorToolTip(Msg.MailConnectionFailed, aGyY3DZ82b, Qht3WY7wCk);
                }
                else if (ops.GetError() != string.Empty)
                {
                    // The library's own error text is shown when it gave one, otherwise a generic
                    // failure message.
                    ShowErrorToolTip(Msg.ConnectionFailedReason + ops.GetError(), aGyY3DZ82b, Qht3WY7wCk);
                }
                else
                {
                    ShowErrorToolTip(Msg.ConnectionFailed, aGyY3DZ82b, Qht3WY7wCk);
                }
            }
            else if (mode == 1)
            {
                string srv = hSt3LP5a0d.TargetDC;
                int index = hSt3LP5a0d.TargetDC.ToLower().IndexOf("https://");
                if (index != -1)
                {
                    srv = hSt3LP5a0d.TargetDC.Substring(index + 8, hSt3LP5a0d.TargetDC.Length - (index + 8));
                }
                else
                {
                    index = hSt3LP5a0d.TargetDC.ToLower().IndexOf("http://");
                    if (index != -1)
                        srv = hSt3LP5a0d.TargetDC.Substring(index + 7, hSt3LP5a0d.TargetDC.Length - (index + 7));
                }
                ops.Dispose();
                ops = new MbxMigLib.MbxMigOperations(srv, hSt3LP5a0d.TargetDCadmin, hSt3LP5a0d.TargetDCadminPwd, hSt3LP5a0d.LogType, hSt3LP5a0d.LogPath);
                // With the secure option on, the cloud check through the MFA session
                // (CheckO365Connectivity) is used instead of the plain remote session.
                if (useSecureLdap)
                    result = ops.CheckO365Connectivity();
                else
                    result = ops.CheckExchangeConnectivity(true);
                if (!result)
                    ShowErrorToolTip(Msg.ldapfail, aGyY3DZ82b, Qht3WY7wCk);
            }
            ops.Dispose();
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnServerTypeSelected(object sender, System.EventArgs e)
        {
            Target.m state = new Target.m();
            state.bh = this;
            // Choosing type 1 again when it is already the stored type only shows help and starts
            // no new check.
            if (hSt3LP5a0d.TargetServerType == ruVY009o4X.SelectedIndex && ruVY009o4X.SelectedIndex == 1)
            {
                ShowErrorToolTip(Msg.ToolTipHelp11, aGyY3DZ82b, Qht3WY7wCk);
                return;
            }
            D7dY5F25MA.Visible = false;
            QUS3KUF0Eg.Visible = true;
            state.serverType = ruVY009o4X.SelectedIndex;
            // The server type check runs on its own thread so the form stays responsive; the timer
            // polls every 100 ms, presumably to pick up the result.
            syO3hWNfxm = new System.Threading.Thread(new System.Threading.ThreadStart(state.bi));
            syO3hWNfxm.Start();
            NoBYccdu4f.Interval = 100;
            NoBYccdu4f.Start();
        }
    }
}
