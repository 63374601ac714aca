/*
 * Builds and runs an Exchange New-MoveRequest cmdlet for one mailbox over a remote PowerShell
 * runspace. It reports the outcome through the bool return value, the shared statusMessage field
 * and the optional logger. A runspace is first opened with source credentials read from
 * registryValues. Parameters are then added according to the source and target server types, the
 * simulate flag and the optional MoveParameters, and the command runs once through RunCommand. The
 * logger is closed after the try block whether or not an exception was caught, so later use of it
 * needs it opened again.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Remoting;
using System.Management.Automation.Runspaces;
using System.Security.Principal;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        /// <summary>
        /// To move a mailbox to another domain and/or database
        /// </summary>
        /// <param name="szMailbox">Which Mailbox to move</param>
        /// <param name="szDomainName">Domain name of the move, passed to the log</param>
        /// <param name="targetMailboxDatabase">What database to place new mailbox</param>
        /// <param name="targetDeliveryDomain">The delivery domain to move this mailbox to - i.e. @domain.com</param>
        /// <param name="sourceHostName">Where the mailbox currently resides, i.e. where is exchange to connect to</param>
        /// <param name="domainController">A domain controller on site with targetMailboxDatabase</param>
        /// <param name="moveParameters">Optional move settings such as item limits, priority, archive database and start time</param>
        /// <param name="bSimulate">To simulate the run only</param>
        /// <param name="msOnline">If we are connecting to MSO(365) to move this mailbox</param>
        /// <param name="mfaEnabled">If we have MFA to log into MSO(365)</param>
        public bool MoveMailboxEx(string szMailbox, string szDomainName, string targetMailboxDatabase, string targetDeliveryDomain, string sourceHostName, string domainController, MoveParameters moveParameters, bool bSimulate, bool msOnline, bool mfaEnabled)
        {
            // Becomes true only when the cmdlet returns at least one object; every other branch
            // leaves it false.
            bool m_bRet = false;
            // Cleared so that a message from an earlier call does not survive; a successful move
            // leaves it empty.
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // With mfaEnabled false, the regular runspace is opened and msOnline is passed on
                // to it; with mfaEnabled true, OpenMfaRemoteRunspace is used and msOnline is not
                // passed. Both use the source admin name, password and host from registryValues. A
                // false result skips the command and falls to the else branch, which reads the
                // engine's error.
                if ((mfaEnabled == false ? OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), msOnline) : OpenMfaRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues))))
                {
                    // PSCredential takes a SecureString, so the target admin password is converted
                    // first.
                    System.Security.SecureString secureStringPasword = (System.Security.SecureString)ToSecureString(GetTargetExchangeAdminPwd(registryValues));


                    // This target-side credential goes into the Credential parameter below, while
                    // the runspace itself was opened with the source credentials.
                    System.Management.Automation.PSCredential psCredential = new PSCredential((string)GetTargetExchangeAdmin(registryValues), secureStringPasword);

                    Command psCommand;

                    // Parameters are only collected here; nothing reaches Exchange until
                    // RunCommand.
                    psCommand = new Command("New-MoveRequest");
                    psCommand.Parameters.Add("Identity", szMailbox);

                    // Source server type 0 or 1 each adds a different switch, given as a null
                    // value; any other type adds neither.
                    if (GetSourceServerType(registryValues) == 0)
                    {
                        psCommand.Parameters.Add(GetResourceString(17354), null);
                    }
                    else if (GetSourceServerType(registryValues) == 1)
                    {
                        psCommand.Parameters.Add(GetResourceString(17370), null);
                    }

                    // A database parameter is added only when the target type is 0, and its name
                    // depends on the source type. Otherwise targetMailboxDatabase appears only in
                    // the log entry.
                    if (GetTargetServerType(registryValues) == 0)
                    {
                        if (GetSourceServerType(registryValues) == 0)
                        {
                            psCommand.Parameters.Add("TargetDatabase", targetMailboxDatabase);
                        }
                        else if (GetSourceServerType(registryValues) == 1)
                        {
                            psCommand.Parameters.Add(GetResourceString(17422), targetMailboxDatabase);
                        }
                    }

                    psCommand.Parameters.Add(GetResourceString(17466), GetTargetDomainController(registryValues));
                    psCommand.Parameters.Add("Credential", psCredential);
                    psCommand.Parameters.Add("TargetDeliveryDomain", targetDeliveryDomain);
                    psCommand.Parameters.Add("SourceForestGlobalCatalog", sourceHostName);

                    // The domainController argument reaches the cmdlet only when both server types
                    // are 0; otherwise it is used only in the log.
                    if (GetTargetServerType(registryValues) == 0 && GetSourceServerType(registryValues) == 0)
                    {
                        psCommand.Parameters.Add("domainController", domainController);
                    }

                    if (bSimulate == true)
                    {
                        psCommand.Parameters.Add(GetResourceString(17620), null);
                    }

                    // A null moveParameters skips every optional setting below.
                    if (moveParameters != null)
                    {
                        // Records whether AcceptLargeDataLoss was already added, so the large-item
                        // branch adds it at most once.
                        bool acceptLargeDataLoss = false;

                        // A value matching the resource text (compared in lower case) or a number
                        // of 51 or more also needs AcceptLargeDataLoss. For example, "60" adds
                        // both parameters, "10" adds only BadItemLimit, and a value that converts
                        // to 0 adds nothing.
                        if (AreStringsEqual(ToLowerText(GetBadItemLimit(moveParameters)), GetResourceString(17636)) || StringToInt(GetBadItemLimit(moveParameters)) >= 51)
                        {
                            psCommand.Parameters.Add("BadItemLimit", GetBadItemLimit(moveParameters));
                            psCommand.Parameters.Add("AcceptLargeDataLoss", true);
                            acceptLargeDataLoss = true;
                        }
                        else if (StringToInt(GetBadItemLimit(moveParameters)) > 0)
                        {
                            psCommand.Parameters.Add("BadItemLimit", GetBadItemLimit(moveParameters));
                        }

                        // AllowLargeItems takes precedence, and LargeItemLimit is then ignored.
                        // When the target type is not 0, neither the switch nor a limit is added.
                        if (GetAllowLargeItems(moveParameters))
                        {
                            if (GetTargetServerType(registryValues) == 0)
                            {
                                psCommand.Parameters.Add(GetResourceString(17728), null);
                            }
                        }
                        else if (AreStringsEqual(ToLowerText(GetLargeItemLimit(moveParameters)), GetResourceString(17636)) || StringToInt(GetLargeItemLimit(moveParameters)) >= 51)
                        {
                            // The large-item limit uses the same rule as the bad-item limit: 51 or
                            // more, or the matching text, needs AcceptLargeDataLoss.
                            psCommand.Parameters.Add("LargeItemLimit", GetLargeItemLimit(moveParameters));
                            // Skipped when the bad-item branch already added AcceptLargeDataLoss.
                            if (!acceptLargeDataLoss)
                            {
                                psCommand.Parameters.Add("AcceptLargeDataLoss", true);
                            }
                        }
                        else if (StringToInt(GetLargeItemLimit(moveParameters)) > 0)
                        {
                            psCommand.Parameters.Add("LargeItemLimit", GetLargeItemLimit(moveParameters));
                        }

                        // Added only when both server types are 0, like domainController above.
                        if (GetTargetServerType(registryValues) == 0 && GetSourceServerType(registryValues) == 0)
                        {
                            psCommand.Parameters.Add(GetResourceString(17794), GetPriority(moveParameters));
                        }

                        if (GetForceOffline(moveParameters))
                        {
                            psCommand.Parameters.Add(GetResourceString(17814), null);
                        }

                        // Needs a non-empty archive database that differs, ignoring case, from a
                        // resource-table value, and target type 0. The parameter name then depends
                        // on the source type.
                        if (StringNotEquals(GetArchiveDatabase(moveParameters), "") && StringNotEquals(ToLowerText(GetArchiveDatabase(moveParameters)), ToLowerCase(GetResourceString(17842))) && GetTargetServerType(registryValues) == 0)
                        {
                            if (GetSourceServerType(registryValues) == 0)
                            {
                                psCommand.Parameters.Add(GetResourceString(17908), GetArchiveDatabase(moveParameters));
                            }
                            else if (GetSourceServerType(registryValues) == 1)
                            {
                                psCommand.Parameters.Add(GetResourceString(17954), GetArchiveDatabase(moveParameters));
                            }
                        }

                        // The bounds check keeps DateTime.MinValue and DateTime.MaxValue, the
                        // values an unset date holds, out of the command.
                        if (IsAfter(GetStartAfter(moveParameters), DateTime.MinValue) && IsBefore(GetStartAfter(moveParameters), DateTime.MaxValue))
                        {
                            psCommand.Parameters.Add("StartAfter", GetStartAfter(moveParameters));
                        }

                        if (IsAfter(GetCompleteAfter(moveParameters), DateTime.MinValue) && IsBefore(GetCompleteAfter(moveParameters), DateTime.MaxValue))
                        {
                            // A completion time adds two resource-named parameters set to false
                            // alongside the date parameter.
                            psCommand.Parameters.Add(GetResourceString(16630), false);
                            psCommand.Parameters.Add(GetResourceString(16686), false);
                            psCommand.Parameters.Add(GetResourceString(16724), GetCompleteAfter(moveParameters));
                        }
                    }

                    // A null result is handled below as a failure; an empty collection gets a
                    // separate status message.
                    ICollection<PSObject> psResults = RunCommand(psCommand);

                    // Logged before the result is examined, so every run that gets this far
                    // records its full argument list, including the source DC from registryValues.
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "New-MoveRequest", (string)FormatWithArray(GetResourceString(18036), new object[] { szMailbox, targetMailboxDatabase, GetSourceDC(registryValues), targetDeliveryDomain, sourceHostName, domainController, bSimulate.ToString() }), Logging.resType.Information);
                    }

                    if (psResults != null)     /// Success
                    {
                        // Only a non-empty result counts as success and sets the return value to
                        // true.
                        if (psResults.Count > 0)
                        {
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, "New-MoveRequest", (string)FormatTwoValues(GetResourceString(15974), szMailbox, psResults.Count.ToString()), Logging.resType.Success);
                            }
                            m_bRet = true;
                        }
                        else
                        {
                            // The message text depends on simulate mode, and the method still
                            // returns false. An empty simulated run is therefore reported as not
                            // successful to the caller.
                            if (bSimulate == true)
                            {
                                statusMessage = (string)FormatOneValue(GetResourceString(18434), szMailbox);
                            }
                            else
                            {
                                statusMessage = (string)FormatOneValue(GetResourceString(18520), szMailbox);
                            }

                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, "New-MoveRequest", "Moving mailbox: " + szMailbox, Logging.resType.Information, bSimulate ? "SIMULATE" : "LIVE");
                            }
                        }
                    }
                    else
                    {
                        // A null result from RunCommand gets its own status message and log entry.
                        statusMessage = (string)FormatOneValue(GetResourceString(18642), szMailbox);
                        if (logger != null)
                        {
                            logger.Log(Logging.actType.SystemOps, "New-MoveRequest", "Moving mailbox: " + szMailbox, Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    // The runspace could not be opened, so the engine's error text becomes the
                    // status message.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, GetResourceString(4620), (string)GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Forced to false even if it was set before the exception was thrown.
                m_bRet = false;
                statusMessage = ex.Message;                
                if (logger != null)
                {
                    logger.Log(Logging.actType.SystemOps, "New-MoveRequest", "Moving mailbox: " + szMailbox, Logging.resType.Exception, statusMessage);
                }
            }

            if (logger != null)
            {
                // Closing here ends this logger's use for the call; a caller reusing the same
                // logger must reopen it.
                logger.Close();
            }           

            return m_bRet;
        }

    }
}
