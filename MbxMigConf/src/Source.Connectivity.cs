/*
 * Runs connectivity and prerequisite checks for a mailbox migration setup form and reports
 * failures as red tooltips on lblStatusMessage. InitPowerShellAndVerifyConnection builds
 * short-lived MbxMigOperations objects from currentSettings and disposes each one before creating
 * the next. CheckPreRequisites runs three checks in a fixed order (MRS proxy, replication service,
 * then an HTTP request to the EWS address) and sets a tick or cross picture for each. The tooltip
 * helpers and FocusControl re-invoke themselves on the UI thread when called from another thread.
 */
using MbxMigLib;
using System;
using System.Net;
using System.Drawing;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Source : Form
    {
        #region Private Member Functions

        /// <summary>
        /// Returns true only when the chosen account's checks succeed. Any account value other than
        /// Source or Target skips both branches and returns false. Failures set a red tooltip on
        /// lblStatusMessage.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool InitPowerShellAndVerifyConnection(int account, bool savePassword)
        {
            bool connected = false;
            int prefixIndex;
            string sourceAdmin;
            MbxMigOperations mbxMigOperations;


            #region Initialize PowerShell And Verify Connection

            // Bound to the source server, this instance is used only by the source-account branch;
            // the target branch disposes it without calling it.
            mbxMigOperations = new MbxMigOperations(currentSettings.SourceExchange, currentSettings.SourceExchangeAdmin, currentSettings.SourceExchangeAdminPwd, currentSettings.LogType, currentSettings.LogPath);

            if (account == (int)AdminAccount.Source)
            {
                // If the source check fails, the target is never tried. The tooltip shows
                // GetError's text after a prefix when that text is non-empty, otherwise a generic
                // message.
                connected = mbxMigOperations.CheckExchangeConnectivity();
                if (connected)
                {
                    // Released before the reference is overwritten, because the final Dispose
                    // reaches only the last instance.
                    mbxMigOperations.Dispose();

                    mbxMigOperations = new MbxMigOperations(currentSettings.TargetExchange, currentSettings.TargetExchangeAdmin, currentSettings.TargetExchangeAdminPwd, currentSettings.LogType, currentSettings.LogPath);

                    // The method's result for the source account is this target check, since a
                    // true from the source check is overwritten here.
                    connected = mbxMigOperations.CheckExchangeConnectivity(false);
                    if (connected == false)
                        SetMouseEnterTxtToolTip(StringTable.Get(24278), i98cemavae, lblStatusMessage);
                }
                else if (mbxMigOperations.GetError() != string.Empty)
                    SetMouseEnterTxtToolTip(StringTable.Get(4018) + mbxMigOperations.GetError(), i98cemavae, lblStatusMessage);
                else
                    SetMouseEnterTxtToolTip(StringTable.Get(24150), i98cemavae, lblStatusMessage);
            }
            else if (account == (int)AdminAccount.Target)
            {
                // Defaults to the whole source server value, which is used unchanged when neither
                // looked-up text occurs in it.
                sourceAdmin = currentSettings.SourceExchange;

                // The search runs on a lower-cased copy, so matching ignores case, while Substring
                // cuts the original value. The kept part runs from 8 characters past the match
                // start to the end. For example, a match at index 0 in a 20-character value gives
                // Substring(8, 12).
                prefixIndex = currentSettings.SourceExchange.ToLower().IndexOf(StringTable.Get(24402));
                if (prefixIndex != -1)
                    sourceAdmin = currentSettings.SourceExchange.Substring(prefixIndex + 8, currentSettings.SourceExchange.Length - (prefixIndex + 8));
                else
                {
                    // This second text is tried only when the first is absent, and the cut starts
                    // 7 characters past its match instead.
                    prefixIndex = currentSettings.SourceExchange.ToLower().IndexOf(StringTable.Get(24422));
                    if (prefixIndex != -1)
                        sourceAdmin = currentSettings.SourceExchange.Substring(prefixIndex + 7, currentSettings.SourceExchange.Length - (prefixIndex + 7));
                }

                mbxMigOperations.Dispose();

                // Pairs the derived host with the source admin credentials. savePassword then
                // chooses between CheckO365Connectivity and CheckExchangeConnectivity(true).
                mbxMigOperations = new MbxMigOperations(sourceAdmin, currentSettings.SourceExchangeAdmin, currentSettings.SourceExchangeAdminPwd, currentSettings.LogType, currentSettings.LogPath);

                if (savePassword)
                    connected = mbxMigOperations.CheckO365Connectivity();
                else
                    connected = mbxMigOperations.CheckExchangeConnectivity(true);

                if (connected == false)
                    SetMouseEnterTxtToolTip(StringTable.Get(24440), i98cemavae, lblStatusMessage);
            }

            #endregion

            // Disposes whichever instance is current on every path, including the first one when
            // the account matches neither branch.
            mbxMigOperations.Dispose();
            return connected;
        }

        /// <summary>
        /// Results are only displayed, not returned. Each failure also replaces any tooltip already
        /// showing on lblStatusMessage, so only the latest failure message stays visible.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckPreRequisites()
        {
            MbxMigOperations mbxMigOperations;
            string ewsUrl;
            bool reachable;
            HttpWebRequest request;
            string errorMessage;
            int mrsProxyResult;
            int lastSlash;

            // This target-server instance serves both MRS proxy checks and the EWS lookup, so it
            // is disposed only after GetEWS.
            mbxMigOperations = new MbxMigOperations(currentSettings.TargetExchange, currentSettings.TargetExchangeAdmin, currentSettings.TargetExchangeAdminPwd, currentSettings.LogType, currentSettings.LogPath);
            Wait(1500);

            bool exchangePreReqOk = mbxMigOperations.CheckSourceExchangePreReqMRSProxy();
            SetPictureBoxVisible(picMrsProxyCheck, true);
            if (exchangePreReqOk)
            {
                SetPictureBoxImage(picMrsProxyCheck, Properties.Resources.GreenTick);

                // Filled by reference. The label appears only when the connection check returns
                // true and is hidden otherwise.
                mrsProxyResult = 0;
                if (mbxMigOperations.CheckSourceExchangePreReqMRSProxyConn(ref mrsProxyResult))
                {
                    lblMrsProxyResult.Text = StringTable.Get(24710) + mrsProxyResult.ToString();
                    SetLabelVisible(lblMrsProxyResult, true);

                    // A value of 320 or more shows green; for example, 319 shows red and also
                    // raises a warning tooltip.
                    if (mrsProxyResult >= 320)
                        lblMrsProxyResult.ForeColor = Color.Green;
                    else
                    {
                        SetMouseEnterTxtToolTip(StringTable.Get(24762), i98cemavae, lblStatusMessage);
                        lblMrsProxyResult.ForeColor = Color.Red;
                    }
                }
                else
                    SetLabelVisible(lblMrsProxyResult, false);
            }
            else
            {
                SetPictureBoxImage(picMrsProxyCheck, Properties.Resources.RedCross);
                SetMouseEnterTxtToolTip(StringTable.Get(24560), i98cemavae, lblStatusMessage);
            }

            // Fetched before Dispose, because the reachability test below needs the address after
            // this instance is gone.
            ewsUrl = mbxMigOperations.GetEWS(currentSettings.TargetServerType, "");
            mbxMigOperations.Dispose();

            // The replication service check uses a second instance built from the whole settings
            // object.
            mbxMigOperations = new MbxMigOperations(currentSettings);
            Wait(1500);

            bool permissionsPreReqOk = mbxMigOperations.CheckSourceExchangePreReqRepService();
            SetPictureBoxVisible(picRepServiceCheck, true);
            if (permissionsPreReqOk)
                SetPictureBoxImage(picRepServiceCheck, Properties.Resources.GreenTick);
            else
            {
                SetPictureBoxImage(picRepServiceCheck, Properties.Resources.RedCross);
                SetMouseEnterTxtToolTip(StringTable.Get(24922), i98cemavae, lblStatusMessage);
            }

            mbxMigOperations.Dispose();
            Wait(1500);

            reachable = false;
            // This is a process-wide setting, so it also applies to any later request made through
            // ServicePointManager.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

            try
            {
                // Keeps the URL up to and including its last slash, then prepends a looked-up
                // text; for example, "a/b/c.asmx" becomes "a/b/". With no slash, LastIndexOf gives
                // -1 and only the prefix remains. A null ewsUrl throws, and the catch builds the
                // address from the target server setting instead.
                lastSlash = ewsUrl.LastIndexOf('/');
                ewsUrl = ewsUrl.Substring(0, lastSlash + 1);
                ewsUrl = StringTable.Get(25082) + ewsUrl;
            }
            catch (Exception)
            {
                ewsUrl = StringTable.Get(25116) + currentSettings.TargetExchange;
            }

            request = (HttpWebRequest)WebRequest.Create(ewsUrl);
            // Any SSL policy error makes the handshake fail, which surfaces as a WebException and
            // a red cross.
            request.ServerCertificateValidationCallback += CheckRemoteCertificate;
            errorMessage = string.Empty;

            try
            {
                // Any successful response counts as reachable; the body is never read, and the
                // using block closes the response.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    reachable = true;
                }
            }
            catch (WebException ex)
            {
                // Only WebException is caught, and its message is kept for the tooltip. A 401
                // response still counts as reachable because the server answered. With no response
                // at all, for example on a name or connection failure, reachable stays false.
                System.Diagnostics.Trace.TraceError(MbxMigOperations.FormatExceptionDetails(ex));
                errorMessage = ex.Message;
                if (ex.Response != null)
                {
                    using (WebResponse exResponse = ex.Response)
                    {
                        if (((HttpWebResponse)exResponse).StatusCode == HttpStatusCode.Unauthorized)
                            reachable = true;
                    }
                }
            }

            SetPictureBoxVisible(picEwsCheck, true);
            if (reachable)
                SetPictureBoxImage(picEwsCheck, Properties.Resources.GreenTick);
            else
            {
                SetPictureBoxImage(picEwsCheck, Properties.Resources.RedCross);
                if (errorMessage != string.Empty)
                    SetMouseEnterTxtToolTip(errorMessage, i98cemavae, lblStatusMessage);
            }
        }

        /// <summary>
        /// Off the UI thread, FocusControl calls Invoke with itself, which blocks until the UI
        /// thread has focused the text box.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void FocusControl(TextBox key) { if (key.InvokeRequired) { MouseEnterTxtCallback d = new MouseEnterTxtCallback(FocusControl); this.Invoke(d, new object[] { key }); } else { key.Focus(); } }
        private delegate void MouseEnterTxtCallback(TextBox key);

        /// <summary>
        /// Shows an error-style tooltip, red on white, for 5 seconds at offset (5, -10) from the
        /// control. Off the UI thread it re-invokes itself with the same arguments and waits for
        /// the UI thread to finish. A null toolTipText throws at ToString.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetMouseEnterTxtToolTip(string toolTipText, ToolTip toolTip, Control ctrl)
        {
            if (ctrl.InvokeRequired)
            {
                SetMouseEnterTxtToolTipCallback d = new SetMouseEnterTxtToolTipCallback(SetMouseEnterTxtToolTip);
                this.Invoke(d, new object[] { toolTipText, toolTip, ctrl });
            }
            else
            {
                // Any tooltip text already registered for the control is hidden first, before the
                // new text is shown.
                if (!string.IsNullOrEmpty(toolTip.GetToolTip(ctrl)))
                    toolTip.Hide(ctrl);
                toolTip.Active = true;
                toolTip.ShowAlways = true;
                toolTip.AutoPopDelay = 5000;
                toolTip.InitialDelay = 500;
                toolTip.ReshowDelay = 500;
                toolTip.ForeColor = Color.Red;
                toolTip.BackColor = Color.White;
                toolTip.IsBalloon = false;
                toolTip.Show(toolTipText.ToString(), ctrl, 5, -10, 5000);
            }
        }
        private delegate void SetMouseEnterTxtToolTipCallback(string toolTipText, ToolTip toolTip, Control ctrl);

        /// <summary>
        /// Matches SetMouseEnterTxtToolTip step for step, except the colours are black on light
        /// yellow for informational text.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SetMouseEnterTxtInfoToolTip(string toolTipText, ToolTip toolTip, Control ctrl)
        {
            if (ctrl.InvokeRequired)
            {
                SetMouseEnterTxtInfoToolTipCallback d = new SetMouseEnterTxtInfoToolTipCallback(SetMouseEnterTxtInfoToolTip);
                this.Invoke(d, new object[] { toolTipText, toolTip, ctrl });
            }
            else
            {
                if (!string.IsNullOrEmpty(toolTip.GetToolTip(ctrl)))
                    toolTip.Hide(ctrl);
                toolTip.Active = true;
                toolTip.ShowAlways = true;
                toolTip.AutoPopDelay = 5000;
                toolTip.InitialDelay = 500;
                toolTip.ReshowDelay = 500;
                toolTip.ForeColor = Color.Black;
                toolTip.BackColor = Color.LightYellow;
                toolTip.IsBalloon = false;
                toolTip.Show(toolTipText.ToString(), ctrl, 5, -10, 5000);
            }
        }
        private delegate void SetMouseEnterTxtInfoToolTipCallback(string toolTipText, ToolTip toolTip, Control ctrl);

        /// <summary>
        /// DoEvents first processes pending window messages so the form can repaint the icons just
        /// set. Thread.Sleep then blocks the calling thread; on the UI thread, the form stops
        /// responding for that time.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Wait(int milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(milliseconds);
        }
        #endregion

        #region !Callback Delegate Implementation! (Thread-Safeness)

        /// <summary>
        /// Accepts a certificate only when SslPolicyErrors is None, so a name mismatch, a chain
        /// error or a missing certificate all reject it. Being static, it can be attached to a
        /// request without a form instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static bool CheckRemoteCertificate(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors) { return (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None); }
        #endregion
    }
}
