/*
 * Prepares mailboxes for migration by running PowerShell in remote sessions, and checks for or
 * creates objects online. Each public method clears statusMessage, logs its input, opens or reuses
 * a remote session, runs a script or a single command, and then records the outcome in
 * statusMessage and the logger. powerShellEngine holds the session state that the methods share:
 * ConnectRemoteSession creates it once and reuses it, while the other methods call runspace
 * openers with cloud fields or with credentials read from registryValues. Command names, parameter
 * names, script fragments and log text come from GetResourceString.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        /// <summary>
        /// General test method.
        /// </summary>
        /// <param name="szModule"></param>
        /// <param name="szAdmin"></param>
        /// <param name="szPassword"></param>
        /// <param name="szURI"></param>
        /// <returns></returns>
        public bool TestMethod(string szModule, string szAdmin, string szPassword, string szURI)
        {
            // The return value is set only by the module import script, so the later
            // Connect-MsolService call does not affect it.
            bool success = false;
            string script;
            PSCredential cred;
            Command modcmd;
            ICollection<PSObject> psObjects;

            statusMessage = string.Empty;
            // Builds "Import-Module " followed by the module name and a resource-string suffix.
            script = string.Concat("Import-Module ", szModule, GetResourceString(3834));

            //Connect to remote PowerShell, import the module and connect.
            if (ConnectRemoteSession(userName, password, cloudUserName) || OpenRemoteRunspace(userName, password, cloudUserName, false))
            {
                // Because of the short-circuit ||, OpenRemoteRunspace is tried only when
                // ConnectRemoteSession returns false, and the script runs in whichever session
                // opened.
                if (RunScript(script))
                    success = true;

                // The cast only works if ToSecureString returns a SecureString at runtime;
                // anything else throws InvalidCastException.
                cred = new PSCredential(szAdmin, (SecureString)ToSecureString(szPassword));
                modcmd = new Command("Connect-MsolService");
                modcmd.Parameters.Add("Credential", cred);
                // The parameter name comes from a resource string, and szURI is passed as its
                // value.
                modcmd.Parameters.Add(GetResourceString(20496), szURI);
                // Connect-MsolService runs even if the import script failed.
                psObjects = RunCommand(modcmd);
            }

            return success;
        }


        /// <summary>
        /// Initialize online remote PowerShell session.
        /// </summary>
        /// <param name="user">EXO global admin username</param>
        /// <param name="pass">EXO global admin password</param>
        /// <param name="adminUri">EXO Admin uri, same as url</param>
        /// <returns>true if initialized and connected, or already initialized; false if initialization or connection fails</returns>
        private bool ConnectRemoteSession(string user, string pass, string adminUri)
        {
            bool success = false;

            // Creates the engine lazily. After the first success, later calls return true without
            // using user, pass or adminUri, so a different account cannot replace the existing
            // session here.
            if (powerShellEngine == null)
            {
                powerShellEngine = new HCRemotePowerShellEngine();

                // Both trailing flags are false here, while the other methods pass true, true to
                // OpenRemoteRunspaceAndImport.
                success = powerShellEngine.InitializeRemoteRunspaceAndImport(user, pass, adminUri, false, false);

                // statusMessage is taken from the engine on success as well as on failure.
                statusMessage = (string)GetErrorMessage(powerShellEngine);

                // Clearing the field on failure lets the next call try to create a new engine
                // instead of reusing a broken one.
                if (!success)
                    powerShellEngine = null;
            }
            else
            {
                // An existing engine counts as connected without any check.
                success = true;
            }

            return success;
        }


        /// <summary>
        /// Builds the preparation script for the mailbox and runs it in the target session.
        /// </summary>
        /// <param name="szMailbox">Mailbox to be prepared</param>
        /// <param name="szDomainName">domain name</param>
        /// <param name="szRootOU"> Enter the root OU to select the object</param>
        /// <returns></returns>
        public bool PrepareMailbox(string szMailbox, string szDomainName, string szRootOU)
        {
            bool success = false;
            string script;
            string contactScript;

            statusMessage = string.Empty;
            // Only the domain name is logged here; szDomainName is not used in the script.
            WriteLog(szDomainName);

            // The script is built by joining resource fragments with the installation path and
            // with source and target admin credentials from registryValues. Each fragment
            // continues the one before it, so the concatenation order must be kept.
            script = string.Concat(GetResourceString(20506), GetInstallationPath(registryValues), GetResourceString(20518));
            script = string.Concat(script, GetResourceString(20528), GetSourceExchangeAdmin(registryValues), GetResourceString(3834));
            script = string.Concat(script, GetResourceString(20570), GetSourceExchangeAdminPwd(registryValues), GetResourceString(3946));
            script = string.Concat(script, GetResourceString(20674));
            script = string.Concat(script, GetResourceString(20896), GetTargetExchangeAdmin(registryValues), GetResourceString(3834));
            script = string.Concat(script, GetResourceString(20938), GetTargetExchangeAdminPwd(registryValues), GetResourceString(3946));
            script = string.Concat(script, GetResourceString(21042));

            // Format arguments map as {0} resource text, {1} szMailbox, {2} source DC, {3} target
            // DC and {4} szRootOU. The same five values feed the log entry below.
            contactScript = string.Format(GetResourceString(21262), GetResourceString(21698), szMailbox, GetSourceDC(registryValues), GetTargetDomainController(registryValues), szRootOU);
            script = string.Concat(script, contactScript);

            // Uses the target admin and target Exchange from registryValues, but if the engine
            // already exists these credentials are not applied.
            if (ConnectRemoteSession((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues)))
            {
                if (logger != null)
                    WriteLog(logger, Logging.actType.SystemOps, GetResourceString(21748), string.Format(GetResourceString(21782), GetResourceString(21698), szMailbox, GetSourceDC(registryValues), GetTargetDomainController(registryValues), szRootOU), Logging.resType.Information);

                // success becomes true only when the session connected and the whole script ran.
                if (RunScript(script))
                    success = true;
            }
            else if (logger != null)
            {
                // statusMessage here holds the engine error set by ConnectRemoteSession.
                WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
            }

            // The log is closed after both branches, but an exception thrown above would skip this
            // step because the method has no try block.
            if (logger != null)
                CloseLog(logger);

            return success;
        }


        /// <summary>
        /// Returns length characters, each a digit from 1 to 9. A length of zero or less returns an
        /// empty string, because the loop test 0 &lt; count-- is false on the first check.
        /// </summary>
        private string GenerateRandomPassword(int length)
        {
            string RandomString = "";
            string inputString = "123456789";
            byte[] randomBytes = new byte[4];

            // The generator is disposed once the loop finishes.
            using (RandomNumberGenerator randonCharPosition = RandomNumberGenerator.Create())
            {
                int count = length;
                while (0 < count--)
                {
                    randonCharPosition.GetBytes(randomBytes);
                    // Four random bytes become a uint that is reduced modulo 9 to pick an index.
                    // For example, 20 % 9 = 2, which selects '3'.
                    RandomString += inputString[(int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)inputString.Length)].ToString();
                }
            }
            return RandomString;
        }

        /// <summary>
        /// Verifies online that the domain exists and logs the outcome.
        /// </summary>
        /// <param name="szDomainName">Name of Domain</param>
        /// <param name="mfaEnabled">true to connect with multi-factor authentication</param>
        /// <returns></returns>
        public bool AcceptedDomainExistsOnline(string szDomainName, bool mfaEnabled)
        {
            bool success = false;
            Command modcmd;
            ICollection<PSObject> psObjects;

            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // With mfaEnabled the MFA opener is used; otherwise the import opener runs with
                // both flags true. Both use the cloud credential fields.
                if (mfaEnabled ? OpenMfaRemoteRunspace(userName, password, cloudUserName) : OpenRemoteRunspaceAndImport(userName, password, cloudUserName, true, true))
                {
                    // The command name comes from a resource string, and the domain is passed as
                    // DomainName.
                    modcmd = new Command(GetResourceString(15934));
                    modcmd.Parameters.Add("DomainName", szDomainName);
                    psObjects = RunCommand(modcmd);

                    // A null result and an empty result are handled as separate cases with
                    // different status messages. Both return false.
                    if (psObjects == null)
                    {
                        statusMessage = string.Format(GetResourceString(16124), szDomainName);
                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(15934), string.Format(GetResourceString(7702), szDomainName), Logging.resType.Information, GetResourceString(4608));
                    }
                    else if (psObjects.Count <= 0)
                    {
                        // An empty result is logged at Information level, not as an error.
                        statusMessage = string.Format(GetResourceString(16030), szDomainName);
                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(15934), string.Format(GetResourceString(7702), szDomainName), Logging.resType.Information, GetResourceString(4514));
                    }
                    else
                    {
                        // The success log entry includes how many objects the command returned.
                        if (logger != null)
                            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(15934), string.Format(GetResourceString(15974), szDomainName, psObjects.Count.ToString()), Logging.resType.Success);

                        success = true;
                    }
                }
                else
                {
                    success = false;
                    // When the runspace fails to open, the engine's error becomes statusMessage,
                    // and the log entry names cloudUserName.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), cloudUserName, Logging.resType.Error, statusMessage);
                }
            }

            catch (Exception ex)
            {
                // The catch covers both opening the runspace and running the command, and it
                // reports the exception text.
                success = false;
                statusMessage = ex.Message;

                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(15934), string.Format(GetResourceString(7702), szDomainName), Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>
        /// Overload method to create a user in the cloud based off the onprem username.
        /// </summary>
        /// <param name="szMailbox">On prem username</param>
        /// <param name="szDomainName">The domain name</param>
        /// <returns>true if the user was created</returns>
        public bool PrepareMailbox(string szMailbox, string szDomainName)
        {
            bool success = false;
            Command cmd;

            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // Connects with the target admin account and the target Exchange from
                // registryValues, with both flags true.
                if (OpenRemoteRunspaceAndImport((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), true, true))
                {
                    // szMailbox is used as the UserPrincipalName, DisplayName and FirstName.
                    cmd = new Command("New-Msoluser");
                    cmd.Parameters.Add("UserPrincipalName", szMailbox);
                    cmd.Parameters.Add("DisplayName", szMailbox);
                    cmd.Parameters.Add("FirstName", szMailbox);
                    // The password is 15 random digits, passed as a secure string.
                    cmd.Parameters.Add("PassWord", ToSecureString(GenerateRandomPassword(15)));

                    // Any non-null result counts as success, including an empty one.
                    if (RunCommand(cmd) != null)
                    {
                        if (logger != null)
                            WriteLog(logger, Logging.actType.SystemOps, "New-Msoluser", string.Format(GetResourceString(7702), szMailbox), Logging.resType.Success);

                        success = true;
                    }
                    else
                    {
                        // A null result sets a failure message, and the log entry records it at
                        // Information level.
                        statusMessage = string.Format(GetResourceString(22458), szMailbox);
                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, "New-Msoluser", string.Format(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4608));
                    }
                }
                else
                {
                    success = false;
                    // statusMessage takes the engine's error, and the log entry names the target
                    // Exchange.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                success = false;
                // Any exception from opening the runspace or running New-Msoluser ends up here,
                // and its message is kept for the caller.
                statusMessage = ex.Message;

                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, "New-Msoluser", string.Format(GetResourceString(7702), szMailbox), Logging.resType.Exception, statusMessage);
            }

            // Unlike the three-argument overload, the try/catch ensures this close runs even after
            // an exception.
            if (logger != null)
                CloseLog(logger);

            return success;
        }
    }
}
