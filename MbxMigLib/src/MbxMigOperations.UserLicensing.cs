/*
 * Runs Exchange management commands over a remote PowerShell runspace to set a user's usage
 * location, reset a password, set a default license, and list migration batches. Every method
 * follows the same path. It clears the shared statusMessage, writes a log entry, opens a
 * connection built from the target admin, password and server held in registryValues, and builds a
 * Command whose name and parameter names come from resource strings. It then runs the command and
 * turns the result into a Boolean. statusMessage and the logger are shared instance state, and the
 * logger is closed in every method's finally block, whatever the outcome.
 */
namespace MbxMigLib
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    // ***************
    // 
    // Class Name: MbxMigOperations
    // 
    // Purpose: Provides methods to manage mailboxes during the migration
    // process.
    // 
    // ***************
    public partial class MbxMigOperations
    {
        // ***************
        // 
        // Method Name: SetUsageLocation()
        // 
        // Purpose: Sets the 'UsageLocation' attribute in Exchange for the 
        // supplied user.
        // 
        // Returns: Boolean
        // 
        // ***************
        public bool SetUsageLocation(string szDomainName, string szMailbox, string szUsageLocation, bool msOnline = false, bool mfaEnabled = false)
        {
            // Starts as failure, so only a non-null command result flips it to true; a failed
            // connection or any exception returns false.
            bool bReturn = false;

            // Cleared first so that after the call statusMessage holds only this call's message,
            // and stays empty on success.
            this.statusMessage = string.Empty;

            // The domain name goes to the log before any connection is tried, so the entry exists
            // even when the connection fails.
            WriteLog(szDomainName);

            try
            {
                // When mfaEnabled is true the MFA runspace is opened with the three target
                // credentials; otherwise OpenRemoteRunspaceAndImport is used with both trailing
                // flags set to true. A false result from either goes to the connection-failed
                // branch.
                Command cpCommand;

                // ********************
                // Validate we have a
                // valid Exchange Online
                // Management connection.
                // ********************
                if (mfaEnabled ? OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues)) : OpenRemoteRunspaceAndImport((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), true, true))
                {
                    // The command name and both parameter names come from resource strings, so
                    // changing the cmdlet or its parameters means changing the resource table, not
                    // this code.
                    cpCommand = new Command(GetResourceString(7606));

                    // The mailbox is passed as given, with no check for null or empty, so any such
                    // value reaches the remote command unchanged.
                    AddCommandParameter(GetCommandParameters(cpCommand), GetResourceString(7634), szMailbox);
                    AddCommandParameter(GetCommandParameters(cpCommand), GetResourceString(7672), szUsageLocation);

                    // Any non-null result counts as success, even an empty collection; only a null
                    // result is treated as a failed run.
                    if (RunCommand(cpCommand) != null)
                    {
                        if (logger != null)
                        {
                            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(7606), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Success);
                        }

                        bReturn = true;
                    }
                    else
                    {
                        // The failure text is formatted from a resource string with an empty
                        // argument array, so it carries no mailbox or location detail.
                        this.statusMessage = (string)FormatWithArray(GetResourceString(7734), System.Array.Empty<object>());

                        if (logger != null)
                        {
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(7606), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    // ****
                    // Connection failed..
                    // ****
                    this.statusMessage = (string)GetErrorMessage(powerShellEngine);

                    // When the connection fails, the log records the target Exchange server rather
                    // than the mailbox, together with the engine's error text.
                    if (logger != null)
                    {
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, this.statusMessage);
                    }
                }
            }  // Try
            catch (Exception exEvent)
            {
                // Any exception from connecting, building or running the command ends up here, and
                // its message becomes statusMessage.
                this.statusMessage = (string)GetExceptionMessage(exEvent);

                if (logger != null)
                {
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(7606), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Exception, this.statusMessage);
                }
            }
            finally
            {
                // The logger is closed in finally, so it is closed once on success, on a failed
                // run, on a failed connection and after an exception.
                if (logger != null)
                {
                    CloseLog(logger);
                }
            }

            // True only when the command ran and returned a non-null result.
            return bReturn;
        }  // Function SetUsageLocation


        // ***************
        // 
        // Method Name: ResetPasswordEx()
        // 
        // Purpose: Resets a user's password via PowerShell.
        // 
        // Returns: Boolean
        // 
        // ***************
        /// <summary>
        /// Runs a PowerShell command to set's the specified user's password in
        /// Exchange.
        /// </summary>
        /// <param name = "szDomainName">AD provided Domain Name without the
        /// email extension, i.,e. 'domain_name'</param>
        /// <param name = "szMailbox">SAM Account Name for the user we're resetting
        /// password for.</param>
        /// <param name = "szMailboxPwd">Account password to set</param>
        /// <param name="bChangePasswordNextLogon">True to require a password change at next logon.</param>
        /// <returns>Boolean, True on success, False on error</returns>
        public bool ResetPasswordEx(string szDomainName, string szMailbox, string szMailboxPwd, bool bChangePasswordNextLogon)
        {
            // Follows the same success and failure rules as SetUsageLocation: false unless the
            // command returns a non-null result.
            bool bReturn = false;

            this.statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                // This method has no MFA option and always opens the runspace with
                // OpenRemoteRunspaceAndImport, so it cannot reach a tenant that needs the MFA
                // connection path.
                Command cpCommand;

                // ********************
                // Validate we have a
                // valid Exchange Online
                // Management connection.
                // ********************
                if (OpenRemoteRunspaceAndImport((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), true, true))
                {
                    cpCommand = new Command(GetResourceString(7784));

                    AddCommandParameter(GetCommandParameters(cpCommand), GetResourceString(7634), szMailbox);
                    AddCommandParameter(GetCommandParameters(cpCommand), GetResourceString(7828), szMailboxPwd);
                    // The flag is added as a Boolean value, not as text, so the remote command
                    // receives it as a bool parameter value.
                    AddCommandParameter(GetCommandParameters(cpCommand), GetResourceString(7854), bChangePasswordNextLogon);

                    // As in the other set methods, a non-null result means success whatever it
                    // contains.
                    if (RunCommand(cpCommand) != null)
                    {
                        if (logger != null)
                        {
                            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(7784), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Success);
                        }

                        bReturn = true;
                    }
                    else
                    {
                        // The resource string used for this message is different from the one used
                        // for the usage-location failure, so callers can tell the two apart.
                        this.statusMessage = (string)FormatWithArray(GetResourceString(7896), System.Array.Empty<object>());

                        if (logger != null)
                        {
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(7784), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    // ****
                    // Connection failed..
                    // ****
                    this.statusMessage = (string)GetErrorMessage(powerShellEngine);

                    if (logger != null)
                    {
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, this.statusMessage);
                    }
                }
            }  // Try
            catch (Exception exEvent)
            {
                // A failure to convert or pass the password parameter would also land here, and
                // the mailbox name is logged alongside the exception text.
                this.statusMessage = (string)GetExceptionMessage(exEvent);

                if (logger != null)
                {
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(7784), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Exception, this.statusMessage);
                }
            }  // Catch exEvent
            finally
            {
                // Closing in finally keeps the logger's lifetime to a single call, even when an
                // exception was thrown.
                if (logger != null)
                {
                    CloseLog(logger);
                }
            }

            return bReturn;
        }  // Function ResetPasswordEx


        // ***************
        // 
        // Method Name: SetUserDefaultLicense()
        // 
        // Purpose: Sets the default licensing attributes in Exchange for the 
        // supplied user.
        // 
        // Returns: Boolean
        // 
        // ***************
        public bool SetUserDefaultLicense(string szDomainName, string szMailbox, string szUserLicense, bool msOnline = false, bool mfaEnabled = false)
        {
            // The msOnline argument is not read on this path; only mfaEnabled chooses the
            // connection method.
            bool bReturn = false;

            this.statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                // The connection choice matches SetUsageLocation: MFA runspace when mfaEnabled is
                // true, otherwise the import variant with both flags set to true.
                Command cpCommand;

                // ********************
                // Validate we have a
                // valid Exchange Online
                // Management connection.
                // ********************
                if (mfaEnabled ? OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues)) : OpenRemoteRunspaceAndImport((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), true, true))
                {
                    cpCommand = new Command(GetResourceString(7962));

                    AddCommandParameter(GetCommandParameters(cpCommand), GetResourceString(7634), szMailbox);
                    // The license value is passed as a plain string under a resource-named
                    // parameter, and nothing checks it locally.
                    AddCommandParameter(GetCommandParameters(cpCommand), GetResourceString(8004), szUserLicense);

                    // Success is decided only by whether RunCommand returns null.
                    if (RunCommand(cpCommand) != null)
                    {
                        if (logger != null)
                        {
                            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(7962), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Success);
                        }

                        bReturn = true;
                    }
                    else
                    {
                        // The failure branch sets a message specific to licensing, but it logs at
                        // Information level, not Error.
                        this.statusMessage = (string)FormatWithArray(GetResourceString(8030), System.Array.Empty<object>());

                        if (logger != null)
                        {
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(7962), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    // ****
                    // Connection failed..
                    // ****
                    this.statusMessage = (string)GetErrorMessage(powerShellEngine);

                    if (logger != null)
                    {
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, this.statusMessage);
                    }
                }
            }  // Try
            catch (Exception exEvent)
            {
                // The exception message replaces whatever statusMessage held before, so the last
                // failure wins.
                this.statusMessage = (string)GetExceptionMessage(exEvent);

                if (logger != null)
                {
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(7962), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Exception, this.statusMessage);
                }
            }
            finally
            {
                // Closed in finally like the other methods, so every call pairs its opening log
                // entry with one CloseLog.
                if (logger != null)
                {
                    CloseLog(logger);
                }
            }

            return bReturn;
        }  // Function SetUserDefaultLicense


        // ***************
        // 
        // Method Name: GetAllBatches()
        // 
        // Purpose: Provides a list of all batches that are currently in
        // Exchange.
        // 
        // Returns: Boolean
        // 
        // ***************
        public bool GetAllBatches(ref List<BatchItem> batchList, bool msOnline = false, bool mfaEnabled = false)
        {
            // Items are appended to the caller's batchList; the list is not cleared first, so
            // entries from earlier calls stay.
            bool bReturn = false;

            this.statusMessage = string.Empty;

            // Unlike the other methods, the opening log entry is a fixed resource string, because
            // this call has no domain or mailbox.
            WriteLog(GetResourceString(3292));

            try
            {
                // The ternary is written the other way round from the other methods. When
                // mfaEnabled is false, OpenRemoteRunspace is called and msOnline is passed
                // through; only here does msOnline change the connection. When it is true, the MFA
                // runspace is used.
                if (!mfaEnabled ? OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline) : OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues)))
                {
                    // The command takes no parameters and lists every batch on the target.
                    Command cpCommand = new Command(GetResourceString(8094));

                    {
                        ICollection<PSObject> objColl;

                        // A null result and an empty collection are handled apart below: null is a
                        // failed run, empty means the command ran and found no batches.
                        objColl = RunCommand(cpCommand);

                        if (objColl != null)
                        {
                            // For example, a collection of three objects goes into the loop, and
                            // zero objects goes to the no-batches branch.
                            if (GetResultCount(objColl) > 0)
                            {
                                BatchItem batch;

                                {
                                    // The enumerator is held in a local so the finally below can
                                    // dispose of it even if reading an item throws.
                                    IEnumerator<PSObject> objResult = objColl.GetEnumerator();

                                    try
                                    {
                                        // Loops while AdvanceEnumerator reports another item,
                                        // reading each returned PSObject in turn.
                                        while (AdvanceEnumerator(objResult))
                                        {
                                            PSObject currentObj;

                                            currentObj = objResult.Current;

                                            // Only objects with non-null values for both the name
                                            // and the status members become batches. For example,
                                            // if one of three objects lacks a name value, two
                                            // batches are added and the call still returns true.
                                            if (GetMemberValue(currentObj.Members[GetResourceString(4382)]) != null && GetMemberValue(currentObj.Members[GetResourceString(5258)]) != null)
                                            {
                                                batch = new BatchItem();

                                                SetBatchName(batch, GetMemberValue(currentObj.Members[GetResourceString(4382)]).ToString());

                                                SetBatchStatus(batch, GetMemberValue(currentObj.Members[GetResourceString(5258)]).ToString());

                                                // The four counts are read without a null check, so
                                                // an object that has a name and status but a null
                                                // count member throws here. The catch then returns
                                                // false, and any batches added earlier remain in the
                                                // list.
                                                SetBatchTotal(batch, StringToInt(GetMemberValue(currentObj.Members[GetResourceString(8134)]).ToString()));

                                                SetBatchSynced(batch, StringToInt(GetMemberValue(currentObj.Members[GetResourceString(8158)]).ToString()));

                                                SetBatchFinalized(batch, StringToInt(GetMemberValue(currentObj.Members[GetResourceString(8184)]).ToString()));

                                                SetBatchFailed(batch, StringToInt(GetMemberValue(currentObj.Members[GetResourceString(8216)]).ToString()));

                                                // Each accepted object becomes one BatchItem
                                                // appended to the caller's list in result order.
                                                batchList.Add(batch);

                                                if (logger != null)
                                                {
                                                    // A success entry with an empty detail is logged for
                                                    // each batch added, not once for the whole call.
                                                    WriteLog(logger, Logging.actType.SystemOps, GetResourceString(8094), "", Logging.resType.Success);
                                                }
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        // Disposed in finally so the enumerator is released
                                        // whether the loop ends normally or throws.
                                        if (objResult != null)
                                        {
                                            DisposeObject(objResult);
                                        }
                                    }
                                }

                                // True once the loop finishes over a non-empty result, even if no
                                // object passed the name and status check and nothing was added.
                                bReturn = true;
                            }
                            else
                            {
                                // An empty result sets a no-batches message and logs at
                                // Information level, and the method returns false.
                                this.statusMessage = (string)FormatWithArray(GetResourceString(8242), System.Array.Empty<object>());

                                if (logger != null)
                                {
                                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(8094), "", Logging.resType.Information, GetResourceString(4514));
                                }
                            }
                        }
                        else
                        {
                            // A null result gets a different message and log detail from the empty
                            // case, and the method also returns false.
                            this.statusMessage = (string)FormatWithArray(GetResourceString(8328), System.Array.Empty<object>());

                            if (logger != null)
                            {
                                WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(8094), "", Logging.resType.Information, GetResourceString(4608));
                            }
                        }
                    }

                }
                else
                {
                    // ****
                    // Connection failed..
                    // ****
                    bReturn = false;
                    // The engine's error text describes the failed connection, and the target
                    // server is logged as the detail.
                    this.statusMessage = (string)GetErrorMessage(powerShellEngine);

                    if (logger != null)
                    {
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, this.statusMessage);
                    }
                }
            }
            // Try
            catch (Exception exEvent)
            {
                // An exception makes the call return false even if some batches were already
                // appended to batchList.
                bReturn = false;
                this.statusMessage = (string)GetExceptionMessage(exEvent);

                if (logger != null)
                {
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(8094), "", Logging.resType.Exception, this.statusMessage);
                }

            }
            finally
            {
                // The logger is closed on every path, matching the other methods in this class.
                if (logger != null)
                {
                    CloseLog(logger);
                }
            }

            // True only when the command returned at least one object and the whole loop finished
            // without an exception.
            return bReturn;
        }  // Function GetAllBatches
    }  // Class MbxMigOperations
}  // Namespace MbxMigLib
