/*
 * Builds and runs one remote PowerShell command for a single mailbox, returning true only when the
 * command yields at least one result object. It first opens a remote runspace with the target
 * admin credentials. It then creates the command and adds parameters chosen by the source and
 * target server types in registryValues and by the optional MoveParameters. Next it runs the
 * command, logs the outcome and sets the shared statusMessage field. The log is closed on each
 * exit path, so the logger is used for only one call.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Security;
using System.Management.Automation;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        /// <summary>
        /// Returns false and leaves the reason in statusMessage when the runspace cannot be opened,
        /// when the command returns null or no objects, or when an exception is thrown. When
        /// bSimulate is true, an empty result still counts as a failure.
        /// </summary>
        public bool MoveMailbox(string szMailbox, string szDomainName, string targetMailboxDatabase,
            string targetDeliveryDomain, string sourceHostName, string domainController, MoveParameters moveParameters = null, bool bSimulate = false, bool msOnline = false)
        {
            bool boolRes = false;
            // Cleared on entry so a message from an earlier call does not remain; on success it
            // stays empty.
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // The runspace uses the target admin account, while the source admin account is
                // passed to the command only as a credential parameter.
                if (OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues),
                                       (string)GetTargetExchangeAdminPwd(registryValues),
                                       (string)GetTargetExchange(registryValues), msOnline))
                {
                    SecureString securePwd = (SecureString)ToSecureString(GetSourceExchangeAdminPwd(registryValues));
                    PSCredential credential = new PSCredential((string)GetSourceExchangeAdmin(registryValues), securePwd);

                    // Parameters are added to the collection taken from this command, so they must
                    // all be in place before RunCommand below.
                    Command newMoveRequest = new Command(GetResourceString(17320));
                    object parameters = GetCommandParameters(newMoveRequest);
                    AddCommandParameter(parameters, GetResourceString(4382), szMailbox);

                    // Source type 0 or 1 adds one of two valueless switches; any other value adds
                    // neither.
                    if (GetSourceServerType(registryValues) == 0)
                        AddCommandParameter(parameters, GetResourceString(17354), null);
                    else if (GetSourceServerType(registryValues) == 1)
                        AddCommandParameter(parameters, GetResourceString(17370), null);

                    // The target database is passed only for target type 0, under a name that
                    // depends on the source type, but the log entry below still includes it.
                    if (GetTargetServerType(registryValues) == 0)
                    {
                        if (GetSourceServerType(registryValues) == 0)
                            AddCommandParameter(parameters, GetResourceString(17390), targetMailboxDatabase);
                        else if (GetSourceServerType(registryValues) == 1)
                            AddCommandParameter(parameters, GetResourceString(17422), targetMailboxDatabase);
                    }

                    AddCommandParameter(parameters, GetResourceString(17466), GetSourceDC(registryValues));
                    AddCommandParameter(parameters, GetResourceString(17508), credential);
                    AddCommandParameter(parameters, GetResourceString(17544), targetDeliveryDomain);
                    AddCommandParameter(parameters, GetResourceString(17588), sourceHostName);
                    // The domain controller is sent only for target type 0.
                    if (GetTargetServerType(registryValues) == 0)
                        AddCommandParameter(parameters, GetResourceString(6526), domainController);

                    if (bSimulate)
                        AddCommandParameter(parameters, GetResourceString(17620), null);

                    if (moveParameters != null)
                    {
                        // Tracks whether the boolean true parameter has already been added, so the
                        // large-item branch does not add it a second time.
                        bool bDataLossAccepted = false;
                        // A limit that matches the resource word after lowering, or that converts
                        // to 51 or more, is passed along with the true flag. For example, "60"
                        // adds both, "10" adds only the limit, and a value converting to 0 or less
                        // adds nothing.
                        if (AreStringsEqual(ToLowerText(GetBadItemLimit(moveParameters)), GetResourceString(17636)) ||
                            StringToInt(GetBadItemLimit(moveParameters)) >= 51)
                        {
                            AddCommandParameter(parameters, GetResourceString(17658), GetBadItemLimit(moveParameters));
                            AddCommandParameter(parameters, GetResourceString(17686), true);
                            bDataLossAccepted = true;
                        }
                        else if (StringToInt(GetBadItemLimit(moveParameters)) > 0)
                        {
                            AddCommandParameter(parameters, GetResourceString(17658), GetBadItemLimit(moveParameters));
                        }

                        // Allowing large items takes precedence over the large item limit, which
                        // is then ignored. The switch itself is added only for target type 0.
                        if (GetAllowLargeItems(moveParameters))
                        {
                            if (GetTargetServerType(registryValues) == 0)
                                AddCommandParameter(parameters, GetResourceString(17728), null);
                        }
                        else if (AreStringsEqual(ToLowerText(GetLargeItemLimit(moveParameters)), GetResourceString(17636)) ||
                                 StringToInt(GetLargeItemLimit(moveParameters)) >= 51)
                        {
                            AddCommandParameter(parameters, GetResourceString(17762), GetLargeItemLimit(moveParameters));
                            if (!bDataLossAccepted)
                                AddCommandParameter(parameters, GetResourceString(17686), true);
                        }
                        else if (StringToInt(GetLargeItemLimit(moveParameters)) > 0)
                        {
                            AddCommandParameter(parameters, GetResourceString(17762), GetLargeItemLimit(moveParameters));
                        }

                        // Priority is sent only for target type 0.
                        if (GetTargetServerType(registryValues) == 0)
                            AddCommandParameter(parameters, GetResourceString(17794), GetPriority(moveParameters));

                        if (GetForceOffline(moveParameters))
                            AddCommandParameter(parameters, GetResourceString(17814), null);

                        // An archive database is passed only when it is non-empty, differs from
                        // the resource word after lowering, and the target type is 0. Its
                        // parameter name depends on the source type.
                        if (StringNotEquals(GetArchiveDatabase(moveParameters), "") &&
                            StringNotEquals(ToLowerText(GetArchiveDatabase(moveParameters)), ToLowerCase(GetResourceString(17842))) &&
                            GetTargetServerType(registryValues) == 0)
                        {
                            if (GetSourceServerType(registryValues) == 0)
                                AddCommandParameter(parameters, GetResourceString(17908), GetArchiveDatabase(moveParameters));
                            else if (GetSourceServerType(registryValues) == 1)
                                AddCommandParameter(parameters, GetResourceString(17954), GetArchiveDatabase(moveParameters));
                        }

                        // Only a date strictly between DateTime.MinValue and DateTime.MaxValue is
                        // passed, so an unset default date is not sent.
                        if (IsAfter(GetStartAfter(moveParameters), DateTime.MinValue) &&
                            IsBefore(GetStartAfter(moveParameters), DateTime.MaxValue))
                        {
                            AddCommandParameter(parameters, GetResourceString(18012), GetStartAfter(moveParameters));
                        }

                        if (IsAfter(GetCompleteAfter(moveParameters), DateTime.MinValue) &&
                            IsBefore(GetCompleteAfter(moveParameters), DateTime.MaxValue))
                        {
                            AddCommandParameter(parameters, GetResourceString(16724), GetCompleteAfter(moveParameters));
                        }
                    }

                    // Runs the command in the runspace opened above.
                    ICollection<PSObject> invokeResult = RunCommand(newMoveRequest);

                    // The logged summary lists every input argument, including those skipped for
                    // the current server types.
                    if (logger != null)
                    {
                        WriteLog(logger, Logging.actType.SystemOps, GetResourceString(17320),
                            FormatWithArray(GetResourceString(18036), new object[] { szMailbox, targetMailboxDatabase, GetSourceDC(registryValues), targetDeliveryDomain, sourceHostName, domainController, bSimulate.ToString() }),
                            Logging.resType.Information);
                    }

                    // A null result is reported as a failure, and boolRes stays false.
                    if (invokeResult == null)
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(18642), szMailbox);
                        if (logger != null)
                        {
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(17320), FormatOneValue(GetResourceString(7702), szMailbox),
                                Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                    else if (GetResultCount(invokeResult) > 0)
                    {
                        if (logger != null)
                        {
                            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(17320),
                                FormatTwoValues(GetResourceString(15974), szMailbox, GetResultCount(invokeResult).ToString()), Logging.resType.Success);
                        }
                        boolRes = true;
                    }
                    else
                    {
                        // An empty result is a failure, and the message text differs between a
                        // simulated run and a real one.
                        if (bSimulate)
                            statusMessage = (string)FormatOneValue(GetResourceString(18434), szMailbox);
                        else
                            statusMessage = (string)FormatOneValue(GetResourceString(18520), szMailbox);

                        if (logger != null)
                        {
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(17320), FormatOneValue(GetResourceString(7702), szMailbox),
                                Logging.resType.Information, bSimulate ? GetResourceString(18608) : GetResourceString(4514));
                        }
                    }
                }
                else
                {
                    boolRes = false;
                    // The error comes from the PowerShell engine because the runspace could not be
                    // opened, and it is logged against the target server value.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                    {
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues),
                            Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                boolRes = false;
                // Any exception while building or running the command ends here, and its message
                // becomes the status.
                statusMessage = (string)GetExceptionMessage(exception);
                if (logger != null)
                {
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(17320), FormatOneValue(GetResourceString(7702), szMailbox),
                        Logging.resType.Exception, statusMessage);
                }
            }

            // Runs after both the success path and the failure paths, so each call leaves the
            // logger closed.
            if (logger != null)
                CloseLog(logger);

            return boolRes;
        }
    }
}
