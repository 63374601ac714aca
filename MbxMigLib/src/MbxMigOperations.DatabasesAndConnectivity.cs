/*
 * Lists mailbox databases and mailboxes through a remote PowerShell session, checks that such a
 * session can be opened, and runs local checks on the source and target servers. The remote
 * methods share one pattern. They clear statusMessage, call WriteLog, open a session with the
 * stored userName, password and cloudUserName, and run one command through RunCommand. They then
 * fill the caller's ref arguments, log through logger when it is set, and close the logger in
 * finally. Callers read the bool result and then statusMessage for the reason. The two
 * prerequisite checks instead run a script in a new local runspace built from registryValues, and
 * they do not use the logger.
 */
using System;
using System.Collections.ObjectModel;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        /* Method to Get All Mailbox Databases
         * */

        public bool GetAllMailboxDatabases(ref int totalCount, ref System.Collections.Generic.List<DatabaseItem> databaseList)
        {
            // Starts false and is set true only on the path where the command returned at least
            // one row, so every other branch returns false.
            bool bRetVal = false;

            // Cleared first so that a message from an earlier call on this instance is not
            // mistaken for this call's outcome.
            this.statusMessage = string.Empty;
            // WriteLog is called before any logging below, with the default domain name because
            // this method takes no domain argument.
            this.WriteLog(AppConstants.defaultDomainName);

            try
            {
                // If the session cannot be opened, control goes to the else branch, which logs
                // statusMessage exactly as the connect call left it.
                if (ConnectRemoteSession(this.userName, this.password, this.cloudUserName) == true)
                {
                    //call PowerShell Command
                    string szCmdLet = AppConstants.cmdGetAllMbxDbases;

                    // A null result and an empty collection take different branches below, with
                    // different status messages.
                    System.Collections.Generic.ICollection<System.Management.Automation.PSObject> results = this.RunCommand(szCmdLet);

                    if (results != null)
                    {
                        // totalCount is reset only here, so a null or empty result leaves the
                        // caller's value untouched. databaseList is never cleared, so new items
                        // are appended after anything the caller passed in.
                        if (results.Count > 0)
                        {
                            //Read all the mailbox Databases                    
                            totalCount = 0;
                            foreach (System.Management.Automation.PSObject r in results)
                            {
                                // Rows whose name value is null are skipped and not counted, so
                                // totalCount equals the number of items this call added. If the
                                // member is missing altogether, the indexer yields null and
                                // reading Value throws into the outer catch.
                                if (r.Members[AppConstants.pNameDName].Value != null)
                                {
                                    DatabaseItem dBaseItem = new DatabaseItem();
                                    dBaseItem.MailboxDatabase = r.Members[AppConstants.pNameDName].Value.ToString();
                                    string szTemp = "";
                                    try
                                    {
                                        szTemp = r.Members[AppConstants.pNameSummary].Value.ToString();
                                        // Keeps the text before the last '(' minus one more
                                        // character, which drops the space before it. For example,
                                        // "1.2 GB (1,288,490,188 bytes)" has its last '(' at index
                                        // 7, so Substring(0, 6) gives "1.2 GB".
                                        szTemp = szTemp.Substring(0, szTemp.LastIndexOf('(') - 1);
                                    }
                                    catch
                                    {
                                        // Any failure above lands here: a missing member, a null
                                        // value, or a string with no '(' (LastIndexOf gives -1,
                                        // the length becomes -2 and Substring throws). The row is
                                        // still added, with this fallback text as its size.
                                        szTemp = AppConstants.valMounted;
                                    }
                                    dBaseItem.DatabaseSize = szTemp;
                                    // Convert.ToBoolean turns null into false and accepts "True"
                                    // or "False" strings in any case. A value it cannot convert
                                    // throws into the outer catch, so the method returns false and
                                    // the items already added stay in databaseList.
                                    dBaseItem.IsMounted = Convert.ToBoolean(r.Members[AppConstants.cmdSvrName].Value);
                                    databaseList.Add(dBaseItem);
                                    totalCount = totalCount + 1;
                                }
                            }
                            // The success entry formats wrTotRecord with the cloud user name only.
                            if (logger != null)
                            {
                                this.logger.Log(Logging.actType.SystemOps,
                                                    AppConstants.cmdGetAllMbxDbases,
                                                    String.Format(AppConstants.wrTotRecord, this.cloudUserName),
                                                    Logging.resType.Success);
                            }
                            //
                            bRetVal = true;
                        }
                        else
                        {
                            //no records found!    
                            this.statusMessage = String.Format(AppConstants.errCmdRetNoRec);
                            // An empty result still leaves bRetVal false, with the no-records
                            // message in statusMessage.
                            if (logger != null)
                            {
                                this.logger.Log(Logging.actType.SystemOps, AppConstants.cmdGetAllMbxDbases,
                                                this.cloudUserName,
                                                Logging.resType.Information,
                                                AppConstants.infoOpFailed);
                            }
                        }
                    }
                    else
                    {
                        //No data retrieved from Get-*
                        this.statusMessage = String.Format(AppConstants.errCmdRetNull);
                        // Null from RunCommand is reported with a message of its own, separate
                        // from the empty-result case.
                        if (logger != null)
                        {
                            this.logger.Log(Logging.actType.SystemOps, AppConstants.cmdGetAllMbxDbases,
                                               this.cloudUserName,
                                               Logging.resType.Information,
                                               AppConstants.infoOpFailed);
                        }
                    }
                }
                else
                {
                    //Failed to create Remote Powershell
                    bRetVal = false;
                    // No status message is set here, so the log entry carries whatever the connect
                    // call stored.
                    if (logger != null)
                    {
                        this.logger.Log(Logging.actType.SystemOps,
                                            AppConstants.opCreateRemoteRS,
                                            this.cloudUserName,
                                            Logging.resType.Error,
                                            this.statusMessage);
                    }
                }
            }
            catch (Exception e)
            {
                bRetVal = false;
                // The formatted exception replaces any message set earlier in this call.
                this.statusMessage = FormatExceptionDetails(e);
                if (logger != null)
                {
                    this.logger.Log(Logging.actType.SystemOps,
                               AppConstants.cmdGetAllMbxDbases,
                               this.cloudUserName,
                               Logging.resType.Exception,
                               this.statusMessage);
                }
            }
            finally
            {
                if (logger != null)
                {
                    // Runs on every path, including after an exception, so each call here is
                    // paired as WriteLog first and Close last.
                    this.logger.Close();
                }
            }
            return bRetVal;
        }

        /* Get All Mailboxes
         * */
        public bool GetAllMailboxes(string szMailbox, string szDomainName, ref int totalCount, ref System.Collections.Generic.List<string> mailboxList, bool mfaEnabled)
        {
            // Unlike the database list, this method counts a non-null but empty result as success.
            bool bRetVal = false;

            this.statusMessage = string.Empty;
            this.WriteLog(szDomainName);

            try
            {
                // mfaEnabled selects the MFA runspace opener, and both openers take the same three
                // stored credentials.
                if (!mfaEnabled ? ConnectRemoteSession(this.userName, this.password, this.cloudUserName) : OpenMfaRemoteRunspace(this.userName, this.password, this.cloudUserName))
                {
                    //call PowerShell Command
                    string szCmd = String.Format(AppConstants.cmdGetAllMbx, szMailbox, szDomainName);

                    // The command text is built by formatting the constant with szMailbox and
                    // szDomainName as its two arguments.
                    System.Collections.Generic.ICollection<System.Management.Automation.PSObject> results = this.RunCommand(szCmd);

                    if (results != null)
                    {
                        // True is set before the rows are read. An empty result therefore returns
                        // true while statusMessage still holds the no-records text, so callers
                        // should check totalCount or the list rather than the bool alone.
                        bRetVal = true;

                        if (results.Count > 0)
                        {
                            //Read all the mailboxes                    
                            totalCount = 0;
                            // totalCount is reset only when rows exist. mailboxList is appended
                            // to, never cleared.
                            foreach (System.Management.Automation.PSObject r in results)
                            {
                                // Rows with a null UPN value are skipped and not counted. A row
                                // missing the member throws, and the outer catch then returns
                                // false with any entries already added left in the list.
                                if (r.Members[AppConstants.pNameUPn].Value != null)
                                {
                                    mailboxList.Add(r.Members[AppConstants.pNameUPn].Value.ToString());
                                    totalCount = totalCount + 1;
                                }
                            }
                            // Logs the command template, not the formatted command that was
                            // actually run.
                            if (logger != null)
                            {
                                this.logger.Log(Logging.actType.SystemOps,
                                                    AppConstants.cmdGetAllMbx,
                                                    String.Format(AppConstants.wrTotRecord, this.cloudUserName),
                                                    Logging.resType.Success);
                            }
                        }
                        else
                        {
                            //no records found!    
                            this.statusMessage = String.Format(AppConstants.errCmdRetNoRec);
                            // bRetVal stays true on this branch.
                            if (logger != null)
                            {
                                this.logger.Log(Logging.actType.SystemOps, AppConstants.cmdGetAllMbx,
                                                this.cloudUserName,
                                                Logging.resType.Information,
                                                AppConstants.infoOpFailed);
                            }
                        }
                    }
                    else
                    {
                        //No data retrieved from Get-*
                        this.statusMessage = String.Format(AppConstants.errCmdRetNull);
                        // Only a null result turns the return value false once the session has
                        // opened.
                        if (logger != null)
                        {
                            this.logger.Log(Logging.actType.SystemOps, AppConstants.cmdGetAllMbx,
                                               this.cloudUserName,
                                               Logging.resType.Information,
                                               AppConstants.infoOpFailed);
                        }
                    }
                }
                else
                {
                    //Failed to create Remote Powershell
                    bRetVal = false;
                    // statusMessage is not set here, so the log entry carries what the opener
                    // left.
                    if (logger != null)
                    {
                        this.logger.Log(Logging.actType.SystemOps,
                                            AppConstants.opCreateRemoteRS,
                                            this.cloudUserName,
                                            Logging.resType.Error,
                                            this.statusMessage);
                    }
                }
            }
            catch (Exception e)
            {
                bRetVal = false;
                // The exception text replaces any status set earlier in this call.
                this.statusMessage = FormatExceptionDetails(e);
                if (logger != null)
                {
                    this.logger.Log(Logging.actType.SystemOps,
                               AppConstants.cmdGetAllMbx,
                               this.cloudUserName,
                               Logging.resType.Exception,
                               this.statusMessage);
                }
            }
            finally
            {
                if (logger != null)
                {
                    // The logger is closed on every exit path.
                    this.logger.Close();
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// With msOnline true, success means only that the runspace opened. With msOnline false,
        /// the database listing command must also return at least one row.
        /// </summary>
        public bool CheckExchangeConnectivity(bool msOnline = false)
        {
            bool bRetVal = false;
            // The database listing command doubles as the probe, so a server with no databases
            // counts as not connected.
            string szCmd = AppConstants.cmdGetAllMbxDbases;            

            System.Management.Automation.Runspaces.Command objCmd;

            this.statusMessage = string.Empty;
            this.WriteLog(AppConstants.defaultDomainName);

            try
            {                
                // OpenRemoteRunspace receives the msOnline flag, so one opener serves both kinds
                // of endpoint.
                if (OpenRemoteRunspace(this.userName, this.password, this.cloudUserName, msOnline) == true)
                {
                    // No command is run on this path, and the return value rests on the runspace
                    // opening alone.
                    if (msOnline)
                    {
                        if (logger != null)
                        {
                            this.logger.Log(Logging.actType.SystemOps,
                                            AppConstants.opCreateRemoteRS,
                                            String.Format(AppConstants.wrConnected, this.cloudUserName),
                                            Logging.resType.Success);
                        }
                        bRetVal = true;
                    }
                    else
                    {
                        // Uses the Command-object overload of RunCommand, unlike the list methods,
                        // which pass a plain string.
                        objCmd = new System.Management.Automation.Runspaces.Command(szCmd);
                        System.Collections.Generic.ICollection<System.Management.Automation.PSObject> results = this.RunCommand(objCmd);
                        if (results != null)
                        {
                            if (results.Count > 0)
                            {
                                if (logger != null)
                                {
                                    // Here wrTotRecord gets two arguments, the user name and the
                                    // row count.
                                    this.logger.Log(Logging.actType.SystemOps,
                                                    AppConstants.cmdGetAllMbxDbases,
                                                    String.Format(AppConstants.wrTotRecord, this.cloudUserName, results.Count.ToString()),
                                                    Logging.resType.Success);
                                }
                                bRetVal = true;
                            }
                            else
                            {
                                // An empty result uses errNoRecordFound rather than the
                                // errCmdRetNoRec text used by the list methods.
                                this.statusMessage = String.Format(AppConstants.errNoRecordFound);
                                if (logger != null)
                                {
                                    this.logger.Log(Logging.actType.SystemOps,
                                                    AppConstants.cmdGetAllMbxDbases,
                                                    this.cloudUserName,
                                                    Logging.resType.Information,
                                                    AppConstants.infoOpFailed);
                                }
                            }
                        }
                        else
                        {
                            //No data retrieved from Get-*
                            this.statusMessage = String.Format(AppConstants.errCmdRetNull);
                            if (logger != null)
                            {
                                this.logger.Log(Logging.actType.SystemOps,
                                    AppConstants.cmdGetAllMbxDbases,
                                    this.cloudUserName,
                                    Logging.resType.Information,
                                    AppConstants.infoOpFailed);
                            }
                        }
                    }
                }
                else
                {
                     bRetVal = false;
                     // Unlike the list methods, a failed open copies the engine's own error text
                     // into statusMessage before it is logged.
                     this.statusMessage = this.powerShellEngine.ErrorMsg;
                     if (logger != null)
                     {
                            this.logger.Log(Logging.actType.SystemOps,
                                AppConstants.opCreateRemoteRS,
                                this.cloudUserName,
                                Logging.resType.Error,
                                this.statusMessage);
                    }
                }
            }
            catch (Exception e)
            {
                bRetVal = false;
                // Exceptions from either the opener or the probe command end here with false.
                this.statusMessage = FormatExceptionDetails(e);
                if (logger != null)
                {
                    this.logger.Log(Logging.actType.SystemOps,
                        AppConstants.cmdGetAllMbxDbases,
                        this.cloudUserName,
                        Logging.resType.Exception,
                        this.statusMessage);
                }
            }
            finally
            {
                if (logger != null)
                {
                    // The logger is closed whatever the outcome.
                    this.logger.Close();
                }
            }
            return bRetVal;
        }


        /// <summary>
        /// Success means only that the MFA runspace opened, and no command is run on the session.
        /// </summary>
        public bool CheckO365Connectivity()
        {
            bool bRetVal = false;

            this.statusMessage = string.Empty;
            this.WriteLog(AppConstants.defaultDomainName);

            try
            {                
                // Uses the same opener that GetAllMailboxes uses when mfaEnabled is true.
                if (OpenMfaRemoteRunspace(this.userName, this.password, this.cloudUserName) == true)
                {
                    if (logger != null)
                    {
                        // The user field is passed as null on all three log paths of this method.
                        this.logger.Log(Logging.actType.SystemOps,
                                    AppConstants.opCreateRemoteRS,
                                    null,
                                    Logging.resType.Success);
                    }
                    bRetVal = true;
                }
                else
                {
                    bRetVal = false;
                    // The engine's error text becomes statusMessage so the caller can show why the
                    // open failed.
                    this.statusMessage = this.powerShellEngine.ErrorMsg;
                    if (logger != null)
                    {
                        this.logger.Log(Logging.actType.SystemOps,
                                    AppConstants.opCreateRemoteRS,
                                    null,
                                    Logging.resType.Error,
                                    this.statusMessage);
                    }
                }
            }
            catch (Exception e)
            {
                bRetVal = false;
                // The exception text replaces anything set before the throw.
                this.statusMessage = FormatExceptionDetails(e);
                if (logger != null)
                {
                    this.logger.Log(Logging.actType.SystemOps,
                                    AppConstants.opCreateRemoteRS,
                                    null,
                                    Logging.resType.Exception,
                                    this.statusMessage);
                }
            }
            finally
            {
                if (logger != null)
                {
                    // The logger is closed on every path, as in the other remote methods.
                    this.logger.Close();
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Runs locally in a new default runspace rather than in the remote session. Success means
        /// the script wrote nothing to the error stream and every result is green. Only the first error is kept in
        /// statusMessage.
        /// </summary>
        public bool CheckSourceExchangePreReqRepService()
        {
            try
            {
                Runspace objRunspace = null;
                // The runspace opened here is handed to the PowerShell instance and released when
                // that instance is disposed. Exceptions leave through the catch without
                // disposing it.
                objRunspace = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault());
                objRunspace.Open();
                // The script is built by plain concatenation with no separators added here, so any
                // statement breaks must come from the constants themselves.
                string szCmdlet = string.Empty;
                //Build commandlet
                if (this.registryValues.TargetServerType == 0)
                {
                    // A TargetServerType of 0 builds a four-part script: a credential step with
                    // the source admin name, a move-request step with the source admin password,
                    // the inbound-machine step, and finally the status query in its
                    // credential-parameter form.
                    szCmdlet += AppConstants.cmdAddCredential +
                        this.registryValues.SourceExchangeAdmin +
                        AppConstants.cmdAddEndCredential;
                    szCmdlet += AppConstants.cmdAddMoveReqSrc + this.registryValues.SourceExchangeAdminPwd +
                    AppConstants.cmdAddRequestEnd;
                    // This step sits between the credential setup and the status query, and it
                    // adds no values from registryValues.
                    szCmdlet += AppConstants.cmdInboundMachine;                    
                    szCmdlet += AppConstants.cmdGetMoveStatCred +
                        this.registryValues.SourceExchange + AppConstants.cmdCredentialParam;
                }
                else
                {
                    // Any nonzero TargetServerType runs only the status query against the source
                    // server, in its host-name form.
                    szCmdlet += AppConstants.cmdGetMoveStatCred +
                        this.registryValues.SourceExchange + AppConstants.cmdCredentialHostName;
                }

                // The new PowerShell instance is pointed at the local runspace opened above, not
                // at the remote session used by the other methods.
                using (PowerShell objPowershell = PowerShell.Create())
                {
                    objPowershell.Runspace = objRunspace;
                    objPowershell.AddScript(szCmdlet);
                    Collection<System.Management.Automation.PSObject> results = objPowershell.Invoke();
                    // The error stream is checked before any result is read, so even one
                    // non-terminating error fails the check whatever the results hold.
                    if (objPowershell.Streams.Error.Count > 0)
                    {
                        this.statusMessage = objPowershell.Streams.Error[0].ToString();
                        objPowershell.Dispose();
                        return false;
                    }
                    else
                    {
                        // Each result is compared with the green value, and any other value makes
                        // the check fail. Reading Members on a row that lacks the member, or has a
                        // null value, throws, and the catch turns that into a false return.
                        foreach (System.Management.Automation.PSObject s in results)
                        {
                            // string.Equals with two strings compares ordinally, so a value that
                            // differs from the green constant only in case still fails.
                            if (!string.Equals(s.Members[AppConstants.pNameOutValue].Value.ToString(), AppConstants.color_green))
                            {
                                this.statusMessage = s.Members[AppConstants.pNameOutValue].Value.ToString();
                                objPowershell.Dispose();
                                return false;
                            }
                        }
                        // Reached when every row matched, including when the script returned no
                        // rows at all, so an empty result with no errors counts as success.
                        this.statusMessage = string.Empty;
                        objPowershell.Dispose();
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this.statusMessage = FormatExceptionDetails(ex);
                return false;
            }
        }

        /// <summary>
        /// Same check as the source version, always in the host-name form against the target server
        /// and with no credential step. Success means nothing was written to the error stream and every result is green.
        /// </summary>
        public bool CheckTargetExchangePreReqRepService()
        {
            try
            {
                Runspace objRunspace = null;
                // A new local runspace is opened for each call. If anything throws before or
                // during Invoke, it is not disposed.
                objRunspace = RunspaceFactory.CreateRunspace(InitialSessionState.CreateDefault());
                objRunspace.Open();

                // There is no branch on TargetServerType here, and the query always uses the
                // host-name form against TargetExchange.
                string szCmdlet = AppConstants.cmdGetMoveStatCred +
                        this.registryValues.TargetExchange + AppConstants.cmdCredentialHostName;

                using (PowerShell objPowershell = PowerShell.Create())
                {
                    objPowershell.Runspace = objRunspace;
                    objPowershell.AddScript(szCmdlet);
                    Collection<System.Management.Automation.PSObject> results = objPowershell.Invoke();
                    // Any entry in the error stream fails the check before the results are read,
                    // and only the first error is kept.
                    if (objPowershell.Streams.Error.Count > 0)
                    {
                        this.statusMessage = objPowershell.Streams.Error[0].ToString();
                        objPowershell.Dispose();
                        return false;
                    }
                    else
                    {
                        foreach (System.Management.Automation.PSObject s in results)
                        {
                            // Ordinal, case-sensitive comparison with the green constant. A row
                            // missing the member, or with a null value, throws into the catch and
                            // the method returns false.
                            if (!string.Equals(s.Members[AppConstants.pNameOutValue].Value.ToString(), AppConstants.color_green))
                            {
                                this.statusMessage = s.Members[AppConstants.pNameOutValue].Value.ToString();
                                objPowershell.Dispose();
                                return false;
                            }
                        }
                        this.statusMessage = string.Empty;
                        objPowershell.Dispose();
                        // Also reached when there are no rows and no errors, so an empty result
                        // passes.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from opening the runspace or invoking the script end here, with the
                // formatted details kept in statusMessage.
                this.statusMessage = FormatExceptionDetails(ex);
                return false;
            }
        }
    }
}
