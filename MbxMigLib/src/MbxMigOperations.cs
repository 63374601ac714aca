using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;

namespace MbxMigLib
{
    public partial class MbxMigOperations : IDisposable
    {

        #region DEFINITIONS

        private HCRemotePowerShellEngine powerShellEngine;
        private RegistryValues registryValues;
        private string cloudUserName;
        private string userName;
        private string password;
        private Logging logger;
        private string statusMessage = String.Empty;
        private string logType = String.Empty;
        private string logPath = String.Empty;

        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Initializes a new instance of the <see cref="MbxMigOperations"/> class and undertakes basic prep work
        /// </summary>
        /// <param name="szHost">   Remote host to target. E.g. full FQDN or machine IP </param>
        /// <param name="szUser">   Username for target connect </param>
        /// <param name="szPwd">    Password for target </param>
        public MbxMigOperations(string szHost, string szUser, string szPwd, string logType, string logPath)
        {
            // Grab values
            cloudUserName = szHost;
            userName = szUser;
            password = szPwd;

            this.logType = logType;
            this.logPath = logPath;
            statusMessage = String.Empty;
        }

        /// <summary>
        /// AllowSync, GetSourceDomain and GetTargetDomain read registryValues, and only this
        /// constructor sets it.
        /// </summary>
        public MbxMigOperations(RegistryValues regValues)
        {
            registryValues = regValues;

            // Grab values
            logPath = registryValues.LogPath;
            logType = registryValues.LogType;

            statusMessage = String.Empty;
        }

        /// <summary>
        /// registryValues stays null here, so the licence and domain methods cannot read settings
        /// from an instance built this way.
        /// </summary>
        public MbxMigOperations(string logType, string logPath)
        {
            this.logType = logType;
            this.logPath = logPath;
            statusMessage = String.Empty;
        }
        #endregion

        #region PUBLICS
        public void Dispose()
        {
            // The engine may never have been created if no Open or Verify method ran.
            if (powerShellEngine != null) powerShellEngine.Dispose();
        }

        /* Returns the status message text*/
        public string GetError()
        {
            return statusMessage;
        }

