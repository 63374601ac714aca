/*
 * Retrieves mailbox permission entries, groups and group members through a remote PowerShell
 * runspace and converts each returned PSObject into MailboxItem, GroupItem or member-name entries
 * appended to caller-supplied lists. Each public method follows the same sequence: it clears
 * statusMessage, writes the domain to the log, opens a runspace (MFA or plain), runs one cmdlet
 * through RunCommand, maps the results, and closes the logger before returning. GetAllGroups opens
 * the runspace once and then calls GetGroupMembers for every group with alreadyConnected set, so
 * the member query reuses that session. Failures are not thrown to callers: they become a false
 * return plus text in the shared statusMessage field, taken from powerShellEngine.ErrorMsg or the
 * caught exception.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Principal;

namespace MbxMigLib
{    
    /// <summary>
    /// Class to interface with Active Directory and Exchange On-Premise using PowerShell
    /// </summary>
    public partial class MbxMigOperations
    {
        /// <summary>
        /// Get mailboxes with move permissions enabled, matching search criteria
        /// </summary>
        /// <param name="exgServer">Exchange Server</param>
        /// <param name="exgAdmin">Exchange Server Administrator</param>
        /// <param name="exgPwd">Password of the Administrator</param>
        /// <param name="szDomainName">Domain name</param>
        /// <param name="szOrgUnitName">Organizational Unit Name</param>
        /// <param name="mailboxList">List for storing the mailboxes</param>
        /// <param name="msOnline">True if the operations are performed on Microsoft Online Exchange Infrastructure from Command Line, False otherwise</param>
        /// <param name="mfaEnabled">Value indicating if the operations are performed on MFA account</param>
        /// <returns>True if the retrieval is successful, False otherwise</returns>
        public bool GetAllMoveMailboxesEx(string exgServer, string exgAdmin, string exgPwd, string szDomainName, string szOrgUnitName, ref List<MailboxItem> mailboxList, bool msOnline, bool mfaEnabled)
        {
            // Stays false unless the cmdlet returns at least one record, so an empty result yields
            // false even though no error occurred.
            bool bResult = false;
            MailboxItem mbxInfo;
            // Holds the raw identity value from each record, later cut down to the text between
            // the first '=' and the first ','.
            string szTrustee = "";
            int equalPos, commaPos;

            // statusMessage is shared by all methods of this class, so it is reset here to keep a
            // message from an earlier call from being reported for this one.
            statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                // Connects through the MFA path when mfaEnabled is set, otherwise through a remote
                // runspace that honours msOnline; MFA ignores msOnline here. A false result skips
                // all querying and reports powerShellEngine.ErrorMsg.
                if ((mfaEnabled ? OpenMfaRemoteRunspace(exgAdmin, exgPwd, exgServer) : OpenRemoteRunspace(exgAdmin, exgPwd, exgServer, msOnline)))
                {
                    ///Now execute the command                    
                    Command execCommand = new Command("Get-ADPermission");

                    // On premises the query is limited to the given organizational unit; with
                    // msOnline set, no scope parameter is added and the cmdlet runs without that
                    // restriction.
                    if (!msOnline)
                    {
                        execCommand.Parameters.Add("OrganizationalUnit", szOrgUnitName);

                    }
                    // A null collection and an empty collection are handled separately below: null
                    // gets a resource-formatted "unable" message, empty gets a fixed "no users"
                    // message, and both return false.
                    ICollection<PSObject> results = RunCommand(execCommand);

                    if (results != null)
                    {
                        if (results.Count > 0)
                        {
                            foreach (PSObject psObject in results)
                            {
                                // Records whose value for either key read below is null are
                                // skipped entirely and never reach mailboxList, so the list can be
                                // shorter than the result set.
                                if (psObject.Members[GetResourceString(5232)].Value == null)
                                    continue;

                                if (psObject.Members[GetResourceString(5258)].Value == null)
                                    continue;

                                mbxInfo = new MailboxItem();

                                SetMailboxDisplayName(mbxInfo, psObject.Members[GetResourceString(5232)].Value.ToString());

                                SetMailboxMoveStatus(mbxInfo, psObject.Members[GetResourceString(5258)].Value.ToString());

                                // The identity is read without a null check, unlike the two
                                // members tested above.
                                szTrustee = (psObject.Members[GetResourceString(5274)].Value.ToString());

                                equalPos = szTrustee.IndexOf('=');

                                commaPos = szTrustee.IndexOf(',');

                                // Shortened only when both '=' and ',' occur; for example
                                // "CN=Sales,OU=Staff,DC=corp" gives equalPos 2 and commaPos 8, so
                                // Substring(3, 5) yields "Sales". Without either character the
                                // whole value is kept.
                                if (commaPos != -1 && equalPos != -1)
                                    szTrustee = szTrustee.Substring(equalPos + 1, commaPos - (equalPos + 1));
                                ///Get the Group Name

                                SetMailbox2(mbxInfo, szTrustee);

                                SetMailboxGuid(mbxInfo, psObject.Members[GetResourceString(5312)].Value.ToString());
                                // Items are appended, so entries already in the caller's list are
                                // kept and a reused list accumulates results across calls.
                                mailboxList.Add(mbxInfo);

                                if(logger!=null)
                                {
                                    logger.Log(Logging.actType.SystemOps,"Get-ADPermission",string.Format("Loaded mailbox for account {0},{1},{2},{3}",szOrgUnitName,GetMailbox(mbxInfo),GetMailboxGuid(mbxInfo),GetMailboxMoveStatus(mbxInfo)),Logging.resType.Success);
                                }

                            }
                            // Set only after every record has been processed; an exception
                            // part-way leaves the items added so far in mailboxList while the
                            // method returns false.
                            bResult = true;

                        }
                        else
                        {
                            statusMessage = "There aren't any users with Full Access or Send As permissions to a mailbox in Organization Unit " + szOrgUnitName;
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Get-ADPermission", (string)FormatOneValue(GetResourceString(5508), szOrgUnitName), Logging.resType.Information, "No Records Found");
                        }
                    }
                    else
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(5528), szOrgUnitName);
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Get-ADPermission", (string)FormatOneValue(GetResourceString(5508), szOrgUnitName), Logging.resType.Information, GetResourceString(4608));
                    }
                }
                else
                {
                    // Reached when the runspace could not be opened; no cmdlet runs, and the
                    // engine's error text becomes the status message.
                    bResult = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "PowerShell", exgServer, Logging.resType.Error, statusMessage);
                }

            }
            catch (Exception ex)
            {
                bResult = false;
                statusMessage = (string)GetExceptionMessage(ex);
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Get-ADPermission", (string)FormatOneValue(GetResourceString(5508), szOrgUnitName), Logging.resType.Exception, statusMessage);
            }

            // The logger is closed on every path, including the exception path, because this check
            // sits after the try/catch.
            if (logger != null)
            {
                logger.Close();
            }
            return bResult;
        }

        /// <summary>
        /// Get Groups from the Active Directory
        /// </summary>
        /// <param name="szDomainName">Domain name for password change</param>
        /// <param name="groupList">List of groups</param>
        /// <param name="msOnline">Flag indicating if operations are performed on Microsoft Online Exchange. <b>Default value is False</b></param>
        /// <param name="mfaEnabled">Value indicating if the operations are performed on MFA account</param>
        /// <returns>True on success. False otherwise</returns>
        public bool GetAllGroups(string szDomainName, ref List<GroupItem> groupList,bool msOnline=false,bool mfaEnabled=false)
        {
            // Like the mailbox query, this becomes true only when at least one group was returned
            // and mapped without an exception.
            bool bResult = false;
            GroupItem groupInfo;
            string szIdentityName = "";
            string szGroupType;
            int equalPos, commaPos;
            // Recreated for each group so every GroupItem gets its own member list instead of
            // sharing one.
            List<string> groupMemberList = null;

            statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                // Unlike GetAllMoveMailboxesEx, the credentials and server come from
                // registryValues rather than from parameters; the same source is used by
                // GetGroupMembers when it opens its own runspace.
                if ((mfaEnabled ? OpenMfaRemoteRunspace(registryValues.TargetExchangeAdmin,registryValues.TargetExchangeAdminPwd,registryValues.TargetExchange) : OpenRemoteRunspace(registryValues.TargetExchangeAdmin, registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange,msOnline)))
                {
                    ///Now execute the command                    
                    Command execCommand = new Command("Get-ADGroup");

                    // On premises the query gets a domain-based parameter built from a resource
                    // format and a Filter of "*"; with msOnline neither is added.
                    if(!msOnline)
                    {
                        execCommand.Parameters.Add(GetResourceString(4382), FormatOneValue(GetResourceString(5638), szDomainName));
                        execCommand.Parameters.Add("Filter", "*");
                    }
                    ICollection<PSObject> results = RunCommand(execCommand);

                    if (results != null)
                    {
                        if (results.Count > 0)
                        {
                            foreach (PSObject psObject in results)
                            {
                                groupInfo = new GroupItem();

                                // Every member read in this loop is dereferenced without a null
                                // check, so a missing value raises an exception that ends the loop
                                // and lands in the catch block.
                                SetGroupDisplayName(groupInfo, psObject.Members[GetResourceString(5232)].Value.ToString());

                                SetGroupSamAccountName(groupInfo, psObject.Members[GetResourceString(5698)].Value.ToString());

                                SetGroupManagedBy(groupInfo, psObject.Members[GetResourceString(5730)].Value.ToString());

                                SetGroupPrimarySmtpAddress(groupInfo, psObject.Members[GetResourceString(4700)].Value.ToString());

                                SetGroupSenderAuth(groupInfo, ObjectToBool(psObject.Members[GetResourceString(5752)].Value));

                                szGroupType = psObject.Members[GetResourceString(5824)].Value.ToString();

                                // The group-type value is split at its first comma: "Universal,
                                // SecurityEnabled" gives scope "Universal" and type "
                                // SecurityEnabled" (the text after the comma, including its
                                // leading space).
                                commaPos = szGroupType.IndexOf(',');

                                if (commaPos != -1)
                                {
                                    SetGroupScope(groupInfo, szGroupType.Substring(0, commaPos));
                                    SetGroupType(groupInfo, szGroupType.Substring(commaPos + 1, szGroupType.Length - (commaPos + 1)));
                                }
                                else
                                {
                                    // With no comma the whole value is taken as the scope and the
                                    // type falls back to a resource-defined default.
                                    SetGroupScope(groupInfo, szGroupType);
                                    SetGroupType(groupInfo, GetResourceString(5846));
                                }

                                TrimString(GetGroupScope(groupInfo));
                                TrimString(GetGroupType(groupInfo));

                                szIdentityName = psObject.Members[GetResourceString(5274)].Value.ToString();

                                // The unshortened identity is kept here because the member lookup
                                // below needs it, while the stored group name is the shortened
                                // form.
                                string szGroupIdentity = szIdentityName;

                                equalPos = szIdentityName.IndexOf('=');

                                commaPos = szIdentityName.IndexOf(',');

                                // Same first-value extraction as for mailboxes:
                                // "CN=Admins,OU=Groups" becomes "Admins". This short name is stored
                                // as the group name; the member query is given the full identity.
                                if (commaPos != -1 && equalPos != -1)
                                    szIdentityName = szIdentityName.Substring(equalPos + 1, commaPos - (equalPos + 1));
                                ///Get the Group Name

                                SetGroupName(groupInfo, szIdentityName);

                                // Every group is tagged with the same szDomainName passed in, not
                                // with a value read from the record.
                                SetGroupAcceptedDomain(groupInfo, szDomainName);

                                // The empty list is attached before the lookup, so a group whose
                                // member query fails or finds nothing still carries an empty,
                                // non-null Members list.
                                groupMemberList = new List<string>();
                                groupInfo.Members = groupMemberList;

                                // alreadyConnected is true so the runspace opened above is reused.
                                // The nested call also resets and may set statusMessage, so after
                                // a successful run that field holds whatever the last member
                                // lookup left there.
                                if (GetGroupMembers(szDomainName, szGroupIdentity, ref groupMemberList, true, msOnline,mfaEnabled))
                                {
                                    // GetGroupMembers appends into the same list object passed by
                                    // reference, so this reassignment only matters if the callee
                                    // replaced the reference.
                                    groupInfo.Members = groupMemberList;
                                }

                                groupList.Add(groupInfo);

                                if (logger != null)
                                {
                                    logger.Log(Logging.actType.SystemOps, "Get-ADGroup", string.Format("Loaded group for {0},{1}", szDomainName, GetGroupName(groupInfo)), Logging.resType.Success);
                                }

                            }
                            bResult = true;
                        }
                        else
                        {
                            statusMessage = "There aren't any groups for " + szDomainName;
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, "Get-ADGroup", "Domain Name " + szDomainName, Logging.resType.Information, "No Records Found");
                        }
                    }
                    else
                    {
                        // A null result from RunCommand is reported as an inability to read
                        // groups, distinct from the empty case above.
                        statusMessage = "Unable to get Groups for  " + szDomainName;
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "Get-ADGroup", "Domain Name " + szDomainName, Logging.resType.Information, GetResourceString(4608));
                    }

                }
                else
                {
                    // Connection failure path: nothing is added to groupList and the target server
                    // from registryValues is logged with the engine's error.
                    bResult = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "PowerShell", (string)GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }

            }
            catch (Exception ex)
            {
                bResult = false;
                statusMessage = (string)GetExceptionMessage(ex);
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Get-ADGroup", "Domain Name " + szDomainName, Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
            {
                logger.Close();
            }

            return bResult;
        }


        /// <summary>
        /// Get Group Members
        /// </summary>
        /// <param name="szDomainName">Domain Name</param>
        /// <param name="szGroupName">Group Name</param>
        /// <param name="memberList">List for storing group members</param>
        /// <param name="alreadyConnected">To Connect to the Remote PowerShell Session</param>
        /// <param name="msOnline">Flag indicating if the API operations to be performed using Microsoft Online Exchange</param>
        /// <param name="mfaEnabled">Value indicating if the operations are performed on MFA account</param>
        /// <returns>True on success. False otherwise</returns>
        /// <seealso cref="MbxMigOperations.GetAllGroups"/>
        public bool GetGroupMembers(string szDomainName, string szGroupName, ref List<string>memberList,bool alreadyConnected=false,bool msOnline=false,bool mfaEnabled=false)
        {
            // True only when the cmdlet returns at least one member; an empty group therefore
            // reports false with an explanatory status message.
            bool bResult = false;

            statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                // When alreadyConnected is true, no connection is attempted and the existing
                // runspace is assumed to be open; otherwise the same registry-based MFA or plain
                // connection as GetAllGroups is made here.
                if (alreadyConnected ? true : (mfaEnabled ? OpenMfaRemoteRunspace(registryValues.TargetExchangeAdmin, registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange) : OpenRemoteRunspace(registryValues.TargetExchangeAdmin, registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange,msOnline)))
                {
                    ///Now execute the command                    
                    Command execCommand = new Command("Get-ADGroupMember");
                    // The group is passed by name under a resource-defined parameter name;
                    // GetAllGroups supplies the full distinguished name.
                    execCommand.Parameters.Add(GetResourceString(4382), szGroupName);

                    ICollection<PSObject> results = RunCommand(execCommand);

                    if (results != null)
                    {
                        if (results.Count > 0)
                        {
                            foreach (PSObject psObject in results)
                            {
                                // Only the "Name" value of each member is kept; a member without
                                // that value raises an exception handled by the catch block.
                                string szMember = psObject.Members["Name"].Value.ToString();

                                // memberList is never cleared, so calling this again with the same
                                // list appends duplicates.
                                memberList.Add(szMember);

                                if (logger != null)
                                {
                                    logger.Log(Logging.actType.SystemOps, "Get-ADGroupMember", (string)FormatOneValue(GetResourceString(6200), szGroupName), Logging.resType.Success);
                                }

                            }
                            // Members added before an exception stay in memberList even though the
                            // method then returns false.
                            bResult = true;
                        }
                        else
                        {
                            // Empty group: no members are added and the message is formatted from
                            // a resource string with the group name.
                            statusMessage = (string)FormatOneValue(GetResourceString(6226), szGroupName);
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, GetResourceString(6130), (string)FormatOneValue(GetResourceString(6200), szGroupName), Logging.resType.Information, GetResourceString(4514));
                        }
                    }
                    else
                    {
                        // Null result: reported with a separate resource-formatted message so
                        // callers can tell it apart from an empty group.
                        statusMessage = (string)FormatOneValue(GetResourceString(6338), szGroupName);
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, GetResourceString(6130), (string)FormatOneValue(GetResourceString(6200), szGroupName), Logging.resType.Information, GetResourceString(4608));
                    }

                }
                else
                {
                    // Only reachable when alreadyConnected is false and opening the runspace
                    // failed.
                    bResult = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "PowerShell", (string)GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                bResult = false;
                statusMessage = (string)GetExceptionMessage(ex);
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "Get-ADGroupMember", (string)FormatOneValue(GetResourceString(6200), szGroupName), Logging.resType.Exception, statusMessage);
            }

            // The logger is closed here even when this method runs inside GetAllGroups' loop, so
            // each member lookup ends by closing it.
            if (logger != null)
            {
                logger.Close();
            }

            return bResult;
        }
    }
}
