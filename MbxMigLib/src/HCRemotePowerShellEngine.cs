/*
 * Runs PowerShell commands against a runspace held in the inherited myRunSpace field. One of the
 * Initialize methods opens that runspace in one of four ways: locally with a management snap-in,
 * directly on a remote WS-Management endpoint, as a local runspace into which a remote session is
 * imported, or as a local runspace connected with certificate-based app credentials. After that,
 * each RunPowerShellCommand and RunPowerShellGetCommand overload creates a new PowerShell instance
 * bound to the runspace, runs commands or a script, and reports failures mostly through the
 * inherited szError field instead of throwing. Dispose first removes any imported session, then
 * closes the runspace and disposes the current PowerShell instance.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Windows.Forms;

using System.Management.Automation.Remoting;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Threading;

namespace MbxMigLib
{
    public class HCRemotePowerShellEngine : HCPowerShellEngine, IDisposable
    {
        
        /// <summary>
        /// Holds the most recently created PowerShell instance. Every Run method replaces it, so
        /// its streams describe the last run only. RemovePSSession and DisposeEx act on whichever
        /// instance is current at that moment.
        /// </summary>
        private PowerShell _PowerShell = null;
        /// <summary>
        /// Session object returned by New-PSSession in InitializeRemoteRunspaceAndImport. If
        /// several objects come back, the loop keeps the last one. RemovePSSession refuses to run
        /// while this is null.
        /// </summary>
        private PSObject _psTempSessionID = null;

        /// <summary>
        /// Only DisposeEx runs here, not RemovePSSession, so an object collected without Dispose
        /// closes its runspace but does not remove an imported session.
        /// </summary>
        ~HCRemotePowerShellEngine()
        {
            this.DisposeEx();
        }

        /// <summary>
        /// The value "2010" selects one snap-in name; any other value, null included, selects the
        /// other. Returns true once the runspace is open, and false with szError set on a snap-in
        /// warning or an exception.
        /// </summary>
        public bool InitializeRunspace(string version)
        {
            try
            {
                RunspaceConfiguration config = RunspaceConfiguration.Create();
                PSSnapInException warning = null;

                // import the Exchange Snap-in
                if (version == "2010")
                {
                    // Exchange 2010
                    config.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.E2010", out warning);
                }
                else
                {
                    // Exchange 2013
                    config.AddPSSnapIn("Microsoft.Exchange.Management.PowerShell.SnapIn", out warning);

                }

                // Only this method clears szError before using it. The import method appends to
                // whatever szError already holds.
                szError = "";

                // A non-null warning from AddPSSnapIn counts as failure and returns before the
                // runspace is created, so myRunSpace keeps its earlier value.
                if (warning != null) { szError = "Failed to import snapin required: " + warning.Message; return false; }

                // create it
                myRunSpace = RunspaceFactory.CreateRunspace(config);
                myRunSpace.Open();
            }
            catch (Exception e)
            {
                szError = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// msOnline picks an HTTPS URI on a fixed port or a plain HTTP URI built from the host
        /// name. The Uri construction and password conversion sit outside the try, so an exception
        /// thrown there reaches the caller instead of szError.
        /// </summary>
        public bool InitializeRemoteRunspace(string szUser, string szPwd, string szHostName, bool msOnline = false)
        {
            Uri targetUriPath = null;

            if (msOnline)
            {
                targetUriPath = new Uri(string.Format("https://{0}:44300/powershell", szHostName));
                
            }
            else
            {
                targetUriPath = new Uri(string.Format("http://{0}/powershell", szHostName));
            }

            SecureString securePassword = Helper.stringToSecureString(szPwd);
            PSCredential credential = new PSCredential(szUser, securePassword);

            try
            {
                WSManConnectionInfo connectionInfo = new WSManConnectionInfo(
                    targetUriPath,
                    "http://schemas.microsoft.com/powershell/Microsoft.Exchange",
                    credential);

                // Basic authentication is set explicitly. The three Skip flags are false, so an
                // HTTPS connection checks the server certificate's chain, name and revocation.
                connectionInfo.AuthenticationMechanism = AuthenticationMechanism.Basic;
                connectionInfo.SkipCACheck = false;
                connectionInfo.SkipCNCheck = false;
                connectionInfo.SkipRevocationCheck = false;
                // The runspace is created remote here, so every later Run call executes on the
                // server rather than locally.
                this.myRunSpace = RunspaceFactory.CreateRunspace(connectionInfo);
                this.myRunSpace.Open();

            }
            catch (Exception e)
            {
                szError = e.Message;
                return false;
            }
            return true;
        }
        
        /// <summary>
        /// Pumps the Windows Forms message queue so a UI on this thread can repaint, then blocks
        /// the calling thread for ts milliseconds. For example, doEvents(1000) pauses about one
        /// second.
        /// </summary>
        private void doEvents(int ts)
        {
            Application.DoEvents();
            Thread.Sleep(ts);
        }

        /// <summary>
        /// The steps run in a fixed order: open a local runspace, New-PSSession, Import-PSSession,
        /// Get-Command, and then Connect-MsolService if connectOnline is set. Each step checks the
        /// error stream and returns false at the first error, so the later steps depend on the
        /// earlier ones having succeeded.
        /// </summary>
        public bool InitializeRemoteRunspaceAndImport(string szUser, string szPwd, string szHostName, bool msOnline = false, bool connectOnline = false)
        {
            Uri targetUriPath = null;
            bool b;

            // b is false on both branches, so the session options keep every certificate check on.
            // msOnline only changes the URI.
            if (msOnline)
            {
                targetUriPath = new Uri(string.Format("https://{0}/PowerShell-Proxy", szHostName));
                b = false;
            }
            else
            {
                targetUriPath = new Uri(string.Format("http://{0}/powershell/", szHostName));
                b = false;
            }

            SecureString securePassword = Helper.stringToSecureString(szPwd);
            PSCredential credential = new PSCredential(szUser, securePassword);

            try
            {
                InitialSessionState initialSession = InitialSessionState.CreateDefault();
                // Gives the local runspace the standard shell's authorization manager, which
                // governs how commands and scripts run in it are authorized.
                initialSession.AuthorizationManager = new AuthorizationManager("Microsoft.PowerShell");

                myRunSpace = RunspaceFactory.CreateRunspace(initialSession);
                myRunSpace.Open();

                _PowerShell = PowerShell.Create();
                _PowerShell.Runspace = myRunSpace;

                PSCommand psCommand = new PSCommand()
                   .AddCommand("New-PSSession")
                   .AddParameter("ConfigurationName", "Microsoft.Exchange")
                   .AddParameter("ConnectionUri", targetUriPath)
                   .AddParameter("Credential", credential)
                   .AddParameter("Authentication", "Basic")
                   .AddParameter("AllowRedirection", true);
                PSSessionOption so = new PSSessionOption();
                so.SkipCACheck = b;
                so.SkipCNCheck = b;
                so.SkipRevocationCheck = b;
                psCommand.AddParameter("SessionOption", so);
                _PowerShell.Commands = psCommand;
                // Cleared so that, if New-PSSession returns nothing, a session left over from an
                // earlier call is not imported or later removed.
                _psTempSessionID = null;

                foreach (PSObject s in _PowerShell.Invoke())
                {
                    _psTempSessionID = s;
                }

                // Cmdlet errors are read from the error stream because non-terminating errors do
                // not make Invoke throw.
                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        // Records are appended with no separator. Each exception and its inner
                        // exception are formatted in full, and a null inner exception adds
                        // nothing.
                        szError = szError + string.Format("Found error: {0} {1}",
                                x.Exception, x.Exception.InnerException);
                    }

                    return false;
                }

               // Import-PSSession makes the remote session's commands callable in the local
               // runspace. AllowClobber lets them replace local commands of the same name.
               PSCommand x1 = new PSCommand()
                   .AddCommand("Import-PSSession")
                   .AddParameter("AllowClobber", true)
                   .AddParameter("Session", _psTempSessionID);
                _PowerShell.Commands = x1;
                _PowerShell.Runspace = myRunSpace;
                _PowerShell.Invoke();

                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        szError = szError + string.Format("Found error: {0} {1}",
                                x.Exception, x.Exception.InnerException);
                    }

                    return false;
                }

                // The output of Get-Command is discarded; only its error stream decides success.
                PSCommand x2 = new PSCommand()
                    .AddScript("Get-Command");
                _PowerShell.Commands = x2;
                _PowerShell.Runspace = myRunSpace;
                _PowerShell.Invoke();

                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        szError = szError + string.Format("Found error: {0} {1}",
                                x.Exception, x.Exception.InnerException);
                    }
                    return false;
                }


                // Waits about one second while keeping the UI responsive, then signs in with the
                // same credential. The Connect-MsolService cmdlet must be resolvable in the local
                // runspace.
                if (connectOnline)
                {
                    doEvents(1000);
                    PSCommand x3 = new PSCommand()
                        .AddCommand("Connect-MsolService")
                        .AddParameter("Credential", credential);
                    _PowerShell.Commands = x3;
                    _PowerShell.Runspace = myRunSpace;
                    _PowerShell.Invoke();
                    
                    if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                    {
                        foreach (ErrorRecord x in _PowerShell.Streams.Error)
                        {
                            szError = szError + string.Format("Found error: {0} {1}",
                                    x.Exception, x.Exception.InnerException);
                        }
                        return false;
                    }
                }

                // Leaves the shared instance with an empty command list. The Run methods replace
                // the instance anyway.
                _PowerShell.Commands.Clear();
            }
            catch (Exception e)
            {
                szError = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The AzureAD module is imported into the initial session before Connect-ExchangeOnline
        /// runs with the thumbprint, app ID and organization. Only the last error record survives
        /// in szError because each one overwrites it. _psTempSessionID is left untouched, so a
        /// later RemovePSSession returns false.
        /// </summary>
        public bool InitializeO365RemoteRunspace(string szApp, string szCert, string szOrg)
        {
            try
            {
                InitialSessionState iss = InitialSessionState.CreateDefault();
                iss.ImportPSModule(new[] {"AzureAD"});

                myRunSpace = RunspaceFactory.CreateRunspace(iss);
                myRunSpace.Open();

                _PowerShell = PowerShell.Create();

                PSCommand x2 = new PSCommand()
                    .AddCommand("Connect-ExchangeOnline")
                    .AddParameter("CertificateThumbPrint", szCert)
                    .AddParameter("AppID", szApp)
                    .AddParameter("Organization",szOrg);
                _PowerShell.Commands = x2;
                _PowerShell.Runspace = myRunSpace;
                _PowerShell.Invoke();

                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        szError = string.Format("Found error: {0} {1}",
                                x.Exception, x.Exception.InnerException);
                    }
                    return false;
                }

                _PowerShell.Commands.Clear();
            }
            catch (Exception e)
            {
                szError = e.Message;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns true only when Remove-PSSession runs and its error stream is empty. Both null
        /// checks report the same message.
        /// </summary>
        public bool RemovePSSession()
        {
            bool rValue=false;

            if (_PowerShell == null)
            {
                szError = "No runspace found during powershell cleanup";
                return rValue;
            }

            if (_psTempSessionID == null)
            {
                szError = "No runspace found during powershell cleanup";
                return rValue;
            }

            try
            {
                 PSCommand x2 = new PSCommand()
                    .AddCommand("Remove-PSSession")
                    .AddParameter("Session",_psTempSessionID);

                _PowerShell.Commands = x2;
                // No runspace is assigned here. The call relies on the binding the current
                // _PowerShell already has, which every Initialize and Run path sets to myRunSpace,
                // except InitializeRunspace and InitializeRemoteRunspace, which create no
                // instance.
                _PowerShell.Invoke();

                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        szError = string.Format("Session remove error: {0} {1}",
                                x.Exception, x.Exception.InnerException);
                    }
                    return rValue;
                }
                else
                {
                    rValue = true;
                }
            }
            catch (Exception e)
            {
                szError = e.Message;
            }
            return rValue;
        }

        /// <summary>
        /// The session is removed first, while the runspace is still open, and the runspace is
        /// closed after that. SuppressFinalize stops the finalizer from repeating DisposeEx.
        /// </summary>
        public void Dispose()
        {
            RemovePSSession();
            DisposeEx();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Each disposal sits in its own try, so a failure while closing the runspace still lets
        /// the PowerShell instance be disposed. Both fields are set to null, so a second call does
        /// nothing.
        /// </summary>
        protected virtual void DisposeEx()
        {
            try { if (myRunSpace != null) { myRunSpace.Close(); myRunSpace.Dispose(); myRunSpace = null; } }
            catch { }
            try { if (_PowerShell != null) { _PowerShell.Dispose(); _PowerShell = null; } }
            catch { }

        }

        /// <summary>
        /// All commands go into one pipeline, so each command's output becomes the next command's
        /// input. An empty list leaves nothing to run, which Invoke rejects by throwing; the catch
        /// turns that into false.
        /// </summary>
        public bool RunPowerShellCommand(List<Command> psCommand)
        {
            bool rValue = false;

            try
            {
                _PowerShell = PowerShell.Create();
                _PowerShell.Runspace = myRunSpace;

                foreach (Command c in psCommand)
                { _PowerShell.Commands.AddCommand(c); }

                _PowerShell.Invoke();

                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        // Each record overwrites szError, so only the last error's message, and
                        // its inner message if present, is kept.
                        this.szError = string.Format("Remote powershell error {0} {1}",
                                x.Exception.Message, x.Exception.InnerException != null ? x.Exception.InnerException.Message : "");
                    }
                    return rValue;
                }
                rValue = true;
            }
            catch (Exception e)
            {
                // Exceptions are appended to szError, unlike the error-stream path, which
                // overwrites it.
                szError += e.Message;
            }

            return rValue;
        }

        /// <summary>
        /// Same flow as the list overload, but with a single command.
        /// </summary>
        public bool RunPowerShellCommand(Command psCommand)
        {
            bool rValue = false;

            try
            {
                _PowerShell = PowerShell.Create();
                _PowerShell.Runspace = myRunSpace;

                _PowerShell.Commands.AddCommand(psCommand);

                _PowerShell.Invoke();

                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        this.szError = string.Format("Remote powershell error {0} {1}",
                                x.Exception.Message, x.Exception.InnerException != null ? x.Exception.InnerException.Message : "");
                    }
                    return rValue;
                }
                rValue = true;
            }
            catch (Exception e)
            {
                szError = szError + e.Message;
            }

            return rValue;
        }

        /// <summary>
        /// The string is run as a script, so it may hold several statements or a whole pipeline.
        /// </summary>
        public bool RunPowerShellCommand(string psCommand)
        {
            bool rValue = false;

            try
            {
                _PowerShell = PowerShell.Create();
                _PowerShell.Runspace = myRunSpace;

                _PowerShell.AddScript(psCommand);

                _PowerShell.Invoke();

                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        this.szError = string.Format("Remote powershell error {0} {1}",
                                x.Exception.Message, x.Exception.InnerException != null ? x.Exception.InnerException.Message : "");
                    }
                    return rValue;
                }
                rValue = true;
            }
            catch (Exception e)
            {
                szError = szError + e.Message;
            }

            return rValue;
        }

        /// <summary>
        /// Results are returned even when the error stream has records. The return is null only
        /// when an exception occurred, so callers must check szError to detect a partial failure.
        /// </summary>
        public ICollection<PSObject> RunPowerShellGetCommand(Command psCommand)
        {
            ICollection<PSObject> Results = null;
            try
            {
                _PowerShell = PowerShell.Create();
                _PowerShell.Runspace = myRunSpace;

                _PowerShell.Commands.AddCommand(psCommand);

                Results = _PowerShell.Invoke();

                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        this.szError = string.Format("Remote powershell error {0} {1}",
                                x.Exception.Message, x.Exception.InnerException != null ? x.Exception.InnerException.Message : "");
                    }
                }
            }
            catch (Exception e)
            {
                szError += e.Message;
            }
            return Results;
        }

        /// <summary>
        /// The commands form one pipeline, as in the list form of RunPowerShellCommand. Results
        /// come back even when errors were recorded.
        /// </summary>
        public ICollection<PSObject> RunPowerShellGetCommand(List<Command> psCommand)
        {
            ICollection<PSObject> Results = null;
            try
            {
                _PowerShell = PowerShell.Create();
                _PowerShell.Runspace = myRunSpace;

                foreach (Command c in psCommand)
                { _PowerShell.Commands.AddCommand(c); }

                Results = _PowerShell.Invoke();

                if (_PowerShell.Streams.Error != null && _PowerShell.Streams.Error.Count > 0)
                {
                    foreach (ErrorRecord x in _PowerShell.Streams.Error)
                    {
                        this.szError = string.Format("Remote powershell error {0} {1}",
                                x.Exception.Message, x.Exception.InnerException != null ? x.Exception.InnerException.Message : "");
                    }
                }
            }
            catch (Exception e)
            {
                szError += e.Message;
            }
            return Results;
        }

        /// <summary>
        /// Unlike the other overloads, this one never reads the error stream. Only an exception
        /// sets szError, overwriting it, and in that case the result is null.
        /// </summary>
        public ICollection<PSObject> RunPowerShellGetCommand(string psCommand)
        {
            ICollection<PSObject> Results = null;
            try
            {
                _PowerShell = PowerShell.Create();
                _PowerShell.Runspace = myRunSpace;

                _PowerShell.AddScript(psCommand);

                Results = _PowerShell.Invoke();
            }
            catch (Exception e)
            {
                szError = e.Message;
            }
            return Results;
        }
    }
}
