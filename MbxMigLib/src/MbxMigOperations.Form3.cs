/*
 * Carries out the Exchange and Active Directory steps of moving one mailbox between a source and a
 * target organisation: reading and copying mailbox permissions, removing leftover recipients and
 * permissions, starting a remote move request, copying custom attributes, moving the target user
 * between organisational units and marking the source as moved. Each public method resets
 * statusMessage and calls WriteLog, runs its work, records each outcome through logger when it is
 * set, and calls CloseLog before returning. On failure a method returns false or null and leaves
 * the reason in statusMessage, so a caller reads statusMessage only after the call. Exchange steps
 * open a remote runspace and run their commands through powerShellEngine, choosing the source or
 * target side and its credentials from registryValues. Directory steps search by mail nickname
 * through System.DirectoryServices. Single-command steps go through the shared RunOnExchange
 * helper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace MbxMigLib
{
    // Exchange and directory operations of the move dialog (Form3).
    public partial class MbxMigOperations
    {
        /// <summary>
        /// Reads the permissions of a source mailbox that grant the given access right
        /// (Get-MailboxPermission). Returns the trustees (User) of the explicit entries holding that
        /// right, or null when there are none or the read failed (statusMessage then says why).
        /// Inherited entries and the mailbox's own SELF entry are left out.
        /// </summary>
        public Object GetMailboxPermissions(string szMailbox, string szDomainName, string szAccessRight, bool msOnline = false, bool mfaEnabled = false)
        {
            // Stays null until the first matching entry, so a null return covers both "no matching
            // trustee" and "read failed"; only statusMessage tells the two apart.
            List<string> trustees = null;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                bool connected;

                // Always connects to the source side. The MFA path takes no msOnline argument, so
                // msOnline only matters for the plain runspace.
                if (!mfaEnabled)
                    connected = OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), msOnline);
                else
                    connected = OpenMfaRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues));

                if (connected)
                {
                    Command psCommand = new Command("Get-MailboxPermission");
                    psCommand.Parameters.Add("Identity", szMailbox);

                    ICollection<PSObject> psObjects = RunCommand(psCommand);

                    // A null result from RunCommand is treated as a failed read. An empty
                    // collection is not, and ends with trustees still null and a success log entry
                    // with count 0.
                    if (psObjects == null)
                    {
                        statusMessage = "The permissions of the mailbox " + szMailbox + " could not be read: " + (string)GetErrorMessage(powerShellEngine);
                    }
                    else
                    {
                        foreach (PSObject psObject in psObjects)
                        {
                            string szUser = MemberText(psObject, "User");
                            string szRights = MemberText(psObject, "AccessRights");

                            // Members that are missing or null come back from MemberText as "", so
                            // an entry without a User is skipped like the SELF entry.
                            if (szUser == "" || string.Equals(szUser, "NT AUTHORITY\\SELF", StringComparison.OrdinalIgnoreCase))
                                continue;
                            // IsInherited is compared as text: a boolean true prints as "True",
                            // and a missing member gives "" and counts as explicit.
                            if (string.Equals(MemberText(psObject, "IsInherited"), "True", StringComparison.OrdinalIgnoreCase))
                                continue;
                            // Case-insensitive substring match on the rights text: for example
                            // "fullaccess" matches an AccessRights text of "FullAccess,
                            // ReadPermission". An empty szAccessRight matches every entry, since
                            // IndexOf of "" returns 0.
                            if (szRights.IndexOf(szAccessRight, StringComparison.OrdinalIgnoreCase) < 0)
                                continue;

                            // The list is created lazily, which keeps the null-for-none
                            // convention. Contains drops a trustee that appears in more than one
                            // matching entry.
                            if (trustees == null)
                                trustees = new List<string>();
                            if (!trustees.Contains(szUser))
                                trustees.Add(szUser);
                        }

                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Get-MailboxPermission", "Identity " + szMailbox + ", " + szAccessRight + ": " + (trustees == null ? 0 : trustees.Count), Logging.resType.Success);
                    }
                }
                else
                {
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Connect-Exchange", (string)GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                // Discards any partly built list, so an exception never returns partial results.
                trustees = null;
                statusMessage = ex.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Get-MailboxPermission", "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }

            // Closes the log opened by WriteLog at the start. This runs on every path, including
            // after an exception, because the catch does not return.
            if (logger != null)
                CloseLog(logger);

            return trustees;
        }

        /// <summary>
        /// Grants the given access right on a target mailbox to each trustee that
        /// GetMailboxPermissions read from the source (Add-MailboxPermission). Connects like
        /// CheckAndUpdateMailboxGUIDex. Nothing to grant counts as success; one failed grant makes
        /// the result false, the other grants are still tried.
        /// </summary>
        public bool SetMailboxPermissions(string szDomainName, string szMailbox, Object permissions, string szAccessRight, bool msOnline = true, bool connectOnline = true, bool mfaEnabled = false)
        {
            bool success = true;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            // Accepts the List<string> returned by GetMailboxPermissions. A null or any object
            // that is not a sequence of strings yields null here and is treated as nothing to
            // grant.
            IEnumerable<string> trustees = permissions as IEnumerable<string>;

            // This early return skips the common exit, so the log opened by WriteLog must be
            // closed here as well. No connection is made.
            if (trustees == null)
            {
                if (logger != null)
                    CloseLog(logger);
                return true;
            }

            try
            {
                bool connected;

                // Online targets connect through the MFA session or OpenRemoteRunspaceAndImport.
                // Every other case uses a plain runspace with the online flag forced to false,
                // even when msOnline is true but connectOnline is false.
                if (msOnline && connectOnline)
                {
                    if (mfaEnabled)
                        connected = OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues));
                    else
                        connected = OpenRemoteRunspaceAndImport((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline, connectOnline);
                }
                else
                    connected = OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), false);

                if (connected)
                {
                    string szFailed = string.Empty;

                    // A failed grant does not stop the loop, so every trustee is tried and all
                    // failures are collected.
                    foreach (string szUser in trustees)
                    {
                        Command psCommand = new Command("Add-MailboxPermission");
                        psCommand.Parameters.Add("Identity", szMailbox);
                        psCommand.Parameters.Add("User", szUser);
                        psCommand.Parameters.Add("AccessRights", szAccessRight);
                        psCommand.Parameters.Add("Confirm", false);

                        if (RunCommand(psCommand) == null)
                        {
                            success = false;
                            // Builds a comma-separated list of the failures: after trustees a and
                            // b fail, szFailed reads "a (error1), b (error2)". Each error log
                            // entry carries the list as it stands at that point.
                            szFailed = szFailed + (szFailed == "" ? "" : ", ") + szUser + " (" + (string)GetErrorMessage(powerShellEngine) + ")";
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Add-MailboxPermission", "Identity " + szMailbox + ", User " + szUser, Logging.resType.Error, szFailed);
                        }
                        else if (logger != null)
                        {
                            logger.Log(Logging.actType.SystemOps, "Add-MailboxPermission", "Identity " + szMailbox + ", User " + szUser, Logging.resType.Success);
                        }
                    }

                    // statusMessage is set only when at least one grant failed, so after full
                    // success it stays empty.
                    if (!success)
                        statusMessage = "The permission " + szAccessRight + " on " + szMailbox + " could not be granted to: " + szFailed;
                }
                else
                {
                    success = false;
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
                    logger.Log(Logging.actType.SystemOps, "Add-MailboxPermission", "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>
        /// Removes a mail user from the target (Remove-MailUser), so the mailbox can be moved in
        /// its place.
        /// </summary>
        public bool RemoveRecipient(string szDomainName, string szMailbox, bool msOnline = false, bool mfaEnabled = false)
        {
            Command psCommand = new Command("Remove-MailUser");
            psCommand.Parameters.Add("Identity", szMailbox);
            psCommand.Parameters.Add("Confirm", false);
            return RunOnExchange(psCommand, szDomainName, szMailbox, (string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline, mfaEnabled);
        }

        /// <summary>
        /// Removes every explicit permission on a mailbox (Get-MailboxPermission, then
        /// Remove-MailboxPermission for each entry that is neither inherited nor the mailbox's own
        /// SELF entry). sourceExchange picks the side, as in MailboxExists. True when every entry
        /// was removed (also when there was none).
        /// </summary>
        public bool RemoveAllPermissions(string szMailbox, string szDomainName, bool sourceExchange, bool msOnline = false, bool mfaEnabled = false)
        {
            // Stays false until the permission read succeeds, so a failed connection or a failed
            // read returns false.
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            // sourceExchange selects both the credentials and the server, so all three values
            // always come from the same side.
            string szAdmin = (string)(sourceExchange ? GetSourceExchangeAdmin(registryValues) : GetTargetExchangeAdmin(registryValues));
            string szAdminPwd = (string)(sourceExchange ? GetSourceExchangeAdminPwd(registryValues) : GetTargetExchangeAdminPwd(registryValues));
            string szServer = (string)(sourceExchange ? GetSourceExchange(registryValues) : GetTargetExchange(registryValues));

            try
            {
                if (mfaEnabled ? OpenMfaRemoteRunspace(szAdmin, szAdminPwd, szServer) : OpenRemoteRunspace(szAdmin, szAdminPwd, szServer, msOnline))
                {
                    Command psCommand = new Command("Get-MailboxPermission");
                    psCommand.Parameters.Add("Identity", szMailbox);

                    ICollection<PSObject> psObjects = RunCommand(psCommand);

                    if (psObjects == null)
                    {
                        statusMessage = "The permissions of the mailbox " + szMailbox + " could not be read: " + (string)GetErrorMessage(powerShellEngine);
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Get-MailboxPermission", "Identity " + szMailbox, Logging.resType.Error, statusMessage);
                    }
                    else
                    {
                        // Set before the loop, so a mailbox with no removable entries reports
                        // true. Any failed removal turns it false, but the loop still goes on.
                        success = true;

                        foreach (PSObject psObject in psObjects)
                        {
                            string szUser = MemberText(psObject, "User");

                            if (szUser == "" || string.Equals(szUser, "NT AUTHORITY\\SELF", StringComparison.OrdinalIgnoreCase))
                                continue;
                            if (string.Equals(MemberText(psObject, "IsInherited"), "True", StringComparison.OrdinalIgnoreCase))
                                continue;

                            Command removeCommand = new Command("Remove-MailboxPermission");
                            removeCommand.Parameters.Add("Identity", szMailbox);
                            removeCommand.Parameters.Add("User", szUser);
                            // Passes the rights exactly as the entry's text was read, so each
                            // removal targets that entry's full set of rights.
                            removeCommand.Parameters.Add("AccessRights", MemberText(psObject, "AccessRights"));
                            removeCommand.Parameters.Add("Confirm", false);

                            if (RunCommand(removeCommand) == null)
                            {
                                success = false;
                                // Overwritten on each failure, so after several failures
                                // statusMessage holds only the last one; the log keeps each of
                                // them.
                                statusMessage = "The permission of " + szUser + " on " + szMailbox + " could not be removed: " + (string)GetErrorMessage(powerShellEngine);
                                if (logger != null)
                                    logger.Log(Logging.actType.SystemOps, "Remove-MailboxPermission", "Identity " + szMailbox + ", User " + szUser, Logging.resType.Error, statusMessage);
                            }
                            else if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, "Remove-MailboxPermission", "Identity " + szMailbox + ", User " + szUser, Logging.resType.Success);
                            }
                        }
                    }
                }
                else
                {
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Connect-Exchange", szServer, Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                success = false;
                statusMessage = ex.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Remove-MailboxPermission", "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>
        /// Reads the move request of a mailbox on the target (Get-MoveRequest). Returns the
        /// request object, or null when there is none or it could not be read. The connection
        /// follows the stored target: a target of server type 1 is online, TargetMFA picks MFA.
        /// </summary>
        public Object GetMoveRequest(string szMailbox, string szDomainName)
        {
            Object moveRequest = null;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // The connection mode comes from the stored target settings rather than
                // parameters: server type 1 means online. A null registryValues leaves MFA off.
                bool msOnline = GetTargetServerType(registryValues) == 1;
                bool mfaEnabled = registryValues != null && registryValues.TargetMFA != 0;
                bool connected;

                if (!mfaEnabled)
                    connected = OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline);
                else
                    connected = OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues));

                if (connected)
                {
                    Command psCommand = new Command("Get-MoveRequest");
                    psCommand.Parameters.Add("Identity", szMailbox);

                    ICollection<PSObject> psObjects = RunCommand(psCommand);

                    // An empty collection is treated as "no request" and logged as Information,
                    // not Error. Only the first returned object is kept.
                    if (psObjects != null && psObjects.Count > 0)
                    {
                        foreach (PSObject psObject in psObjects)
                        {
                            moveRequest = psObject;
                            break;
                        }
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Get-MoveRequest", "Identity " + szMailbox, Logging.resType.Success);
                    }
                    else
                    {
                        statusMessage = "No move request found for: " + szMailbox;
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Get-MoveRequest", "Identity " + szMailbox, Logging.resType.Information, "No move request");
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
                moveRequest = null;
                statusMessage = ex.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Get-MoveRequest", "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return moveRequest;
        }

        /// <summary>
        /// Starts a new remote move of the mailbox into the target. A move request read earlier
        /// by GetMoveRequest is removed first (Remove-MoveRequest), since a mailbox holds only one;
        /// then New-MoveRequest -Remote runs against the stored source host with the source
        /// admin's credential, delivering to the target SMTP domain, in the batch szBatchPrefix +
        /// mailbox. Connects like CheckAndUpdateMailboxGUIDex.
        /// </summary>
        public bool StartNewMoveRequest(string szDomainName, string szMailbox, Object existingMoveRequest, string szBatchPrefix, bool msOnline = true, bool connectOnline = true, bool mfaEnabled = false)
        {
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                bool connected;

                if (msOnline && connectOnline)
                {
                    if (mfaEnabled)
                        connected = OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues));
                    else
                        connected = OpenRemoteRunspaceAndImport((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline, connectOnline);
                }
                else
                    connected = OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), false);

                if (connected)
                {
                    // Starts true so that a call without an earlier request goes straight to
                    // New-MoveRequest.
                    bool removed = true;

                    // Only the null check is used. The object's contents are ignored and the
                    // removal goes by mailbox identity.
                    if (existingMoveRequest != null)
                    {
                        Command removeCommand = new Command("Remove-MoveRequest");
                        removeCommand.Parameters.Add("Identity", szMailbox);
                        removeCommand.Parameters.Add("Confirm", false);

                        // If the old request cannot be removed, the new one is not attempted and
                        // the method returns false.
                        if (RunCommand(removeCommand) == null)
                        {
                            removed = false;
                            statusMessage = "The existing move request of " + szMailbox + " could not be removed: " + (string)GetErrorMessage(powerShellEngine);
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Remove-MoveRequest", "Identity " + szMailbox, Logging.resType.Error, statusMessage);
                        }
                        else if (logger != null)
                        {
                            logger.Log(Logging.actType.SystemOps, "Remove-MoveRequest", "Identity " + szMailbox, Logging.resType.Success);
                        }
                    }

                    if (removed)
                    {
                        // The remote side of the move is the source, so the source admin's name
                        // and password form the credential New-MoveRequest uses to reach the
                        // source host.
                        PSCredential credential = new PSCredential((string)GetSourceExchangeAdmin(registryValues), (System.Security.SecureString)ToSecureString(GetSourceExchangeAdminPwd(registryValues)));

                        Command psCommand = new Command("New-MoveRequest");
                        psCommand.Parameters.Add("Identity", szMailbox);
                        psCommand.Parameters.Add("Remote", true);
                        psCommand.Parameters.Add("RemoteHostName", GetSourceHostName(registryValues));
                        psCommand.Parameters.Add("RemoteCredential", credential);
                        psCommand.Parameters.Add("TargetDeliveryDomain", GetTargetSmtp(registryValues));
                        // One batch per mailbox: prefix "Wave1_" and mailbox "jdoe" give batch
                        // "Wave1_jdoe".
                        psCommand.Parameters.Add("BatchName", szBatchPrefix + szMailbox);

                        ICollection<PSObject> psObjects = RunCommand(psCommand);

                        // Success requires at least one returned object. An empty but non-null
                        // result fails without error detail, because the engine error text is
                        // appended only when the result is null.
                        if (psObjects != null && psObjects.Count > 0)
                        {
                            success = true;
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "New-MoveRequest", "Identity " + szMailbox + ", BatchName " + szBatchPrefix + szMailbox, Logging.resType.Success);
                        }
                        else
                        {
                            statusMessage = "Failed move request for mailbox: " + szMailbox + (psObjects == null ? " (" + (string)GetErrorMessage(powerShellEngine) + ")" : "");
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "New-MoveRequest", "Identity " + szMailbox, Logging.resType.Error, statusMessage);
                        }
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
                    logger.Log(Logging.actType.SystemOps, "New-MoveRequest", "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>
        /// Copies the custom attributes (extensionAttribute1..15) of the source mailbox's user to
        /// the prepared target user of the same mail nickname, through the directory as
        /// AddSMTP2PreparedMailbox does: the source is read from the source global catalog, the
        /// target written through LDAP on the target domain controller. Empty source values clear
        /// nothing on the target.
        /// </summary>
        public bool CopyMailboxAttributes(string szMailbox, string szDomainName)
        {
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // Holds only the source attributes that have a value. These are the only ones
                // written to the target, so target values with no source counterpart are left as
                // they are.
                Dictionary<string, object> attributes = new Dictionary<string, object>();
                // Deliberately left one parenthesis short: each search appends its own final term
                // and the closing ")". For mailbox jdoe the source filter becomes
                // "(&(objectClass=user)(objectCategory=person)(mailNickname=jdoe)(msExchMailboxGuid=*))".
                // The nickname is escaped so that LDAP filter characters in it cannot change the
                // filter.
                string szFilter = "(&(objectClass=user)(objectCategory=person)(mailNickname=" + EscapeLdapFilterValue(szMailbox) + ")";

                using (DirectoryEntry sourceEntry = new DirectoryEntry(@"GC://" + (string)GetSourceDC(registryValues), (string)GetSourceDCAdmin(registryValues), (string)GetSourceDCAdminPwd(registryValues), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing))
                using (DirectorySearcher searcher = new DirectorySearcher(sourceEntry))
                {
                    searcher.Filter = szFilter + "(msExchMailboxGuid=*))";
                    // Loads only the 15 custom attributes, so the search result carries nothing
                    // else.
                    for (int i = 1; i <= 15; i++)
                        searcher.PropertiesToLoad.Add("extensionAttribute" + i);

                    SearchResult sourceResult = searcher.FindOne();
                    if (sourceResult == null)
                    {
                        statusMessage = String.Format("Cannot find source user {0}", szMailbox);
                    }
                    else
                    {
                        for (int i = 1; i <= 15; i++)
                        {
                            string szName = "extensionAttribute" + i;
                            // Attributes that are absent are skipped. Only the first value is
                            // taken, which fits these single-valued attributes.
                            if (sourceResult.Properties.Contains(szName) && sourceResult.Properties[szName].Count > 0)
                                attributes[szName] = sourceResult.Properties[szName][0];
                        }
                    }
                }

                // statusMessage doubles as a flag here: it is still empty only when the source
                // user was found, so a missing source skips the target search and returns false.
                if (statusMessage == string.Empty)
                {
                    using (DirectoryEntry targetEntry = new DirectoryEntry(@"LDAP://" + (string)GetTargetDomainController(registryValues), (string)GetTargetDCAdmin(registryValues), (string)GetTargetDCAdminPwd(registryValues), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing))
                    using (DirectorySearcher searcher = new DirectorySearcher(targetEntry))
                    {
                        // The target search differs from the source search only in this final
                        // term, which is built around msExchMailboxGuid.
                        searcher.Filter = szFilter + "(!msExchMailboxGuid=*))";

                        SearchResult targetResult = searcher.FindOne();
                        if (targetResult == null)
                        {
                            statusMessage = String.Format("Cannot find target user {0}", szMailbox);
                        }
                        else
                        {
                            using (DirectoryEntry userEntry = targetResult.GetDirectoryEntry())
                            {
                                // Only the staged values are assigned. The target keeps its own
                                // values for attributes the source left empty.
                                foreach (KeyValuePair<string, object> attribute in attributes)
                                    userEntry.Properties[attribute.Key].Value = attribute.Value;

                                // Skips the directory write when nothing was staged. The method
                                // still reports success, with a logged count of 0.
                                if (attributes.Count > 0)
                                    userEntry.CommitChanges();
                            }
                            success = true;
                        }
                    }
                }

                if (logger != null)
                {
                    if (success)
                        logger.Log(Logging.actType.SystemOps, "CopyMailboxAttributes", String.Format("User {0}: {1} attributes copied", szMailbox, attributes.Count), Logging.resType.Success);
                    else
                        logger.Log(Logging.actType.SystemOps, "CopyMailboxAttributes", String.Format("User {0}", szMailbox), Logging.resType.Information, statusMessage);
                }
            }
            catch (Exception ex)
            {
                success = false;
                statusMessage = ex.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "CopyMailboxAttributes", String.Format("User {0}", szMailbox), Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>
        /// Moves the target user of the mailbox (found by its mail nickname through LDAP on the
        /// target domain controller, as CopyMailboxAttributes does) into the organisational unit
        /// szOrganizationalUnit (a distinguished name).
        /// </summary>
        public bool MoveToOrganizationalUnit(string szMailbox, string szDomainName, string szOrganizationalUnit)
        {
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // Reused below as the base of the organisational unit path, so the user and the OU
                // are reached through the same domain controller.
                string szDomainCtx = @"LDAP://" + (string)GetTargetDomainController(registryValues);

                using (DirectoryEntry targetEntry = new DirectoryEntry(szDomainCtx, (string)GetTargetDCAdmin(registryValues), (string)GetTargetDCAdminPwd(registryValues), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing))
                using (DirectorySearcher searcher = new DirectorySearcher(targetEntry))
                {
                    // Unlike CopyMailboxAttributes, this filter has no msExchMailboxGuid term, so
                    // it matches the target user whether or not it has a mailbox.
                    searcher.Filter = "(&(objectClass=user)(objectCategory=person)(mailNickname=" + EscapeLdapFilterValue(szMailbox) + "))";

                    SearchResult targetResult = searcher.FindOne();
                    if (targetResult == null)
                    {
                        statusMessage = String.Format("Cannot find target user {0}", szMailbox);
                    }
                    else
                    {
                        using (DirectoryEntry userEntry = targetResult.GetDirectoryEntry())
                        using (DirectoryEntry unitEntry = new DirectoryEntry(szDomainCtx + "/" + szOrganizationalUnit, (string)GetTargetDCAdmin(registryValues), (string)GetTargetDCAdminPwd(registryValues), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing))
                        {
                            userEntry.MoveTo(unitEntry);
                        }
                        success = true;
                    }
                }

                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "MoveToOrganizationalUnit", String.Format("User {0}, OU {1}", szMailbox, szOrganizationalUnit), success ? Logging.resType.Success : Logging.resType.Information, statusMessage);
            }
            catch (Exception ex)
            {
                success = false;
                statusMessage = ex.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "MoveToOrganizationalUnit", String.Format("User {0}, OU {1}", szMailbox, szOrganizationalUnit), Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>
        /// Sets the remote routing address of the target's remote mailbox to szMailbox@szRoutingDomain
        /// (Set-RemoteMailbox), connecting to the target Exchange with the given credential.
        /// </summary>
        public bool SetRemoteRouting(string szMailbox, string szDomainName, string szRoutingDomain, string szUser, string szPassword)
        {
            Command psCommand = new Command("Set-RemoteMailbox");
            psCommand.Parameters.Add("Identity", szMailbox);
            psCommand.Parameters.Add("RemoteRoutingAddress", szMailbox + "@" + szRoutingDomain);
            // Uses the caller's credential rather than the stored target admin, and always a plain
            // runspace that is not online, without MFA.
            return RunOnExchange(psCommand, szDomainName, szMailbox, szUser, szPassword, (string)GetTargetExchange(registryValues), false, false);
        }

        /// <summary>
        /// Adds the source mailbox to the migration group, the MigrationGroup setting, on the source
        /// Exchange (Add-DistributionGroupMember). szExchange is the move dialog's Exchange text.
        /// </summary>
        public bool AddToMigrationGroup(string szMailbox, string szDomainName, string szExchange)
        {
            Command psCommand = new Command("Add-DistributionGroupMember");
            // registryValues is dereferenced before RunOnExchange's try block, so a null
            // registryValues throws to the caller instead of setting statusMessage.
            psCommand.Parameters.Add("Identity", registryValues.MigrationGroup);
            psCommand.Parameters.Add("Member", szMailbox);
            psCommand.Parameters.Add("Confirm", false);
            // Always targets the source Exchange with a plain runspace that is not online;
            // szExchange does not take part.
            return RunOnExchange(psCommand, szDomainName, szMailbox, (string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), false, false);
        }

        /// <summary>
        /// Marks the source mailbox as moved: the source user (found by its mail nickname through
        /// the source global catalog, as AddSMTP2SourceMailbox does) gets the status name Moved in
        /// extensionAttribute1 (Exchange's CustomAttribute1).
        /// </summary>
        public bool SetSourceMailboxAsMoved(string szMailbox, string szDomainName)
        {
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                using (DirectoryEntry sourceEntry = new DirectoryEntry(@"GC://" + (string)GetSourceDC(registryValues), (string)GetSourceDCAdmin(registryValues), (string)GetSourceDCAdminPwd(registryValues), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing))
                using (DirectorySearcher searcher = new DirectorySearcher(sourceEntry))
                {
                    // Requires msExchMailboxGuid, so only the source user that still has a mailbox
                    // is matched.
                    searcher.Filter = "(&(objectClass=user)(objectCategory=person)(mailNickname=" + EscapeLdapFilterValue(szMailbox) + ")(msExchMailboxGuid=*))";

                    SearchResult sourceResult = searcher.FindOne();
                    if (sourceResult == null)
                    {
                        statusMessage = String.Format("Cannot find source user {0}", szMailbox);
                    }
                    else
                    {
                        using (DirectoryEntry userEntry = sourceResult.GetDirectoryEntry())
                        {
                            // The enum name is written as text ("Moved") and replaces whatever
                            // extensionAttribute1 held. CopyMailboxAttributes copies
                            // extensionAttribute1 as well, so running it after this step carries
                            // "Moved" to the target.
                            userEntry.Properties["extensionAttribute1"].Value = _MoveStatus.Moved.ToString();
                            userEntry.CommitChanges();
                        }
                        success = true;
                    }
                }

                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "SetSourceMailboxAsMoved", String.Format("User {0}", szMailbox), success ? Logging.resType.Success : Logging.resType.Information, statusMessage);
            }
            catch (Exception ex)
            {
                success = false;
                statusMessage = ex.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "SetSourceMailboxAsMoved", String.Format("User {0}", szMailbox), Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>
        /// Adds the address alias@szSmtpDomain (alias: the mailbox name up to any '@') to the
        /// target mail user (Set-MailUser -EmailAddresses @{Add=...}).
        /// </summary>
        public bool AddSmtpAddress(string szDomainName, string szMailbox, string szSmtpDomain, bool msOnline = false, bool mfaEnabled = false)
        {
            // szMailbox must not be null: the split runs before RunOnExchange's try block, so an
            // exception here reaches the caller.
            Hashtable addresses = new Hashtable();
            addresses.Add("Add", "smtp:" + szMailbox.Split('@')[0] + "@" + szSmtpDomain);

            Command psCommand = new Command("Set-MailUser");
            psCommand.Parameters.Add("Identity", szMailbox);
            psCommand.Parameters.Add("EmailAddresses", addresses);
            return RunOnExchange(psCommand, szDomainName, szMailbox, (string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline, mfaEnabled);
        }

        /// <summary>
        /// Mail-enables the target user with the external address alias@szName (Enable-MailUser).
        /// </summary>
        public bool EnableMailUser(string szDomainName, string szMailbox, string szName, bool msOnline = false, bool mfaEnabled = false)
        {
            Command psCommand = new Command("Enable-MailUser");
            psCommand.Parameters.Add("Identity", szMailbox);
            psCommand.Parameters.Add("ExternalEmailAddress", szMailbox.Split('@')[0] + "@" + szName);
            return RunOnExchange(psCommand, szDomainName, szMailbox, (string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline, mfaEnabled);
        }

        /// <summary>
        /// Runs the configured pre-migration script (preMigrationScript) on the source Exchange with
        /// the mailbox, its domain and the user principal name as parameters.
        /// </summary>
        public bool RunPreMigrationTask(string szMailbox, string szDomainName, string szUserPrincipalName)
        {
            // The command name is the configured setting, so it can be a script path or a command
            // name. That command must accept parameters named Mailbox, DomainName and
            // UserPrincipalName for the call to bind.
            Command psCommand = new Command(registryValues.preMigrationScript);
            psCommand.Parameters.Add("Mailbox", szMailbox);
            psCommand.Parameters.Add("DomainName", szDomainName);
            psCommand.Parameters.Add("UserPrincipalName", szUserPrincipalName);
            return RunOnExchange(psCommand, szDomainName, szMailbox, (string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), false, false);
        }

        /// <summary>
        /// Connects to szServer with the given admin (MFA session when mfaEnabled, else a remote
        /// runspace, online when msOnline), runs one command and logs it. True when the command
        /// wrote no PowerShell error; otherwise false, with the errors in statusMessage.
        /// </summary>
        private bool RunOnExchange(Command psCommand, string szDomainName, string szMailbox, string szAdmin, string szAdminPwd, string szServer, bool msOnline, bool mfaEnabled)
        {
            bool success = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // The connection is chosen by the caller's flags. When MFA is on, msOnline is
                // ignored because the MFA session takes no online flag.
                if (mfaEnabled ? OpenMfaRemoteRunspace(szAdmin, szAdminPwd, szServer) : OpenRemoteRunspace(szAdmin, szAdminPwd, szServer, msOnline))
                {
                    // The errors come back as text, so a command that wrote any fails.
                    string szErrors;
                    if (powerShellEngine.PipelineInvokeRemotePS(psCommand, out szErrors) == null || !String.IsNullOrEmpty(szErrors))
                    {
                        // Prefers the command's own error text and falls back to the engine's
                        // error message only when szErrors is null.
                        statusMessage = psCommand.CommandText + " failed for " + szMailbox + ": " + (szErrors ?? (string)GetErrorMessage(powerShellEngine));
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, psCommand.CommandText, "Identity " + szMailbox, Logging.resType.Error, statusMessage);
                    }
                    else
                    {
                        success = true;
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, psCommand.CommandText, "Identity " + szMailbox, Logging.resType.Success);
                    }
                }
                else
                {
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Connect-Exchange", szServer, Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                success = false;
                statusMessage = ex.Message;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, psCommand.CommandText, "Identity " + szMailbox, Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
                CloseLog(logger);

            return success;
        }

        /// <summary>The text of a member of a PowerShell result object, "" when it is missing or null.</summary>
        private static string MemberText(PSObject psObject, string szName)
        {
            // PSObject.Members returns null for a missing member name, which is why the result is
            // checked for null here before its value is read.
            PSMemberInfo member = psObject.Members[szName];
            if (member == null || member.Value == null)
                return "";
            return member.Value.ToString();
        }
    }
}