        /// <summary>
        ///  Attempts to write out to the logging class
        /// </summary>
        /// <param name="message">    Text to write to log </param>
        private void WriteLog(string message)
        {
            try
            {

                // A logType other than ERROR, ACTION or ALL falls back to Error.
                Logging.logType lt = Logging.logType.Error;

                if (logType == "ERROR")
                {
                    lt = Logging.logType.Error;
                }
                else if (logType == "ACTION")
                {
                    lt = Logging.logType.Success;
                }
                else if (logType == "ALL")
                {
                    lt = Logging.logType.Complete;
                }

                // The file name joins logPath, the message and a timestamp. The "hh" specifier is
                // a 12-hour hour with no AM/PM marker.
                logger = new Logging(String.Format("Migrator_{0}-{1}-{2}", logPath, message, DateTime.Now.ToString("yyyyMMdd-hh-mm-ss")), lt);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Returns true only when the licence key checks out and either the licence is a demo that
        /// has not expired, has remaining days and covers the requested count, or it is a full
        /// licence covering the requested count. Any exception, including a null registryValues,
        /// yields false.
        /// </summary>
        public bool AllowSync(int nTotalSyncUsers)
        {
            bool isValidated = false;

            try
            {
                bool isDemoExpired = true;
                int nRemainingDays = 0;
                int nCurrentUsers = 0;

                // Get licensing information from the licensing component
                ElvoTra.Licensing licVal = new ElvoTra.Licensing();

                if (Convert.ToBoolean(licVal.CheckLicenseKey(this.registryValues.GUID)))
                {
                    bool isDemo = Convert.ToBoolean(licVal.IsDemoLicense);
                    isDemoExpired = Convert.ToBoolean(licVal.IsDemoExpired);
                    nRemainingDays = licVal.DemoExpiredRemainingDays;

                    // If migration is not enabled, nCurrentUsers stays 0. A full licence then
                    // passes only a request of 0 or fewer users. For example, with MigrationUsers
                    // at 50, a request of 40 passes and 60 fails.
                    if (Convert.ToBoolean(licVal.IsMigrationEnabled))
                    {
                        nCurrentUsers = licVal.MigrationUsers;
                    }

                    // WriteLog is what sets this.logger, so the Record calls below run only if
                    // that log could be created.
                    this.WriteLog("Licensing Checks Pass");

                    // A demo licence needs nRemainingDays > 0 as well as enough users. A full
                    // licence only compares the user count.
                    if (isDemo)
                    {
                        if (isDemoExpired)
                        {
                            if (this.logger != null)
                            {
                                this.logger.Log(Logging.actType.LicensingOps, ",", "", Logging.resType.Error, ",");
                            }
                        }
                        else if (nCurrentUsers >= nTotalSyncUsers && nRemainingDays > 0)
                        {
                            isValidated = true;
                        }
                        else if (nTotalSyncUsers <= nCurrentUsers)
                        {
                            if (this.logger != null)
                            {
                                this.logger.Log(Logging.actType.LicensingOps, ",", "", Logging.resType.Error, ",");
                            }
                        }
                        else
                        {
                            if (this.logger != null)
                            {
                                this.logger.Log(Logging.actType.LicensingOps, ",", "", Logging.resType.Error, ",");
                            }
                        }
                    }
                    else if (nCurrentUsers < nTotalSyncUsers)
                    {
                        if (this.logger != null)
                        {
                            this.logger.Log(Logging.actType.LicensingOps, ",", "", Logging.resType.Error, ",");
                        }
                    }
                    else
                    {
                        isValidated = true;
                    }
                }
            }
            catch (Exception e)
            {
                isValidated = false;
            }

            // The logger is closed on every path, including after an exception, because
            // isValidated is returned only after this point.
            if (this.logger != null)
            {
                this.logger.Close();
            }

            return isValidated;
        }

        /// <summary>
        ///  Initializes a remote runspace to connect to the target host, unless one exists already
        /// </summary>
        /// <param name="user">    Username for connection </param>
        /// <param name="pwd">    Password for connection </param>
        /// <param name="server">  Server of the connection </param>
        /// <param name="msOnline"> true for a connection to the online service </param>
        /// <returns>           Bool value indicating the result of this action </returns>
        private bool OpenRemoteRunspace(string user, string pwd, string server, bool msOnline = false)
        {

            bool result = false;

            // An existing engine is reused as is. The server, credentials and msOnline passed
            // in are then ignored, and statusMessage is left unchanged.
            if (powerShellEngine != null)
            {
                result = true;
            }
            else
            {
                powerShellEngine = new HCRemotePowerShellEngine();
                result = powerShellEngine.InitializeRemoteRunspace(user, pwd, server, msOnline);
                statusMessage = powerShellEngine.ErrorMsg;
            }
            return result;

        }

        /// <summary>
        /// Same reuse rule as the overload above, but without the online flag.
        /// </summary>
        private bool OpenRemoteRunspace(string user, string pwd, string server)
        {
            bool b = false;

            if (powerShellEngine != null)
            {
                b = true;
            }
            else
            {
                powerShellEngine = new HCRemotePowerShellEngine();
                b = powerShellEngine.InitializeRemoteRunspace(user, pwd, server);
                statusMessage = powerShellEngine.ErrorMsg;
            }

            return b;
        }

        /// <summary>
        ///  Initializes a remote runspace and calls ImportPSSession, unless a runspace exists already
        /// </summary>
        /// <param name="user">    Username for connection </param>
        /// <param name="pwd">    Password for connection </param>
        /// <param name="server">  Server of the connection </param>
        /// <param name="msOnline"> true for a connection to the online service </param>
        /// <returns>           Bool value indicating the result of this action </returns>
        private bool OpenRemoteRunspaceAndImport(string user, string pwd, string server, bool msOnline = false, bool connectOnline = false)
        {

            bool result = false;

            // When an engine already exists, it is assumed to have been imported earlier, and no
            // import is attempted.
            if (powerShellEngine != null)
            {
                result = true;
            }
            else
            {
                powerShellEngine = new HCRemotePowerShellEngine();
                result = powerShellEngine.InitializeRemoteRunspaceAndImport(user, pwd, server, msOnline, connectOnline);
                statusMessage = powerShellEngine.ErrorMsg;
            }
            return result;
        }

        /// <summary>
        ///  Initializes a session on the PowerShell engine, unless one exists already
        /// </summary>
        /// <param name="uri"> Uri for RPS connection </param>
        /// <returns>           Bool value indicating the result of this action </returns>
        private bool VerifyRunspace(string uri)
        {

            bool result = false;

            // Any existing engine counts as verified, whichever Open method created it.
            if (powerShellEngine != null)
            {
                result = true;
            }
            else
            {
                powerShellEngine = new HCRemotePowerShellEngine();
                result = powerShellEngine.InitializeRunspace(uri);
                statusMessage = powerShellEngine.ErrorMsg;
            }
            return result;
        }

        /// <summary>
        ///  Processes a PowerShell command object
        /// </summary>
        /// <param name="cmd">   PowerShell command object </param>
        /// <returns>           Collection of PSObjects (or NULL) </returns>
        public ICollection<PSObject> RunCommand(System.Management.Automation.Runspaces.Command cmd)
        {
            statusMessage = String.Empty;
            System.Management.Automation.Runspaces.PipelineReader<object> errList;
            // powerShellEngine must already exist, created by one of the Open or Verify methods.
            // Otherwise this call dereferences null.
            ICollection<PSObject> psObjs = powerShellEngine.PipelineInvoke(cmd, out errList);

            if ((errList != null) && (errList.Count > 0))
            {
                // Error messages are appended with no separator between them.
                Collection<object> ec = errList.ReadToEnd();
                if (ec != null)
                {
                    foreach (object item in ec)
                    {
                        ErrorRecord er = (item is PSObject ? ((PSObject)item).BaseObject : item) as ErrorRecord;
                        if (er != null)
                        {
                            statusMessage += er.Exception.Message;
                        }
                    }
                }

                // Objects are still returned when errors occurred, so callers should check
                // GetError as well as the result.
                return psObjs;
            }

            if (psObjs != null)
            {
                statusMessage = "Found: " + psObjs.Count.ToString() + " objects.";
            }
            else
            {
                statusMessage = powerShellEngine.ErrorMsg;
            }

            statusMessage = powerShellEngine.ErrorMsg;
            return psObjs;
        }

        /// <summary>
        /// Queries the remote source server for its domain name
        /// </summary>
        /// <param name="szSourceHostName">  Buffer to fill with the name of the source host </param>
        /// <param name="szSourceDomain">   Buffer to fill with the name of the source host's domain </param>
        /// <returns>   Returns a boolean on success (or failure) </returns>
        public bool GetSourceDomain(ref string szSourceHostName, ref string szSourceDomain)
        {
            bool ret = false;
            Runspace rs;


            try
            {
                rs = null;

                // The runspace is local. The remote server is reached through the ComputerName
                // parameter of Get-WMIObject.
                rs = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault());
                rs.Open();

                /* We want to run a powershell commandlet like the following:
                 *  get-wmiObject win32_computersystem -ComputerName remote-computer -Credential <credential>
                 */

                SecureString securePassword = new SecureString();
                // A null password becomes an empty SecureString rather than throwing.
                foreach (char c in this.registryValues.SourceExchangeAdminPwd ?? String.Empty)
                {
                    securePassword.AppendChar(c);
                }
                PSCredential credential = new PSCredential(this.registryValues.SourceExchangeAdmin, securePassword);

                using (PowerShell PowerShellInstance = PowerShell.Create())
                {
                    // use "AddCommand" to add individual commands/cmdlet
                    PowerShellInstance.Runspace = rs;
                    PowerShellInstance.AddCommand("Get-WMIObject")
                        .AddParameter("Class", "Win32_ComputerSystem")
                        .AddParameter("ComputerName", this.registryValues.SourceExchange)
                        .AddParameter("Credential", credential);

                    Collection<PSObject> PSOutput = PowerShellInstance.Invoke();
                    // Only the first error record is kept in statusMessage.
                    if (PowerShellInstance.Streams.Error.Count > 0)
                    {
                        statusMessage = PowerShellInstance.Streams.Error[0].ToString();
                        PowerShellInstance.Dispose();
                        return false;
                    }

                    // If WMI returns several objects, the last one wins. If it returns none, the
                    // ref arguments are left as they were and the method still returns true.
                    foreach (PSObject outputItem in PSOutput)
                    {
                        szSourceDomain = outputItem.Members["Domain"].Value.ToString();

                        // For example, Name "MAIL01" and Domain "corp.local" give
                        // "MAIL01.corp.local".
                        szSourceHostName = outputItem.Members["Name"].Value.ToString() + "." + szSourceDomain;

                    }

                    statusMessage = String.Empty;
                    PowerShellInstance.Dispose();
                    ret = true;
                }
            }
            catch (Exception e)
            {
                // Failures are reported only through statusMessage and a false result.
                statusMessage = e.Message;
                return false;
            }

            return ret;
        }

        /// <summary>
        /// Queries the remote target server for its domain name
        /// </summary>
        /// <param name="szTargetHostName">  Buffer to fill with the name of the target host </param>
        /// <param name="szTargetDomain">   Buffer to fill with the name of the target host's domain </param>
        /// <returns>   Returns a boolean on success (or failure) </returns>
        public bool GetTargetDomain(ref string szTargetHostName, ref string szTargetDomain)
        {
            bool ret = false;
            Runspace rs;

            try
            {
                rs = null;

                rs = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault());
                rs.Open();

                /* We want to run a powershell commandlet like the following:
                 *  get-wmiObject win32_computersystem -ComputerName remote-computer -Credential <credential>
                 */

                SecureString securePassword = new SecureString();
                // A null password becomes an empty SecureString rather than throwing.
                foreach (char c in this.registryValues.TargetExchangeAdminPwd ?? String.Empty)
                {
                    securePassword.AppendChar(c);
                }
                PSCredential credential = new PSCredential(this.registryValues.TargetExchangeAdmin, securePassword);

                using (PowerShell PowerShellInstance = PowerShell.Create())
                {
                    // use "AddCommand" to add individual commands/cmdlet
                    PowerShellInstance.Runspace = rs;
                    PowerShellInstance.AddCommand("Get-WMIObject")
                        .AddParameter("Class", "Win32_ComputerSystem")
                        .AddParameter("ComputerName", this.registryValues.TargetExchange)
                        .AddParameter("Credential", credential);

                    Collection<PSObject> PSOutput = PowerShellInstance.Invoke();
                    if (PowerShellInstance.Streams.Error.Count > 0)
                    {
                        statusMessage = PowerShellInstance.Streams.Error[0].ToString();
                        PowerShellInstance.Dispose();
                        return false;
                    }

                    // If several objects come back, the last one wins. If none come back, the ref
                    // arguments keep their values and the method still returns true.
                    foreach (PSObject outputItem in PSOutput)
                    {
                        szTargetDomain = outputItem.Members["Domain"].Value.ToString();
                        // The host name is built the same way as for the source, as Name plus "."
                        // plus Domain.
                        szTargetHostName = outputItem.Members["Name"].Value.ToString() + "." + szTargetDomain;
                    }

                    statusMessage = String.Empty;

                    PowerShellInstance.Dispose();
                    ret = true;
                }
            }
            catch (Exception e)
            {
                statusMessage = e.Message;
                return false;
            }

            return ret;
        }

        #endregion
    }
}
