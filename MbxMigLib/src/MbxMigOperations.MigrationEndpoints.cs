/*
 * Builds and runs remote PowerShell commands against Exchange, using connection settings read from
 * registryValues. MigrationEndpoint connects to the target Exchange as the target admin and sends
 * the source host name with a credential for the source admin; MigrationEndpointEx does the
 * reverse; StartBatch connects to the target and runs a second command against the batch name. All
 * three follow the same sequence: clear the shared statusMessage field, open a plain or MFA
 * runspace, build a Command from resource-string names, run it, sort the result into null,
 * non-empty or empty, log, and close the logger. The bool return gives the outcome, and
 * statusMessage carries the reason on the failure paths.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Management.Automation.Runspaces;
using System.Management.Automation;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        /// <summary>
        /// Returns true only when the command returns one or more objects. A null result, an empty
        /// result, a failed connection or any exception caught below returns false and leaves a
        /// message in statusMessage. szDomainName is used only in the first WriteLog call. msOnline
        /// only affects the non-MFA connection.
        /// </summary>
        public bool MigrationEndpoint(string szBatchName, string szDomainName, BatchParameters batchParameters = null, bool msOnline = false, bool mfaEnabled = false)
        {
            bool success = false;
            // statusMessage is a shared field, so it is reset here to keep text from an earlier
            // call from surviving a successful run, which never sets it.
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                bool connected;

                // The MFA runspace is opened without msOnline, so that flag has no effect when
                // mfaEnabled is true.
                if (!mfaEnabled)
                    connected = OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline);
                else
                    connected = OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues));

                // The credential and command are built only after a connection exists; otherwise
                // the runspace's own error text is reported instead.
                if (connected)
                {
                    // The credential belongs to the opposite side from the runspace: the
                    // connection uses target settings, while the credential and host name sent in
                    // the command come from source settings.
                    SecureString passwordString = (SecureString)ToSecureString(GetSourceExchangeAdminPwd(registryValues));
                    PSCredential remoteCredential = new PSCredential((string)GetSourceExchangeAdmin(registryValues), passwordString);

                    // Parameters are added in a fixed order to the Command's parameter collection.
                    // Both values the command needs from the other side are passed here: the host
                    // name at 35 and the credential at 36.
                    Command endpointCommand = new Command(GetResourceString(19448));
                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(1634), szBatchName);
                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19494), null);
                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19534), GetSourceHostName(registryValues));
                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19562), remoteCredential);

                    // With no batchParameters, the two tuning parameters are left off entirely
                    // rather than sent with default values.
                    if (batchParameters != null)
                    {
                        AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19588), GetIncrementalSyncs(batchParameters));
                        AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19650), GetMaxMigrations(batchParameters));
                    }

                    // This parameter is added with a null value, as the one at 34 is.
                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19700), null);
                    // Any exception thrown while running the command is handled by the catch below
                    // rather than by the result checks.
                    ICollection<PSObject> endpointResults = RunCommand(endpointCommand);

                    // The attempt is logged before its result is checked, so each run writes an
                    // Information entry however it turns out.
                    if (logger != null)
                        WriteLog(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatTwoValues(GetResourceString(19736), szBatchName, GetSourceHostName(registryValues)), Logging.resType.Information);

                    // A null result and an empty collection are treated as different failures and
                    // get different messages. For example, one returned object gives a count of 1,
                    // takes the success branch, and logs "1"; zero objects falls to the else
                    // branch and returns false.
                    if (endpointResults == null)
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(19900), szBatchName);

                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4608));
                    }
                    else if (GetResultCount(endpointResults) > 0)
                    {
                        if (logger != null)
                            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatTwoValues(GetResourceString(19176), szBatchName, GetResultCount(endpointResults).ToString()), Logging.resType.Success);

                        // This is the only place in this method where success becomes true.
                        success = true;
                    }
                    else
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(19800), szBatchName);

                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4514));
                    }
                }
                else
                {
                    // GetErrorMessage reads from powerShellEngine, the shared engine the runspace
                    // call used, so it reports why the connection attempt failed.
                    success = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);

                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                // Catching Exception covers failures from opening the runspace, converting the
                // password and running the command alike, so the caller gets false instead of an
                // exception.
                success = false;
                statusMessage = (string)GetExceptionMessage(ex);

                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Exception, statusMessage);
            }

            // This runs after the try or catch finishes on every path that reaches it, so the
            // logger is closed whatever the outcome.
            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>
        /// Same flow as MigrationEndpoint with the two sides swapped: the runspace opens to the
        /// source Exchange as the source admin, and the command carries the target host name and
        /// target admin credential. Returns true only when the command yields at least one object.
        /// </summary>
        public bool MigrationEndpointEx(string szBatchName, string szDomainName, BatchParameters batchParameters = null, bool msOnline = false, bool mfaEnabled = false)
        {
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                bool connected;

                if (!mfaEnabled)
                    connected = OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), msOnline);
                else
                    connected = OpenMfaRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues));

                if (connected)
                {
                    // The target admin password becomes the SecureString the command sends, while
                    // the source admin account is used to connect.
                    SecureString passwordString = (SecureString)ToSecureString(GetTargetExchangeAdminPwd(registryValues));
                    PSCredential remoteCredential = new PSCredential((string)GetTargetExchangeAdmin(registryValues), passwordString);

                    Command endpointCommand = new Command(GetResourceString(19448));
                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(1634), szBatchName);
                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19494), null);
                    // The target host name is both sent in the command and used in the Information
                    // log entry below.
                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19534), GetTargetHostName(registryValues));
                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19562), remoteCredential);

                    if (batchParameters != null)
                    {
                        AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19588), GetIncrementalSyncs(batchParameters));
                        AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19650), GetMaxMigrations(batchParameters));
                    }

                    AddCommandParameter(GetCommandParameters(endpointCommand), GetResourceString(19700), null);
                    ICollection<PSObject> endpointResults = RunCommand(endpointCommand);

                    if (logger != null)
                        WriteLog(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatTwoValues(GetResourceString(19736), szBatchName, GetTargetHostName(registryValues)), Logging.resType.Information);

                    // The same three-way check as MigrationEndpoint: a null result and an empty
                    // result each set statusMessage and return false.
                    if (endpointResults == null)
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(19900), szBatchName);

                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4608));
                    }
                    else if (GetResultCount(endpointResults) > 0)
                    {
                        if (logger != null)
                            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatTwoValues(GetResourceString(19176), szBatchName, GetResultCount(endpointResults).ToString()), Logging.resType.Success);

                        success = true;
                    }
                    else
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(19800), szBatchName);

                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4514));
                    }
                }
                else
                {
                    // When the connection fails, the log names the source Exchange, because that
                    // is the server this method tried to reach.
                    success = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);

                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                success = false;
                statusMessage = (string)GetExceptionMessage(ex);

                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(19448), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Exception, statusMessage);
            }

            // The logger is closed after the try or catch, as in the other two methods.
            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>
        /// Runs the command named by resource string 19976 against the batch on the target
        /// Exchange. Unlike the endpoint methods, an empty result still returns true, so false
        /// means a null result, a failed connection or an exception.
        /// </summary>
        public bool StartBatch(string szBatchName, string szDomainName, bool msOnline = false, bool mfaEnabled = false)
        {
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                bool connected;

                // This connects to the target side as MigrationEndpoint does. No cross-side
                // credential is built, because this command takes only the batch name and one
                // boolean.
                if (!mfaEnabled)
                    connected = OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline);
                else
                    connected = OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues));

                if (connected)
                {
                    Command psCommand = new Command(GetResourceString(19976));
                    AddCommandParameter(GetCommandParameters(psCommand), GetResourceString(4382), szBatchName);
                    // The second parameter is given the literal value false.
                    AddCommandParameter(GetCommandParameters(psCommand), GetResourceString(6574), false);

                    ICollection<PSObject> psObject = RunCommand(psCommand);

                    if (logger != null)
                        WriteLog(logger, Logging.actType.SystemOps, GetResourceString(19976), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information);

                    // A null result is the only command outcome that returns false here.
                    if (psObject == null)
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(20118), szBatchName);

                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(19976), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4608));
                    }
                    else if (GetResultCount(psObject) > 0)
                    {
                        // One or more returned objects is logged as Success along with the count,
                        // e.g. "2" for two objects.
                        if (logger != null)
                            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(19976), FormatTwoValues(GetResourceString(19176), szBatchName, GetResultCount(psObject).ToString()), Logging.resType.Success);

                        success = true;
                    }
                    else
                    {
                        // An empty result sets statusMessage and logs Information with resource
                        // message 4514, yet success is still set to true below. Callers therefore
                        // can't rely on an empty statusMessage to mean the run succeeded.
                        statusMessage = (string)FormatOneValue(GetResourceString(20020), szBatchName);

                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(19976), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4514));

                        success = true;
                    }
                }
                else
                {
                    // When the connection fails, the target Exchange is logged along with the
                    // engine's error text, and false is returned.
                    success = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);

                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from RunCommand, gives false with the exception's
                // message in statusMessage.
                success = false;
                statusMessage = (string)GetExceptionMessage(ex);

                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(19976), FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            // The value returned is whatever the last branch taken set, or false if no branch
            // changed it.
            return success;
        }
    }
}
