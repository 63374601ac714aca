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
                checkKey = lmKey.OpenSubKey(@"Software\MigAft2.0\Target_X", true);
                if (checkKey == null)
                    checkKey = lmKey.CreateSubKey(@"Software\MigAft2.0\Target_X");
                checkKey.Close();
                lmKey.Close();

                hSt3LP5a0d.Mode = mode;
                // Mode 0 always stores a non-secure connection flag, whatever the checkbox shows.
                hSt3LP5a0d.UseSecureConnection = mode == 0 ? 0 : (PotYdqWhUb.Checked ? 1 : 0);
                hSt3LP5a0d.Server = eLFYMGcXZH.Text;
                hSt3LP5a0d.AdmUid = JZhYAEoLmN.Text;
                hSt3LP5a0d.AdmPwd = VJRY2OoO7R.Text;
                if (mode == 0)
                {
                    hSt3LP5a0d.DomainServer = PwhYSA72MB.Text;
                    hSt3LP5a0d.DomainName = qqe3Ji2yYn.Text;
                    hSt3LP5a0d.MailServer = TtbYrwiLx8.Text;
                    hSt3LP5a0d.SameCredentials = fiE3CGyFBm.Checked ? 1 : 0;
                    // With the same-credentials box checked, the separate mail account fields are
                    // ignored.
                    if (fiE3CGyFBm.Checked)
                    {
                        hSt3LP5a0d.MailUid = JZhYAEoLmN.Text;
                        hSt3LP5a0d.MailPwd = VJRY2OoO7R.Text;
                    }
                    else
                    {
                        hSt3LP5a0d.MailUid = oXc3z59ejD.Text;
                        hSt3LP5a0d.MailPwd = UYa3uPO3Kk.Text;
                    }
                }
                else if (mode == 1)
                {
                    // Mode 1 uses the target server as the mail server and always reuses the
                    // administrator account for mail.
                    hSt3LP5a0d.MailServer = eLFYMGcXZH.Text;
                    hSt3LP5a0d.SameCredentials = 1;
                    hSt3LP5a0d.MailUid = JZhYAEoLmN.Text;
                    hSt3LP5a0d.MailPwd = VJRY2OoO7R.Text;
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
                            hSt3LP5a0d.DomainServer = srcServerName;
                            qqe3Ji2yYn.Text = srcDomain;
                            hSt3LP5a0d.DomainName = srcDomain;
                        }
                        ops.Dispose();
                        // A blank domain server is an error only when the stored server type is 1;
                        // the domain name is required for any type.
                        if (PwhYSA72MB.Text == "" && hSt3LP5a0d.ServerType == 1)
                        {
                            fBo3S4oFad(PwhYSA72MB);
                            s3b3dqHP0o(Msg.TargetSrvNameNotFilled, aGyY3DZ82b, Qht3WY7wCk);
                            return false;
                        }
                        if (qqe3Ji2yYn.Text == "")
                        {
                            fBo3S4oFad(qqe3Ji2yYn);
                            s3b3dqHP0o(Msg.TargetDomainNameNotFilled, aGyY3DZ82b, Qht3WY7wCk);
                            return false;
                        }
                    }

                    hSt3LP5a0d.ProxyServer = Qmi3Ptsais.Text;
                    hSt3LP5a0d.ProxyPort = GLJ3edOHB5.Text;
                    hSt3LP5a0d.Description = iw13BapGJH.Text;
                    if (Qmi3Ptsais.Text != "" && GLJ3edOHB5.Text == "")
                    {
                        // A proxy server without a port, or a port without a server, is rejected;
                        // both empty is allowed.
                        fBo3S4oFad(GLJ3edOHB5);
                        s3b3dqHP0o(Msg.TargetProxyPortNotFilled, aGyY3DZ82b, Qht3WY7wCk);
                        return false;
                    }
                    if (Qmi3Ptsais.Text == "" && GLJ3edOHB5.Text != "")
                    {
                        fBo3S4oFad(Qmi3Ptsais);
                        s3b3dqHP0o(Msg.TargetProxyServerNotFilled, aGyY3DZ82b, Qht3WY7wCk);
                        return false;
                    }
                }

                //Save the target_X details to registry
                rootKey = Microsoft.Win32.Registry.LocalMachine;
                mbxMigTgtKey = rootKey.OpenSubKey(@"Software\MigAft2.0\Target_X", true);
                if (mbxMigTgtKey == null)
                    mbxMigTgtKey = rootKey.CreateSubKey(@"Software\MigAft2.0\Target_X");
                mbxMigTgtKey.SetValue("Mode", hSt3LP5a0d.Mode);
                mbxMigTgtKey.SetValue("Secure", hSt3LP5a0d.UseSecureConnection);
                mbxMigTgtKey.SetValue("Server", hSt3LP5a0d.Server.ToString());
                mbxMigTgtKey.SetValue("AdmUid", hSt3LP5a0d.AdmUid.ToString());
                // Each password is encrypted with its own user id as the second argument, so
                // changing the uid without resaving the password leaves the stored value tied to
                // the old uid.
                mbxMigTgtKey.SetValue("AdmPwd", MbxMigLib.Utils.Encrypt(hSt3LP5a0d.AdmPwd.ToString(), hSt3LP5a0d.AdmUid));
                mbxMigTgtKey.SetValue("AdmName", hSt3LP5a0d.DomainServer.ToString());
                mbxMigTgtKey.SetValue("AdmDomain", hSt3LP5a0d.DomainName.ToString());
                mbxMigTgtKey.SetValue("ProxyServer", hSt3LP5a0d.ProxyServer.ToString());
                mbxMigTgtKey.SetValue("ProxyPort", hSt3LP5a0d.ProxyPort.ToString());
                mbxMigTgtKey.SetValue("Description", hSt3LP5a0d.Description.ToString());
                mbxMigTgtKey.SetValue("MailServer", hSt3LP5a0d.MailServer.ToString());
                mbxMigTgtKey.SetValue("SameCredentials", hSt3LP5a0d.SameCredentials);
                mbxMigTgtKey.SetValue("MailUid", hSt3LP5a0d.MailUid.ToString());
                mbxMigTgtKey.SetValue("MailPwd", MbxMigLib.Utils.Encrypt(hSt3LP5a0d.MailPwd.ToString(), hSt3LP5a0d.MailUid));
                mbxMigTgtKey.Close();
                rootKey.Close();
                // Success is set before the connection test, so a failed test still returns true;
                // the settings stay saved and only a message is shown.
                ret = true;

                if (VerifyConnection(mode, PotYdqWhUb.Checked))
                {
                    SRs3T9SJqd(Msg.TargetConnectionSucceeded, aGyY3DZ82b, Qht3WY7wCk);
                    if (!NVG3xHhnSe.Visible)
                    {
                        KsL3cIxFHP();
                        NAB3jUY2l2(NVG3xHhnSe, true);
                    }
                }
            }
            catch (System.Exception)
            {
                ret = false;
                s3b3dqHP0o(Msg.TargetValueNotFilled, aGyY3DZ82b, Qht3WY7wCk);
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
            if (!F8r355GYIf(mode))
                return;
            if (!SaveTargetSettings(mode))
                return;
            if (mode == 0)
                IWt36waMVR();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool VerifyConnection(int mode, bool useSecureLdap)
        {
            MbxMigLib.MbxMigOperations ops = new MbxMigLib.MbxMigOperations(hSt3LP5a0d.Server, hSt3LP5a0d.AdmUid, hSt3LP5a0d.AdmPwd, hSt3LP5a0d.SearchBase, hSt3LP5a0d.LdapPath);
            bool result = false;
            if (mode == 0)
            {
                // In mode 0 the directory connection is checked first with the administrator
                // account; the mail check runs only if that succeeds.
                result = ops.CheckConnection();
                if (result)
                {
                    ops.Dispose();
                    ops = new MbxMigLib.MbxMigOperations(hSt3LP5a0d.MailServer, hSt3LP5a0d.MailUid, hSt3LP5a0d.MailPwd, hSt3LP5a0d.SearchBase, hSt3LP5a0d.LdapPath);
                    result = ops.UseSecureConnection(false);
                    if (!result)
                        s3b3dqHP0o(Msg.MailConnectionFailed, aGyY3DZ82b, Qht3WY7wCk);
                }
                else if (ops.ErrorMessage != string.Empty)
                {
                    // The library's own error text is shown when it gave one, otherwise a generic
                    // failure message.
                    s3b3dqHP0o(Msg.ConnectionFailedReason + ops.ErrorMessage, aGyY3DZ82b, Qht3WY7wCk);
                }
                else
                {
                    s3b3dqHP0o(Msg.ConnectionFailed, aGyY3DZ82b, Qht3WY7wCk);
                }
            }
            else if (mode == 1)
            {
                string srv = hSt3LP5a0d.Server;
                int index = hSt3LP5a0d.Server.ToLower().IndexOf("https://");
                if (index != -1)
                {
                    srv = hSt3LP5a0d.Server.Substring(index + 8, hSt3LP5a0d.Server.Length - (index + 8));
                }
                else
                {
                    index = hSt3LP5a0d.Server.ToLower().IndexOf("http://");
                    if (index != -1)
                        srv = hSt3LP5a0d.Server.Substring(index + 7, hSt3LP5a0d.Server.Length - (index + 7));
                }
                ops.Dispose();
                ops = new MbxMigLib.MbxMigOperations(srv, hSt3LP5a0d.AdmUid, hSt3LP5a0d.AdmPwd, hSt3LP5a0d.SearchBase, hSt3LP5a0d.LdapPath);
                // With the secure option on, the result read from ops.ldapChk is used instead of a
                // new connection attempt.
                if (useSecureLdap)
                    result = ops.ldapChk;
                else
                    result = ops.UseSecureConnection(true);
                if (!result)
                    s3b3dqHP0o(Msg.ldapfail, aGyY3DZ82b, Qht3WY7wCk);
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
            if (hSt3LP5a0d.ServerType == ruVY009o4X.SelectedIndex && ruVY009o4X.SelectedIndex == 1)
            {
                s3b3dqHP0o(Msg.ToolTipHelp11, aGyY3DZ82b, Qht3WY7wCk);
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
