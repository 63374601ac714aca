/*
 * Wraps three Exchange move-request cmdlets (Set-MoveRequest, Resume-MoveRequest and
 * Suspend-MoveRequest) as methods with the same shape. Each opens a remote PowerShell runspace to
 * the source server, builds one Command for a mailbox identity, runs it through RunCommand and
 * reports the outcome. Each method first clears the shared statusMessage field and then leaves its
 * failure text there, so a caller reads statusMessage after a false return. Only a result with at
 * least one object gives true; a null or empty result, a failed connection or any exception gives
 * false. In every case the logger is closed in finally when one is set.
 */
using System;
using System.Management.Automation.Runspaces;
using System.Collections.Generic;
using System.Management.Automation;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        /// <summary>
        /// This function initiates the synchronization process between the source and sources mailboxes utilizing the Exchange power shell command Set-MoveRequest
        /// </summary>
        public bool SetMoveRequest(string szMailbox, string szDomainName, DateTime completeAfter, bool mfaEnabled)
        {
            // Stays false unless the cmdlet returns at least one object; every failure path,
            // including the catch, leaves or sets it false.
            bool ret = false;
            Command move_request;
            ICollection<PSObject> data_returned;
            try
            {
                // statusMessage is instance state shared by all three methods, so it is cleared
                // first; on success it stays empty.
                statusMessage = string.Empty;
                // The domain name goes to WriteLog before the connection is opened; the logging
                // calls that follow use the logger field instead.
                WriteLog(szDomainName);
                // MFA chooses the connection path: an MFA session goes through OpenRemoteRunspace
                // with its last flag set to true, otherwise the three-argument OpenRemoteRunspace is used. Both
                // read the same stored admin name, password and source server from registryValues,
                // so a false result from either ends up in the else branch with the engine's error
                // text.
                if (mfaEnabled ? OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), true) : OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues)))
                {
                    // The cmdlet is built by name and its parameters are added one by one;
                    // Identity is the mailbox string as given, with no check here for null or
                    // empty.
                    move_request = new System.Management.Automation.Runspaces.Command("Set-MoveRequest");
                    move_request.Parameters.Add("Identity", szMailbox);
                    // Both ends of the DateTime range count as no date. A caller passing
                    // default(DateTime), which equals DateTime.MinValue, skips this block, and the
                    // command gets neither CompleteAfter nor the two resource-named parameters
                    // that go with it. A value such as tomorrow at 22:00 lies inside the range, so
                    // all three are added.
                    if (completeAfter > DateTime.MinValue && completeAfter < DateTime.MaxValue)
                    {
                        // These two parameter names come from the resource table and are set to
                        // false; they are only added together with CompleteAfter.
                        move_request.Parameters.Add(GetResourceString(16630), false);
                        move_request.Parameters.Add(GetResourceString(16686), false);
                        move_request.Parameters.Add("CompleteAfter", completeAfter);
                    }
                    // This resource-named parameter is added with false on every call, dated or
                    // not, and the resume and suspend commands add it too.
                    move_request.Parameters.Add(GetResourceString(6574), false);
                    // RunCommand runs the Command in the runspace just opened; whether its result
                    // is null, empty or holds objects decides the outcome below.
                    data_returned = RunCommand(move_request);
                    if (logger != null)
                    {
                        // This is logged before the result is checked, so an Information entry
                        // exists for every command that ran, whatever its outcome.
                        WriteLog(logger, Logging.actType.SystemOps, move_request.CommandText, "Mailbox: " + szMailbox, Logging.resType.Information);
                    }
                    if (data_returned != null)
                    {
                        // Only a non-empty result counts as success, and the count is logged with
                        // the mailbox; for example, one returned object logs 1.
                        if (data_returned.Count > 0)
                        {
                            if (logger != null)
                            {
                                WriteLog(logger, Logging.actType.SystemOps, move_request.CommandText,
                                    FormatTwoValues(GetResourceString(15974), szMailbox, data_returned.Count.ToString()), Logging.resType.Success);
                            }
                            ret = true;
                        }
                        else
                        {
                            // Unlike the other failure texts in this file, this one is a literal
                            // rather than a resource string, but it too ends with the mailbox.
                            statusMessage = "Failed move request for mailbox: " + szMailbox;
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, move_request.CommandText, "Mailbox: " + szMailbox, Logging.resType.Information, GetResourceString(4514));
                            }
                        }
                    }
                    else
                    {
                        // A null collection is told apart from an empty one: it gets its own
                        // resource-prefixed status and a different resource detail in the log
                        // entry.
                        statusMessage = GetResourceString(16842) + szMailbox;
                        if (logger != null)
                        {
                            logger.Log(Logging.actType.SystemOps, move_request.CommandText, "Mailbox: " + szMailbox, Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    ret = false;
                    // When the runspace could not be opened, the failure text is read from
                    // powerShellEngine, and the log entry names the source server rather than the
                    // mailbox.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "Error getting MoveRequest information", 
                            (string)GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                ret = false;
                // Any exception lands here, whether it comes from opening the runspace, building
                // the command or running it; the exception text replaces whatever status was set.
                statusMessage = (string)GetExceptionMessage(ex);
                if (logger != null)
                {
                    // The cmdlet name is written as a literal because move_request may not have
                    // been assigned yet when the exception was thrown.
                    logger.Log(Logging.actType.SystemOps, "Set-MoveRequest", "Mailbox: " + szMailbox, Logging.resType.Exception, statusMessage);
                }
            }
            finally
            {
                if (logger != null)
                {
                    // The finally block closes the logger on every path, including after an
                    // exception.
                    CloseLog(logger);
                }
            }
            return ret;
        }

        /// <summary>
        /// This function resumes the synchronization process between the source and sources mailboxes utilizing the Exchange power shell command Resume-MoveRequest
        /// </summary>
        public bool ResumeMoveRequest(string szMailbox, string szDomainName, bool mfaEnabled)
        {
            // This follows the same steps as SetMoveRequest without any completion date: connect,
            // build Resume-MoveRequest for the mailbox, run it, and count one or more returned
            // objects as success.
            bool ret = false;
            Command move_request;
            ICollection<PSObject> data_returned;
            try
            {
                statusMessage = string.Empty;
                WriteLog(szDomainName);
                // The MFA flag chooses between the two OpenRemoteRunspace overloads, with the same
                // stored credentials and server as in SetMoveRequest.
                if (mfaEnabled ? OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), true) : OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues)))
                {
                    move_request = new System.Management.Automation.Runspaces.Command("Resume-MoveRequest");
                    move_request.Parameters.Add("Identity", szMailbox);
                    // The same resource-named parameter set to false as in the other two commands;
                    // it is the only parameter besides Identity.
                    move_request.Parameters.Add(GetResourceString(6574), false);
                    data_returned = RunCommand(move_request);
                    if (logger != null)
                    {
                        WriteLog(logger, Logging.actType.SystemOps, move_request.CommandText, "Mailbox: " + szMailbox, Logging.resType.Information);
                    }
                    if (data_returned != null)
                    {
                        if (data_returned.Count > 0)
                        {
                            if (logger != null)
                            {
                                WriteLog(logger, Logging.actType.SystemOps, move_request.CommandText,
                                    FormatTwoValues(GetResourceString(15974), szMailbox, data_returned.Count.ToString()), Logging.resType.Success);
                            }
                            ret = true;
                        }
                        else
                        {
                            // On an empty result, the status is a resume-specific resource prefix
                            // followed by the mailbox identity as passed in.
                            statusMessage = GetResourceString(16946) + szMailbox;
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, move_request.CommandText, "Mailbox: " + szMailbox, Logging.resType.Information, GetResourceString(4514));
                            }
                        }
                    }
                    else
                    {
                        // A null result gets a different resume-specific prefix, so a caller can
                        // tell the two failures apart from statusMessage alone.
                        statusMessage = GetResourceString(17040) + szMailbox;
                        if (logger != null)
                        {
                            logger.Log(Logging.actType.SystemOps, move_request.CommandText, "Mailbox: " + szMailbox, Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    ret = false;
                    // On a connection failure, the engine's error text becomes the status and the
                    // log names the source server.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "Error getting MoveRequest information", 
                            (string)GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                ret = false;
                // The exception message replaces any status set earlier in the try block.
                statusMessage = (string)GetExceptionMessage(ex);
                if (logger != null)
                {
                    logger.Log(Logging.actType.SystemOps, "Resume-MoveRequest", "Mailbox: " + szMailbox, Logging.resType.Exception, statusMessage);
                }
            }
            finally
            {
                if (logger != null)
                {
                    // The logger is closed here on every path, just as in SetMoveRequest.
                    CloseLog(logger);
                }
            }
            return ret;
        }


        /// <summary>
        /// This function suspends the synchronization process between the source and sources mailboxes utilizing the Exchange power shell command Suspend-MoveRequest
        /// </summary>
        public bool SuspendMoveRequest(string szMailbox, string szDomainName, bool mfaEnabled = false)
        {
            // mfaEnabled defaults to false here, unlike the other two methods, so a caller that
            // omits it always takes the three-argument OpenRemoteRunspace path.
            bool ret = false;
            Command move_request;
            ICollection<PSObject> data_returned;
            try
            {
                statusMessage = string.Empty;
                WriteLog(szDomainName);
                // This makes the same connection choice and uses the same stored source-server
                // settings as the other two methods.
                if (mfaEnabled ? OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), true) : OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues)))
                {
                    move_request = new System.Management.Automation.Runspaces.Command("Suspend-MoveRequest");
                    move_request.Parameters.Add("Identity", szMailbox);
                    // Apart from Identity, only this resource-named parameter is added, set to
                    // false as in the set and resume commands.
                    move_request.Parameters.Add(GetResourceString(6574), false);
                    data_returned = RunCommand(move_request);
                    if (logger != null)
                    {
                        WriteLog(logger, Logging.actType.SystemOps, move_request.CommandText, "Mailbox: " + szMailbox, Logging.resType.Information);
                    }
                    if (data_returned != null)
                    {
                        // As above, success needs at least one returned object; the count is
                        // logged with the mailbox.
                        if (data_returned.Count > 0)
                        {
                            if (logger != null)
                            {
                                WriteLog(logger, Logging.actType.SystemOps, move_request.CommandText,
                                    FormatTwoValues(GetResourceString(15974), szMailbox, data_returned.Count.ToString()), Logging.resType.Success);
                            }
                            ret = true;
                        }
                        else
                        {
                            // On an empty result, the status is a suspend-specific resource prefix
                            // plus the mailbox.
                            statusMessage = GetResourceString(17152) + szMailbox;
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, move_request.CommandText, "Mailbox: " + szMailbox, Logging.resType.Information, GetResourceString(4514));
                            }
                        }
                    }
                    else
                    {
                        // A null result gets its own suspend-specific prefix, distinct from the
                        // empty-result text.
                        statusMessage = GetResourceString(17248) + szMailbox;
                        if (logger != null)
                        {
                            logger.Log(Logging.actType.SystemOps, move_request.CommandText, "Mailbox: " + szMailbox, Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    ret = false;
                    // If the runspace did not open, the failure text comes from powerShellEngine.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "Error getting MoveRequest information", 
                            (string)GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                ret = false;
                statusMessage = (string)GetExceptionMessage(ex);
                if (logger != null)
                {
                    // The cmdlet name is a literal here because move_request may still be
                    // unassigned when an exception is thrown.
                    logger.Log(Logging.actType.SystemOps, "Suspend-MoveRequest", "Mailbox: " + szMailbox, Logging.resType.Exception, statusMessage);
                }
            }
            finally
            {
                if (logger != null)
                {
                    // The logger is closed on every path, including after an exception.
                    CloseLog(logger);
                }
            }
            return ret;
        }
    }
}
