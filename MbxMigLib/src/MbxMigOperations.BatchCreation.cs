/*
 * Creates an Exchange migration batch over a remote PowerShell session and reports the outcome as
 * a bool plus the shared statusMessage field. Both methods follow the same path: clear
 * statusMessage, open a runspace (MFA or service account), build a Command from the arguments and
 * optional BatchParameters, run it through RunCommand, then map the result to true or false and
 * log it. MigrationBatch connects with the target Exchange admin, password and server read from
 * registryValues, while MigrationBatchEx uses the source ones and differs in a few parameters.
 * Each call closes the logger before returning, so the logger has to be ready again for the next
 * call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.DirectoryServices;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace MbxMigLib
{
    /// <summary>
    /// Class that provides Exchange remote PowerShell based mailbox migration operations.
    /// </summary>
    public partial class MbxMigOperations
    {
        /// <summary>
        /// Processes migration batches.
        /// </summary>
        public bool MigrationBatch(string szBatchName, string szDomainName, string csvData, string targetMailboxDatabase,
            string targetDeliveryDomain, string domainController, BatchParameters batchParameters = null, bool msOnline = false, bool mfaEnabled = false)
        {
            // rc becomes true only when RunCommand returns at least one object; every other path
            // returns false.
            bool rc = false;                                                                              // Return code

            // Cleared first so a caller reading statusMessage after a true result never sees text
            // left over from an earlier call; each failure path below sets it again.
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            // An exception from opening the runspace, reading settings or running the command is
            // caught below and becomes a false result carrying the exception's message.
            try
            {
                // Connect PowerShell session to Exchange using service account or MFA
                if (mfaEnabled ? OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues))
                    : OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline))
                {
                    // Create the migration batch
                    Command command = new Command(GetResourceString(18706));

                    // The batch name is sent twice, under Name and under the parameter key held in
                    // resource 18798.
                    command.Parameters.Add("Name", szBatchName);
                    // The CSV text is sent as ASCII bytes, so any character outside ASCII reaches
                    // Exchange as '?' rather than raising an error.
                    command.Parameters.Add("CSVData", Encoding.ASCII.GetBytes(csvData));
                    // When msOnline is true, TargetDatabase, DomainController and the switch keyed
                    // by resource 18830 are left out, though targetMailboxDatabase and
                    // domainController still appear in the log entry written after the run.
                    if (!msOnline) command.Parameters.Add("TargetDatabase", targetMailboxDatabase);
                    command.Parameters.Add("TargetDeliveryDomain", targetDeliveryDomain);
                    if (!msOnline) command.Parameters.Add("DomainController", domainController);
                    command.Parameters.Add(GetResourceString(18798), szBatchName);
                    // This switch is given an explicit true value rather than being added as a
                    // bare flag.
                    if (!msOnline) command.Parameters.Add(GetResourceString(18830), true);
                    // With null batchParameters only the base parameters above are sent.
                    if (batchParameters != null)
                    {
                        // Both item limits are passed on as the original strings, and only when
                        // StringToInt gives a positive number, so "0" or "-5" leaves the parameter
                        // off the command.
                        if (StringToInt(GetBatchBadItemLimit(batchParameters)) > 0)
                            command.Parameters.Add("BadItemLimit", GetBatchBadItemLimit(batchParameters));
                        if (StringToInt(GetBatchLargeItemLimit(batchParameters)) > 0)
                            command.Parameters.Add("LargeItemLimit", GetBatchLargeItemLimit(batchParameters));
                        // AutoStart and AutoComplete are added as switches with no value, only
                        // when their flags are set.
                        if (GetAutoStart(batchParameters)) command.Parameters.Add("AutoStart");
                        // The retry count goes under the key from resource 18898, with the same
                        // positive-number test as the limits.
                        if (StringToInt(GetAutoRetryCount(batchParameters)) > 0)
                            command.Parameters.Add(GetResourceString(18898), GetAutoRetryCount(batchParameters));
                        if (GetAutoComplete(batchParameters)) command.Parameters.Add("AutoComplete");
                        // A null archive database passes the empty-string test and then throws at
                        // ToLower, which the catch turns into a false result.
                        string archiveDatabase = (string)GetBatchArchiveDatabase(batchParameters);
                        // The archive database is sent only when it is non-empty, differs
                        // case-insensitively from the resource 17842 text, and the target server
                        // type in registryValues is 0.
                        if (archiveDatabase != "" && archiveDatabase.ToLower() != GetResourceString(17842).ToLower()
                            && GetTargetServerType(registryValues) == 0)
                            command.Parameters.Add(GetResourceString(18958), archiveDatabase);
                        // DateTime.MinValue and DateTime.MaxValue both mean "not set", so only a
                        // date strictly between them is sent; the getter is called again to supply
                        // the value.
                        if (GetBatchStartAfter(batchParameters) > DateTime.MinValue && GetBatchStartAfter(batchParameters) < DateTime.MaxValue)
                            command.Parameters.Add("StartAfter", GetBatchStartAfter(batchParameters));
                        if (GetBatchCompleteAfter(batchParameters) > DateTime.MinValue && GetBatchCompleteAfter(batchParameters) < DateTime.MaxValue)
                            command.Parameters.Add("CompleteAfter", GetBatchCompleteAfter(batchParameters));
                    }

                    // Create the migration batch
                    ICollection<PSObject> psObjs = RunCommand(command);
                    // This entry is written before the result is checked, so the attempted batch
                    // settings are logged whether the command succeeds or not.
                    if (logger != null) WriteLog(logger, Logging.actType.SystemOps, GetResourceString(18706),
                        string.Format(GetResourceString(19006), szBatchName, targetMailboxDatabase, targetDeliveryDomain, domainController),
                        Logging.resType.Information);
                    // A null result and an empty collection are both failures but get different
                    // messages: resources 19346 and 4608 for null, 19226 and 4514 for empty.
                    if (psObjs == null)
                    {
                        statusMessage = string.Format(GetResourceString(19346), szBatchName);
                        if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(18706),
                            string.Format(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4608));
                    }
                    else if (psObjs.Count > 0)
                    {
                        if (logger != null) WriteLog(logger, Logging.actType.SystemOps, GetResourceString(18706),
                            string.Format(GetResourceString(19176), szBatchName, psObjs.Count.ToString()), Logging.resType.Success);
                        // Success needs at least one returned object, and the object count goes
                        // into the success log entry.
                        rc = true;
                    }
                    else
                    {
                        statusMessage = string.Format(GetResourceString(19226), szBatchName);
                        if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(18706),
                            string.Format(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4514));
                    }
                }
                else
                {
                    // The runspace did not open, so the command never ran; the error text comes
                    // from powerShellEngine and is logged against the target Exchange server name.
                    rc = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620),
                        GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception e)
            {
                rc = false;
                // The exception's message becomes statusMessage, so callers see the same text that
                // goes into the log.
                statusMessage = e.Message;
                if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(18706),
                    string.Format(GetResourceString(19320), szBatchName), Logging.resType.Exception, statusMessage);
            }

            // Reached on every path, including after an exception, so the logger is always closed
            // before the bool is returned.
            if (logger != null) CloseLog(logger);
            return rc;
        }

        /// <summary>
        /// Processes migration batches.
        /// </summary>
        public bool MigrationBatchEx(string szBatchName, string szDomainName, string csvData, string targetMailboxDatabase,
            string targetDeliveryDomain, string domainController, BatchParameters batchParameters = null, bool msOnline = false, bool mfaEnabled = false)
        {
            // Same contract and result mapping as MigrationBatch, but the runspace is opened with
            // the source Exchange admin, password and server from registryValues.
            bool rc = false;                                                                              // Return code

            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // Connect PowerShell session to Exchange using service account or MFA
                if (mfaEnabled ? OpenMfaRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues))
                    : OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), msOnline))
                {
                    // Create the migration batch
                    Command command = new Command(GetResourceString(18706));

                    command.Parameters.Add("Name", szBatchName);
                    command.Parameters.Add("CSVData", Encoding.ASCII.GetBytes(csvData));
                    // Here TargetDatabase is added only when msOnline is true, the opposite of
                    // MigrationBatch; DomainController and the resource 18830 switch are still
                    // added only when it is false.
                    if (msOnline) command.Parameters.Add("TargetDatabase", targetMailboxDatabase);
                    command.Parameters.Add("TargetDeliveryDomain", targetDeliveryDomain);
                    if (!msOnline) command.Parameters.Add("DomainController", domainController);
                    // The second copy of the batch name goes under the key in resource 19416
                    // instead of 18798.
                    command.Parameters.Add(GetResourceString(19416), szBatchName);
                    if (!msOnline) command.Parameters.Add(GetResourceString(18830), true);
                    if (batchParameters != null)
                    {
                        // Batch parameters are handled the same way as in MigrationBatch, and the
                        // archive database test still reads the target server type.
                        if (StringToInt(GetBatchBadItemLimit(batchParameters)) > 0)
                            command.Parameters.Add("BadItemLimit", GetBatchBadItemLimit(batchParameters));
                        if (StringToInt(GetBatchLargeItemLimit(batchParameters)) > 0)
                            command.Parameters.Add("LargeItemLimit", GetBatchLargeItemLimit(batchParameters));
                        if (GetAutoStart(batchParameters)) command.Parameters.Add("AutoStart");
                        if (StringToInt(GetAutoRetryCount(batchParameters)) > 0)
                            command.Parameters.Add(GetResourceString(18898), GetAutoRetryCount(batchParameters));
                        if (GetAutoComplete(batchParameters)) command.Parameters.Add("AutoComplete");
                        string archiveDatabase = (string)GetBatchArchiveDatabase(batchParameters);
                        if (archiveDatabase != "" && archiveDatabase.ToLower() != GetResourceString(17842).ToLower()
                            && GetTargetServerType(registryValues) == 0)
                            command.Parameters.Add(GetResourceString(18958), archiveDatabase);
                        if (GetBatchStartAfter(batchParameters) > DateTime.MinValue && GetBatchStartAfter(batchParameters) < DateTime.MaxValue)
                            command.Parameters.Add("StartAfter", GetBatchStartAfter(batchParameters));
                        if (GetBatchCompleteAfter(batchParameters) > DateTime.MinValue && GetBatchCompleteAfter(batchParameters) < DateTime.MaxValue)
                            command.Parameters.Add("CompleteAfter", GetBatchCompleteAfter(batchParameters));
                    }

                    // Create the migration batch
                    ICollection<PSObject> psObjs = RunCommand(command);
                    if (logger != null) WriteLog(logger, Logging.actType.SystemOps, GetResourceString(18706),
                        string.Format(GetResourceString(19006), szBatchName, targetMailboxDatabase, targetDeliveryDomain, domainController),
                        Logging.resType.Information);
                    // Null, non-empty and empty results map to false, true and false, with the
                    // same messages as in MigrationBatch.
                    if (psObjs == null)
                    {
                        statusMessage = string.Format(GetResourceString(19346), szBatchName);
                        if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(18706),
                            string.Format(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4608));
                    }
                    else if (psObjs.Count > 0)
                    {
                        if (logger != null) WriteLog(logger, Logging.actType.SystemOps, GetResourceString(18706),
                            string.Format(GetResourceString(19176), szBatchName, psObjs.Count.ToString()), Logging.resType.Success);
                        rc = true;
                    }
                    else
                    {
                        statusMessage = string.Format(GetResourceString(19226), szBatchName);
                        if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(18706),
                            string.Format(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4514));
                    }
                }
                else
                {
                    rc = false;
                    // On a failed connection the log entry names the server returned by
                    // GetTargetExchange.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620),
                        GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception e)
            {
                rc = false;
                statusMessage = e.Message;
                if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(18706),
                    string.Format(GetResourceString(19320), szBatchName), Logging.resType.Exception, statusMessage);
            }

            // As in MigrationBatch, the logger is closed once on every path before returning.
            if (logger != null) CloseLog(logger);
            return rc;
        }
    }
}
