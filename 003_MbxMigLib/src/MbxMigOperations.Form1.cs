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
    }
}
