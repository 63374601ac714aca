using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace MbxMigLib
{
    // Exchange operations of the migration manager (Form1).
    public partial class MbxMigOperations
    {
        /// <summary>Stops a running migration batch on the target (on-premises endpoint).</summary>
        public bool StopOnPremisesBatch(string szBatchName, string szDomainName, bool msOnline = false, bool mfaEnabled = false)
        {
            return StopMigrationBatch(szBatchName, szDomainName, msOnline, mfaEnabled);
        }

        /// <summary>Stops a running migration batch on the target (cloud endpoint).</summary>
        public bool StopCloudBatch(string szBatchName, string szDomainName, bool msOnline = true, bool mfaEnabled = false)
        {
            return StopMigrationBatch(szBatchName, szDomainName, msOnline, mfaEnabled);
        }

        private bool StopMigrationBatch(string szBatchName, string szDomainName, bool msOnline, bool mfaEnabled)
        {
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                bool connected;

                if (!mfaEnabled)
                    connected = OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline);
                else
                    connected = OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues));

                if (connected)
                {
                    // The script form of RunCommand answers null on any PowerShell error and leaves
                    // the errors in statusMessage.
                    ICollection<PSObject> psObject = RunCommand("Stop-MigrationBatch -Identity '" + szBatchName.Replace("'", "''") + "' -Confirm:$false");

                    if (psObject == null)
                        statusMessage = "The migration batch " + szBatchName + " could not be stopped: " + statusMessage;
                    else
                        success = true;
                }
                else
                {
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                }
            }
            catch (Exception ex)
            {
                statusMessage = ex.Message;
            }

            return success;
        }

        /// <summary>
        /// Checks that the target domain a user is moved to is set and is an accepted domain of
        /// the target.
        /// </summary>
        public bool CheckIfTargetDomainValid(string szSAMaccount, string szDomainName, string szTargetDomain, string szDomainController, string szSourceDomain)
        {
            statusMessage = string.Empty;

            if (string.IsNullOrEmpty(szTargetDomain))
            {
                statusMessage = "No target domain is set for the domain " + szDomainName + ".";
                return false;
            }

            return AcceptedDomainExistsOnline(szTargetDomain, registryValues != null && registryValues.TargetMFA != 0);
        }
    

        /// <summary>
        /// Writes the user's configuration on the target to the log (Get-Recipient: its type and
        /// primary address, with the source szSource; its addresses too when updateAddresses).
        /// </summary>
        public bool LogTargetUpdate(string szDomainName, string szMailbox, string szSource, bool msOnline = false, bool updateAddresses = false)
        {
            Command psCommand = new Command("Get-Recipient");
            psCommand.Parameters.Add("Identity", szMailbox);
            return LogTargetObject("LogTargetUpdate", psCommand, szDomainName, szMailbox, szSource, msOnline,
                updateAddresses ? new string[] { "RecipientTypeDetails", "PrimarySmtpAddress", "EmailAddresses" } : new string[] { "RecipientTypeDetails", "PrimarySmtpAddress" });
        }

        /// <summary>
        /// Writes the user's place in the cloud's move queue to the log (Get-MoveRequest: its
        /// status and batch, with the source szSourceCloud; the target address too when
        /// updateAddresses).
        /// </summary>
        public bool LogUpdateQueueCloud(string szDomainName, string szMailbox, string szSourceCloud, bool msOnline = true, bool updateAddresses = false)
        {
            Command psCommand = new Command("Get-MoveRequest");
            psCommand.Parameters.Add("Identity", szMailbox);
            return LogTargetObject("LogUpdateQueueCloud", psCommand, szDomainName, szMailbox, szSourceCloud, msOnline,
                updateAddresses ? new string[] { "Status", "BatchName", "RemoteHostName", "TargetDeliveryDomain" } : new string[] { "Status", "BatchName", "RemoteHostName" });
        }

        /// <summary>
        /// Moves an approved mailbox: on szServer (target admin; online when msOnline) New-MoveRequest
        /// -Remote for szEmailAddress from the stored source host, with the source admin's credential
        /// and the authentication method szAuthentication, delivering to szTargetDomain, into the
        /// plan's target database. bForce accepts large data loss.
        /// </summary>
        public bool moveApproved(string szMailbox, string szDomainName, string szEmailAddress, string szTargetDomain, string szAuthentication, string szServer, MoveParameters moveParameters, bool bForce, bool msOnline)
        {
            return RunOnExchange(NewRemoteMoveRequest(szEmailAddress, szTargetDomain, szAuthentication, moveParameters, bForce), szDomainName, szMailbox, (string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), szServer, msOnline, false);
        }

        /// <summary>
        /// Moves a mailbox as moveApproved does; with bCheckLicenses the target user (Get-User
        /// szEmailAddress) must hold a licence (SKUAssigned) first, else nothing is moved.
        /// </summary>
        public bool moveAutomatic(string szMailbox, string szDomainName, string szEmailAddress, string szTargetDomain, string szAuthentication, string szServer, MoveParameters moveParameters, bool bForce, bool msOnline, bool bCheckLicenses)
        {
            if (bCheckLicenses)
            {
                statusMessage = string.Empty;
                ICollection<PSObject> users = null;
                if (OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), szServer, msOnline))
                {
                    Command getUser = new Command("Get-User");
                    getUser.Parameters.Add("Identity", szEmailAddress);
                    users = RunCommand(getUser);
                }
                if (users == null || users.Count == 0 || !MemberText(new List<PSObject>(users)[0], "SKUAssigned").Equals("True", StringComparison.OrdinalIgnoreCase))
                {
                    statusMessage = "The target user " + szEmailAddress + " holds no licence. " + (string)GetErrorMessage(powerShellEngine);
                    return false;
                }
            }
            return moveApproved(szMailbox, szDomainName, szEmailAddress, szTargetDomain, szAuthentication, szServer, moveParameters, bForce, msOnline);
        }

        /// <summary>
        /// Creates a new move request of the mailbox into the target, as StartNewMoveRequest does
        /// (batch: the mailbox), connecting as the stored target: online for server type 1, MFA by TargetMFA.
        /// </summary>
        public bool NewMoveRequest(string szMailbox, string szDomainName)
        {
            bool msOnline = GetTargetServerType(registryValues) == 1;
            return StartNewMoveRequest(szDomainName, szMailbox, null, "", msOnline, msOnline, registryValues.TargetMFA != 0);
        }

        // New-MoveRequest -Remote from the stored source host for moveApproved and moveAutomatic.
        private Command NewRemoteMoveRequest(string szEmailAddress, string szTargetDomain, string szAuthentication, MoveParameters moveParameters, bool bForce)
        {
            Command psCommand = new Command("New-MoveRequest");
            psCommand.Parameters.Add("Identity", szEmailAddress);
            psCommand.Parameters.Add("Remote", true);
            psCommand.Parameters.Add("RemoteHostName", GetSourceHostName(registryValues));
            psCommand.Parameters.Add("RemoteCredential", new PSCredential((string)GetSourceExchangeAdmin(registryValues), (System.Security.SecureString)ToSecureString(GetSourceExchangeAdminPwd(registryValues))));
            psCommand.Parameters.Add("TargetDeliveryDomain", szTargetDomain);
            if (!string.IsNullOrEmpty(szAuthentication))
                psCommand.Parameters.Add("AuthenticationMethod", szAuthentication);
            if (moveParameters != null && !string.IsNullOrEmpty(moveParameters.TargetDatabase))
                psCommand.Parameters.Add("TargetDatabase", moveParameters.TargetDatabase);
            if (bForce)
                psCommand.Parameters.Add("AcceptLargeDataLoss", true);
            return psCommand;
        }

        // Reads one object of the target and writes the named members to the log as one line.
        private bool LogTargetObject(string szOperation, Command psCommand, string szDomainName, string szMailbox, string szSource, bool msOnline, string[] members)
        {
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                if (OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline))
                {
                    ICollection<PSObject> psObjects = RunCommand(psCommand);

                    if (psObjects != null && psObjects.Count > 0)
                    {
                        string szLine = "Source " + szSource;
                        foreach (PSObject psObject in psObjects)
                        {
                            foreach (string szMember in members)
                                szLine += ", " + szMember + " " + MemberText(psObject, szMember);
                            break;
                        }
                        success = true;
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, szOperation, "Identity " + szMailbox, Logging.resType.Success, szLine);
                    }
                    else
                    {
                        statusMessage = psCommand.CommandText + " found nothing for " + szMailbox + " " + (string)GetErrorMessage(powerShellEngine);
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, szOperation, "Identity " + szMailbox, Logging.resType.Information, statusMessage);
                    }
                }
                else
                {
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Connect-Exchange", (string)GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                success = false;
                statusMessage = ex.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, szOperation, "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return success;
        }
    }
}
