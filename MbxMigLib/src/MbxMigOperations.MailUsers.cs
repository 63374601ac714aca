/*
 * Runs Exchange mail-user and move-request operations over remote PowerShell and reports each
 * outcome as a bool plus a text reason. Each public method follows the same steps: it clears
 * statusMessage, calls WriteLog with the domain name, opens a remote runspace, builds one Command,
 * runs it and turns the output into a result. Along the way it writes log entries and sets
 * statusMessage to the reason for any failure. The methods share the class's statusMessage,
 * logger, registryValues and powerShellEngine. Every method closes the logger before it returns,
 * so later logging depends on the next call's WriteLog.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using MbxMigLib;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        /* This function checks if a mailuser exists
        * Params:
        * string szMailbox - UserAlias name of the mailbox to be checked
        * bool msonline - false for Exchange On-Premise, true for Office 365, default is false
        * Returns:
        * True - if success
        * False - otherwise
        */

        #region Methods

        public bool MailUserExists(string szDomainName, string szMailbox, bool msOnline = false, bool mfaEnabled = false)
        {
            // The result is true only when the connection opens and Get-MailUser returns at least
            // one object. bResult is assigned in every branch, so it needs no initial value.
            bool bResult;
            Command objCommand;
            ICollection<PSObject> psResults;

            // Cleared first so a successful call leaves statusMessage empty instead of keeping the
            // previous call's text.
            statusMessage = String.Empty;
            WriteLog(szDomainName);

            try
            {
                bool status;
                // The MFA path does not take msOnline, so when mfaEnabled is true the
                // cloud/on-premises choice is decided entirely by
                // OpenMfaRemoteRunspace. Both paths use the same stored
                // target admin credentials and server.
                if (!mfaEnabled)
                {
                    status = OpenRemoteRunspace(registryValues.TargetExchangeAdmin,
                        registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange, msOnline);
                }
                else
                {
                    status = OpenMfaRemoteRunspace(registryValues.TargetExchangeAdmin,
                        registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange);
                }
                // A failed connection skips the command entirely, and the reason comes from the
                // engine's error message.
                if (status)
                {
                    objCommand = new Command("Get-MailUser");
                    objCommand.Parameters.Add("Identity", szMailbox);
                    // RunCommand can give back either null or an empty collection, and the two
                    // branches below keep them apart only through different status texts; both
                    // give false.
                    psResults = RunCommand(objCommand);

                    if (psResults != null)
                    {
                        if (psResults.Count > 0)
                        {
                            bResult = true; /* MailUser found */
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Get-MailUser", "Identity " + szMailbox, Logging.resType.Success);
                        }
                        else
                        {
                            bResult = false;
                            statusMessage = "Account not found: " + szMailbox;
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Get-MailUser", "Identity " + szMailbox, Logging.resType.Information, "Account not found");
                        }
                    }
                    else
                    {
                        bResult = false;
                        statusMessage = "No accounts found: " + szMailbox;
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Get-MailUser", "Identity " + szMailbox, Logging.resType.Information, "No accounts found");
                    }
                }
                else
                {
                    bResult = false;
                    // The connection error text is read from powerShellEngine after the failed
                    // open, so it describes this attempt.
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Connect-Exchange", registryValues.TargetExchange, Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception eMailUserExists)
            {
                bResult = false;
                statusMessage = eMailUserExists.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Get-MailUser", "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }
            // Placed after the try/catch so the logger is closed on success, failure and exception
            // alike.
            if (logger != null)
                logger.Close();
            return bResult;
        }

        /* This function enables a mailuser
        * Params:
        * string szMailbox - Mailbox to be enabled for mail
        * Returns:
        * True - if succes
        * False - otherwise
        */

        public bool EnableMailUser(string szDomainName, string szMailbox)
        {
            // Always connects with msOnline set to false, so there is no cloud or MFA path here,
            // unlike MailUserExists.
            bool bResult;
            Command objCommand;
            ICollection<PSObject> psResults;

            statusMessage = String.Empty;
            WriteLog(szDomainName);

            try
            {
                if (OpenRemoteRunspace(registryValues.TargetExchangeAdmin,
                    registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange, false) == true)
                {
                    objCommand = new Command("Enable-Mailuser");
                    objCommand.Parameters.Add("Identity", szMailbox);
                    objCommand.Parameters.Add("ExternalEmailAddress", szMailbox);
                    objCommand.Parameters.Add("PrimarySmtpAddress", szMailbox);
                    psResults = RunCommand(objCommand);
                    if (psResults != null)
                    {
                        // Success is judged by Enable-Mailuser returning at least one object. An
                        // empty result is reported as "No accounts found", though the log entry
                        // says "Account not found".
                        if (psResults.Count > 0)
                        {
                            bResult = true;
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Enable-Mailuser", "Identity " + szMailbox, Logging.resType.Success);
                        }
                        else
                        {
                            bResult = false;
                            statusMessage = "No accounts found: " + szMailbox;
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Enable-Mailuser", "Identity " + szMailbox, Logging.resType.Information, "Account not found");
                        }
                    }
                    else
                    {
                        bResult = false;
                        statusMessage = "No result returned for: " + szMailbox;
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Enable-Mailuser", "Identity " + szMailbox, Logging.resType.Information, "No accounts found");
                    }

                }
                else
                {
                    bResult = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Connect-Exchange", registryValues.TargetExchange, Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception eEnableMailUser)
            {
                bResult = false;
                statusMessage = eEnableMailUser.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Enable-Mailuser", "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }
            if (logger != null)
                logger.Close();
            return bResult;
        }

        /* This function turns off the preferred message format of a mailuser
        * Params:
        * string szMailbox - Mailbox to be updated
        * Returns:
        * True - if succes
        * False - otherwise
        */
        public bool EnableMailUserEx(string szDomainName, string szMailbox)
        {
            // Starts as false, although every branch below assigns it again.
            bool bResult = false;
            Command objCommand;
            ICollection<PSObject> psResults;

            statusMessage = String.Empty;
            WriteLog(szDomainName);

            try
            {
                if (OpenRemoteRunspace(registryValues.TargetExchangeAdmin,
                    registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange, false) == true)
                {
                    objCommand = new Command("Set-User");
                    objCommand.Parameters.Add("Identity", szMailbox);
                    // The parameter is passed as a boolean false. Set-User writes no output, so
                    // success is judged by the command's errors.
                    objCommand.Parameters.Add("UsePreferMessageFormat", false);
                    // Calls the engine directly rather than RunCommand because the out parameter
                    // gives the command's error text, which is the only sign of success for a
                    // command that writes no output.
                    psResults = powerShellEngine.PipelineInvokeRemotePS(objCommand, out string szErrors);
                    // A null result fails even when szErrors is empty, so success needs both a
                    // non-null collection and an empty error string.
                    if (psResults != null)
                    {
                        // Any error, such as an unknown identity, reports the account as not found.
                        if (szErrors == "")
                        {
                            bResult = true;
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Set-User", "Identity " + szMailbox, Logging.resType.Success);
                        }
                        else
                        {
                            bResult = false;
                            statusMessage = "No accounts found: " + szMailbox;
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Set-User", "Identity " + szMailbox, Logging.resType.Information, "Account not found");
                        }
                    }
                    else
                    {
                        bResult = false;
                        statusMessage = "No result returned for: " + szMailbox;
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Set-User", "Identity " + szMailbox, Logging.resType.Information, "No accounts found");
                    }

                }
                else
                {
                    bResult = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Connect-Exchange", registryValues.TargetExchange, Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception eEnableMailUserEx)
            {
                bResult = false;
                statusMessage = eEnableMailUserEx.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Set-User", "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }
            if (logger != null)
                logger.Close();
            return bResult;
        }

        /* This function retrieves a list move-mailboxes corresponding to an orgunit
         * Params:
         *  string exgServer - exchange server
         *  string exgAdmin  - exchange admin
         *  string exgPwd    - password
         *  string szOrgUnitName - orgunit
         *  ref List<MailboxItem> mailboxList - the list of accounts being retrieved
         *  bool msOnline - true for Office 365, false otherwise.
         * Returns:
         *  True - if success
         *  False - otherwise
         */
        public bool GetAllMoveMailboxes(string exgServer, string exgAdmin, string exgPwd,
            string szDomainName, string szOrgUnitName, ref List<MailboxItem> mailboxList, bool msOnline = false)
        {
            // Unlike the other methods, the server and admin credentials come from the caller
            // instead of registryValues. Items are appended to the caller's list, which is never
            // cleared, so repeated calls with the same list build up entries.
            bool bResult = false;
            MailboxItem item;

            statusMessage = String.Empty;

            WriteLog(szDomainName);

            try
            {
                if (OpenRemoteRunspace(exgAdmin, exgPwd, exgServer, msOnline))
                {
                    Command moveMailBoxesCmd = new Command("Get-MoveRequest");
                    // Only the on-premises query is filtered by organizational unit. With msOnline
                    // true, every move request is returned and szOrgUnitName appears only in
                    // messages and log entries.
                    if(msOnline == false)
                        moveMailBoxesCmd.Parameters.Add("OrganizationalUnit", szOrgUnitName);
                    ICollection<PSObject> psResults = RunCommand(moveMailBoxesCmd);

                    if (psResults != null)
                    {
                        if (psResults.Count > 0)
                        {
                            // Each returned move request becomes one MailboxItem, filled from the
                            // display name, alias, identity and primary SMTP address members.
                            foreach (PSObject mr in psResults)
                            {
                                // Requests without a display name or an alias are skipped without
                                // a log entry or status message.
                                if (mr.Members[MbxMigAttrConstants.AttrDisPlayName].Value != null &&
                                    mr.Members[MbxMigAttrConstants.AttrAlias].Value != null)
                                {
                                    int startindex, endindex;
                                    string szUserName;

                                    item = new MailboxItem();
                                    item.DisplayName =
                                        mr.Members[MbxMigAttrConstants.AttrDisPlayName].Value.ToString();
                                    item.Alias = mr.Members[MbxMigAttrConstants.AttrAlias].Value.ToString();
                                    szUserName = mr.Members[MbxMigAttrConstants.AttrIdentity].Value.ToString();
                                    // Takes the text between the first '=' and the first ','. For
                                    // example, "CN=User1,OU=Sales,DC=corp,DC=local" gives
                                    // startindex 2 and endindex 8, so Substring(3, 5) yields
                                    // "User1".
                                    startindex = szUserName.IndexOf('=');
                                    endindex = szUserName.IndexOf(',');
                                    // If either character is missing, the whole identity string is
                                    // kept as the account name.
                                    if (endindex != -1 && startindex != -1)
                                        szUserName = szUserName.Substring(startindex + 1, endindex - (startindex + 1));

                                    item.SAMaccountName = szUserName;
                                    item.Mailbox = mr.Members[MbxMigAttrConstants.AttrPrimSmtpAddr].Value.ToString();
                                    mailboxList.Add(item);
                                    if (logger != null)
                                        logger.Log(Logging.actType.SystemOps, "Get-MoveRequest", String.Format("OrgUnit={0}, DisplayName={1}, PrimarySMTPAddr={2}, Alias={3}",
                                            szOrgUnitName, item.DisplayName, item.Mailbox, item.Alias),
                                            Logging.resType.Success);
                                }
                            }
                            // Set to true whenever the command returned anything, even if every
                            // item was skipped and nothing was added to the list.
                            bResult = true;
                        }
                        else
                        {
                            // bResult stays at its initial false here, so an empty query result
                            // counts as failure.
                            statusMessage = "No accounts found. OrgUnit: " + szOrgUnitName;
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Get-MoveRequest", "OrgUnit" + szOrgUnitName, Logging.resType.Information, "Account not found");
                        }
                    }
                    else
                    {
                        // A null result from RunCommand is also reported as failure, with a
                        // slightly different message from the empty case.
                        statusMessage = "No accounts found for orgUnit:" + szOrgUnitName;
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Get-MoveRequest", "OrgUnit" + szOrgUnitName, Logging.resType.Information, "No accounts found");
                    }
                }
                else
                {
                    // The engine's error text is reported, and the log names the server passed in
                    // rather than the registry value.
                    bResult = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Connect-Exchange", exgServer, Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception eGetAllMoveMailboxes)
            {
                // Items added before the exception stay in the caller's list even though the
                // method returns false.
                bResult = false;
                statusMessage = eGetAllMoveMailboxes.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Get-MoveRequest", "OrgUnit" + szOrgUnitName, Logging.resType.Exception, statusMessage);
            }

            // The logger is closed on every path, matching the other methods, so a later call must
            // reopen logging through WriteLog.
            if (logger != null)
                logger.Close();
            return bResult;
        }


        #endregion Methods
    }
}
