/*
 * Queries a source mailbox's delegate permissions over a remote PowerShell session and merges each
 * qualifying delegate into the caller's list, or updates a mailbox's addresses. Each method resets
 * the shared statusMessage, logs the domain, opens a runspace (MFA or plain) with values read from
 * registryValues, and runs a command with the mailbox as a parameter. It then branches on a null
 * result, an empty result or a list of entries. CheckSendAs and CheckFullAccess merge into
 * mailboxList by mailbox address and MailboxDependency type, so running both on one list gives one
 * entry per delegate carrying both flags. Exceptions inside the try are caught, recorded in
 * statusMessage, logged, and turned into a false return.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        #region Public Functions

        /// <summary>
        /// Returns true only when the permission query yields at least one entry, even if every
        /// entry is then filtered out. A null or empty result returns false with statusMessage set,
        /// though no exception occurred. The command name, and the member names read from each
        /// entry, switch on mfaEnabled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CheckSendAs(string szDomainName, string szMailbox, ref List<MailboxDependencyItem> mailboxList, bool msOnline = false, bool mfaEnabled = false)
        {
            bool bRetVal = false;
            Command testCommand;
            string szTrustee;
            PSObject psGetUser;
            string szIdentity;

            // statusMessage is instance state shared by all these methods; clearing it keeps a
            // message from an earlier call from surviving a successful one.
            statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                // With MFA the msOnline flag is ignored; both openers take the same three values
                // from registryValues. If the open fails, the else branch reads the error from
                // powerShellEngine.
                if (mfaEnabled ? OpenMfaRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues)) : OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), msOnline))
                {
                    testCommand = new Command(mfaEnabled ? GetResourceString(12806) : GetResourceString(12856));
                    testCommand.Parameters.Add(GetResourceString(4382), szMailbox);

                    // A null result and an empty result are reported differently: null sets the
                    // 13214 message and logs resource 4608, while an empty collection sets 13122
                    // and logs 4514.
                    ICollection<PSObject> resultPerms = RunCommand(testCommand);

                    if (resultPerms != null)
                    {
                        if (resultPerms.Count > 0)
                        {
                            foreach (PSObject perm in resultPerms)
                            {
                                szTrustee = GetMemberString(perm, mfaEnabled ? GetResourceString(12892) : GetResourceString(12910));

                                // Trustees whose lowercased name starts with the 12922 text are
                                // dropped before any lookup is run for them.
                                if (StringStartsWith(ToLowerInvariantText(szTrustee), GetResourceString(12922)))
                                    continue;

                                // Only entries whose second member, lowercased, contains the
                                // expected text are kept; the member name and the text both depend
                                // on mfaEnabled.
                                if (!StringContains(ToLowerInvariantText(GetMemberString(perm, mfaEnabled ? GetResourceString(12950) : GetResourceString(12978))), mfaEnabled ? GetResourceString(13010) : GetResourceString(13026)))
                                    continue;

                                // The script is the 13044 prefix, the trustee and the 13078
                                // suffix, and only its first result object is used. When that is
                                // null the trustee is skipped without a log entry.
                                psGetUser = InvokeScriptFirstResult((string)ConcatThree(GetResourceString(13044), szTrustee, GetResourceString(13078)), mfaEnabled);

                                if (psGetUser != null)
                                {
                                    GetMemberString(psGetUser, GetResourceString(5274));
                                    szIdentity = GetMemberString(psGetUser, GetResourceString(4700));

                                    if (StringContains(ToLowerInvariantText(szIdentity), ToLowerInvariantText(szDomainName)))
                                    {
                                        MailboxDependencyItem newItem = new MailboxDependencyItem();
                                        MailboxDependencyItem existingItem = null;
                                        // The mailbox is stored lowercased because the Find below
                                        // compares with ==, which is case-sensitive; without this
                                        // the same trustee in different case would be added twice.
                                        SetMailbox(newItem, ToLowerText(szIdentity));
                                        SetAlreadyMoved(newItem, false);
                                        SetSendOnBehalf(newItem, false);
                                        newItem.SendAs = true;
                                        newItem.FullAccess = false;

                                        // On a match only SendAs is set on the existing item, so a
                                        // FullAccess flag recorded earlier by CheckFullAccess is
                                        // kept.
                                        if ((existingItem = mailboxList.Find(delegate (MailboxDependencyItem item) { return item.Mailbox == newItem.Mailbox && item.Type == MailboxDependencyItem.DependencyType.MailboxDependency; })) != null)
                                            existingItem.SendAs = true;
                                        else
                                            mailboxList.Add(newItem);
                                    }
                                }
                            }

                            // Success is logged even when no item was added.
                            if (logger != null)
                                WriteLog(logger, Logging.actType.SystemOps, GetResourceString(13084), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Success);
                            bRetVal = true;
                        }
                        else
                        {
                            // An empty collection means the query ran but found no entries; the
                            // method returns false without adding to mailboxList.
                            statusMessage = (string)FormatOneValue(GetResourceString(13122), szMailbox);

                            if (logger != null)
                                WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(13084), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4514));
                        }
                    }
                    else
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(13214), szMailbox);

                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(13084), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4608));
                    }
                }
                else
                {
                    // The runspace could not be opened, so nothing was queried and the list is
                    // untouched.
                    bRetVal = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);

                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                // Any items added before the exception stay in mailboxList, even though the call
                // returns false.
                bRetVal = false;
                statusMessage = (string)GetExceptionMessage(ex);

                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(13084), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Exception, statusMessage);
            }

            // The logger is closed on every path that reaches the end, so each call ends its own
            // log session.
            if (logger != null)
                CloseLog(logger);

            return bRetVal;
        }

        /// <summary>
        /// Follows the same flow as CheckSendAs, but the command and member names are fixed.
        /// mfaEnabled changes only the runspace opener and whether the directory check below is
        /// applied. Delegates found are merged with FullAccess set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CheckFullAccess(string szDomainName, string szMailbox, ref List<MailboxDependencyItem> mailboxList, bool msOnline = false, bool mfaEnabled = false)
        {
            bool bRetVal = false;
            Command testCommand;

            statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                if (mfaEnabled ? OpenMfaRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues)) : OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), msOnline))
                {
                    testCommand = new Command(GetResourceString(13282));
                    testCommand.Parameters.Add(GetResourceString(4382), szMailbox);

                    ICollection<PSObject> resultPerms = RunCommand(testCommand);

                    if (resultPerms != null)
                    {
                        if (resultPerms.Count > 0)
                        {
                            // The mailbox itself is resolved once before the loop; its 5274 member
                            // picks the directory entry that is opened for every trustee.
                            PSObject psAdUser = InvokeScriptFirstResult((string)ConcatThree(GetResourceString(13328), szMailbox, GetResourceString(13078)), false);
                            string szDomainMbx = GetMemberString(psAdUser, GetResourceString(5274));

                            foreach (PSObject perm in resultPerms)
                            {
                                string szTrustee = GetMemberString(perm, GetResourceString(12910));

                                // A trustee is kept only if its name does not contain the 13358
                                // text and its second member, lowercased, contains the 13364 text.
                                if (!StringContains(ToLowerInvariantText(szTrustee), GetResourceString(13358)) && StringContains(ToLowerInvariantText(GetMemberString(perm, GetResourceString(12950))), GetResourceString(13364)))
                                {
                                    PSObject psGetUser = InvokeScriptFirstResult((string)ConcatThree(GetResourceString(13044), szTrustee, GetResourceString(13078)), false);

                                    if (psGetUser != null)
                                    {
                                        GetMemberString(psGetUser, GetResourceString(5274));
                                        // The 4700 value becomes the recorded mailbox, while the
                                        // 5274 value is the identity tested against the directory
                                        // property.
                                        string szMbxAddress = GetMemberString(psGetUser, GetResourceString(4700));
                                        String szIdentity = GetMemberString(psGetUser, GetResourceString(5274));

                                        // The entry is opened and disposed once per trustee
                                        // through the using block; szDomainMbx never changes, so
                                        // it is the same entry each time.
                                        using (DirectoryEntry deObject = GetDEObject(szDomainMbx))
                                        {
                                            // Without MFA, a trustee is recorded only if the
                                            // mailbox's 13388 directory property contains the
                                            // trustee's identity. With MFA every trustee passing
                                            // the earlier filter is recorded, but GetDEObject is
                                            // still called.
                                            if (mfaEnabled ? true : PropertyValueContains(GetPropertyByName(GetEntryProperties(deObject), GetResourceString(13388)), szIdentity))
                                            {
                                                MailboxDependencyItem newItem = new MailboxDependencyItem();
                                                SetMailbox(newItem, ToLowerText(szMbxAddress));
                                                SetAlreadyMoved(newItem, false);
                                                SetSendOnBehalf(newItem, false);
                                                newItem.SendAs = false;
                                                newItem.FullAccess = true;

                                                // Merges like CheckSendAs: an existing
                                                // MailboxDependency item for the same address gets
                                                // FullAccess set and keeps its SendAs flag. The
                                                // lookup runs twice with the same predicate.
                                                if (mailboxList.Find(delegate (MailboxDependencyItem item) { return item.Mailbox == newItem.Mailbox && item.Type == MailboxDependencyItem.DependencyType.MailboxDependency; }) != null)
                                                    mailboxList.Find(delegate (MailboxDependencyItem item) { return item.Mailbox == newItem.Mailbox && item.Type == MailboxDependencyItem.DependencyType.MailboxDependency; }).FullAccess = true;
                                                else
                                                    mailboxList.Add(newItem);
                                            }
                                        }
                                    }
                                }
                            }

                            // True here means the permission query returned entries, not that any
                            // trustee was added.
                            if (logger != null)
                                WriteLog(logger, Logging.actType.SystemOps, GetResourceString(13436), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Success);
                            bRetVal = true;
                        }
                        else
                        {
                            // The query ran but returned no entries, so the method returns false
                            // and mailboxList is unchanged.
                            statusMessage = (string)FormatOneValue(GetResourceString(13482), szMailbox);
                            
                            if (logger != null)
                                WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(13436), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4514));
                        }
                    }
                    else
                    {
                        // A null result differs from an empty one only in the message and log text
                        // used.
                        statusMessage = (string)FormatOneValue(GetResourceString(13582), szMailbox);

                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(13436), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4608));
                    }
                }
                else
                {
                    // Without a runspace no command ran, so statusMessage holds the engine's error
                    // instead.
                    bRetVal = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);

                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                // Items merged before the exception stay in mailboxList.
                bRetVal = false;
                statusMessage = (string)GetExceptionMessage(ex);

                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(13436), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Exception, statusMessage);
            }

            // The logger is closed on every path that reaches this line, whatever the outcome.
            if (logger != null)
                CloseLog(logger);

            return bRetVal;
        }

        /// <summary>
        /// Always opens a plain runspace with msOnline false, whatever the other methods were
        /// given. The first command only checks that the mailbox exists. At least one result is
        /// needed before the two changing commands run, and their own results are never inspected.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool CheckAndChangeMailboxStatus(string szDomainName, string szMailbox)
        {
            bool bRetVal = false;
            Command getEXOMailbox;
            ICollection<PSObject> resultOutput;
            string strSM;
            int nAtPos;
            string strDecSM;

            statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                // A failed open skips all three commands and reports the engine error.
                if (OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), false))
                {
                    getEXOMailbox = new Command(GetResourceString(9784));
                    getEXOMailbox.Parameters.Add(GetResourceString(4382), szMailbox);

                    resultOutput = RunCommand(getEXOMailbox);

                    if (resultOutput != null)
                    {
                        if (resultOutput.Count > 0)
                        {
                            getEXOMailbox = new Command(GetResourceString(13658));
                            getEXOMailbox.Parameters.Add(GetResourceString(4382), szMailbox);
                            // Runs the 13658 command with the 6574 parameter set to false before
                            // the address update.
                            getEXOMailbox.Parameters.Add(GetResourceString(6574), false);

                            RunCommand(getEXOMailbox);

                            getEXOMailbox = new Command(GetResourceString(4666));
                            getEXOMailbox.Parameters.Add(GetResourceString(4382), szMailbox);

                            // The 4700 parameter gets the mailbox string unchanged, while the 4740
                            // parameter gets the derived address.
                            strSM = szMailbox;
                            getEXOMailbox.Parameters.Add(GetResourceString(4700), strSM);

                            nAtPos = IndexOfChar(szMailbox, '@');

                            if (nAtPos > -1)
                                strDecSM = (string)ConcatTwo(GetSubstring(szMailbox, 0, nAtPos + 1), GetTargetDomain2(registryValues));
                            else
                                strDecSM = szMailbox;

                            getEXOMailbox.Parameters.Add(GetResourceString(4740), strDecSM);

                            RunCommand(getEXOMailbox);

                            if (logger != null)
                                WriteLog(logger, Logging.actType.SystemOps, GetResourceString(13692), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Success);

                            // Reached only if both commands ran without an exception.
                            bRetVal = true;
                        }
                        else
                        {
                            // An empty existence check means no changes were attempted.
                            statusMessage = (string)FormatOneValue(GetResourceString(13750), szMailbox);

                            if (logger != null)
                                WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(13692), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4514));
                        }
                    }
                    else
                    {
                        // A null result is reported separately from an empty one, with a different
                        // message and log text.
                        statusMessage = (string)FormatOneValue(GetResourceString(13862), szMailbox);

                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(13692), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4608));
                    }
                }
                else
                {
                    // No runspace means no changes were attempted.
                    bRetVal = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);

                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                // If the exception came from the third command, the second has already run and is
                // not undone.
                bRetVal = false;
                statusMessage = (string)GetExceptionMessage(ex);

                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(13692), FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Exception, statusMessage);
            }

            // The logger is closed on every path that reaches this line, as in the other two
            // methods.
            if (logger != null)
                CloseLog(logger);

            return bRetVal;
        }
        #endregion Public Functions
    }
}
