/*
 * Looks up Exchange mailbox and Active Directory data for the migration. PowerShell scripts and
 * commands run over a remote runspace opened with the source Exchange admin settings, and LDAP
 * DirectoryEntry objects are bound against a domain controller using the source DC settings from
 * registryValues. Results go back as return values, while the shared statusMessage field carries
 * error text and is reset at the start of the script and mailbox methods. CheckSendOnBehalf opens
 * the runspace, reads a mailbox's send-on-behalf delegates, and resolves each delegate to a UPN
 * through GetUPN, which issues its own Get-Mailbox through RunCommand.
 */
namespace MbxMigLib
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.DirectoryServices;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    public partial class MbxMigOperations
    {
        /// <summary>
        /// Invokes a PSScript, fetches the error records, if any,
        /// and returns the first pipeline object
        /// </summary>
        /// <param name="szPSScript">The Windows PowerShell script to run</param>
        /// <returns>
        ///     A PSObject that contains the first result of running the PSScript
        /// </returns>
        private PSObject InvokeScriptFirstResult(string szPSScript, bool msOnline = false)
        {
            // oReturn stays null unless the pipeline yields an item, so null covers no connection,
            // no output, or an exception.
            PSObject oReturn = null;
            statusMessage = "";
            // msOnline picks the MFA runspace; otherwise the plain remote runspace is opened with
            // its last argument false. Both use the source Exchange admin name, password and
            // server from registryValues.
            bool bConnected = msOnline
                ? OpenMfaRemoteRunspace(registryValues.SourceExchangeAdmin, registryValues.SourceExchangeAdminPwd, registryValues.SourceExchange)
                : OpenRemoteRunspace(registryValues.SourceExchangeAdmin, registryValues.SourceExchangeAdminPwd, registryValues.SourceExchange, false);
            if (!bConnected)
            {
                return null;
            }

            try
            {
                PipelineReader<object> oErrorReader;
                var oReturns = powerShellEngine.PipelineInvokePSScript(szPSScript, out oErrorReader);
                // Error records are gathered before the results are examined, and a non-empty
                // error list does not stop the first result from being returned.
                if (oErrorReader != null)
                {
                    if (oErrorReader.Count > 0)
                    {
                        // Every pending object in the error reader is examined, and only the
                        // ErrorRecord ones are used. The messages are concatenated with no
                        // separator.
                        Collection<object> cErrors = oErrorReader.ReadToEnd();
                        if (cErrors != null)
                        {
                            foreach (object oError in cErrors)
                            {
                                // Error objects may arrive wrapped in a PSObject, so the
                                // BaseObject is unwrapped before the ErrorRecord cast; objects of
                                // other types cast to null and are skipped.
                                ErrorRecord ehError = (oError is PSObject ? ((PSObject)oError).BaseObject : oError) as ErrorRecord;
                                if (ehError != null)
                                {
                                    statusMessage += ehError.Exception.Message;
                                }
                            }
                        }
                    }
                }
                if (oReturns != null)
                {
                    if (oReturns.Count > 0)
                    {
                        // Only the first item is taken; the loop breaks right after assigning it.
                        foreach (var item in oReturns)
                        {
                            oReturn = item;
                            break;
                        }
                    }
                }
            }
            catch (Exception caughtException)
            {
                // An exception overwrites any error text already concatenated above.
                statusMessage = caughtException.Message;
            }
            return oReturn;
        }

        /// <summary>
        /// Public entry point that binds with the source DC and its admin credentials from
        /// registryValues.
        /// </summary>
        public DirectoryEntry GetDEObject(string szDN)
        {
            return BuildDirectoryEntry(szDN);
        }

        protected DirectoryEntry BuildDirectoryEntry(string szDN)
        {
            return BuildDirectoryEntry(szDN, registryValues.SourceDC, registryValues.SourceDCadmin, registryValues.SourceDCadminPwd);
        }

        /// <summary>
        /// Uses the given server but still the source DC admin credentials.
        /// </summary>
        protected DirectoryEntry BuildDirectoryEntry(string szDN, string szADServer)
        {
            return BuildDirectoryEntry(szDN, szADServer, registryValues.SourceDCadmin, registryValues.SourceDCadminPwd);
        }

        protected DirectoryEntry BuildDirectoryEntry(string szDN, string szADServer, string szADAdmin, string szADPassword)
        {
            DirectoryEntry oReturn = null;

            if (string.IsNullOrEmpty(szDN))
            {
                // Credentials are passed only when both admin and password are non-empty;
                // otherwise the DirectoryEntry binds with no explicit credentials.
                if ((!string.IsNullOrEmpty(szADAdmin)) && (!string.IsNullOrEmpty(szADPassword)))
                {
                    oReturn = new DirectoryEntry("LDAP://" + szADServer, szADAdmin, szADPassword);
                }
                else
                {
                    oReturn = new DirectoryEntry("LDAP://" + szADServer);
                }
                return oReturn;
            }

            // A RootDSE path whose upper-cased text lacks resource string 12248 gets "<ADAuto>"
            // and the domain DN from GetADDomainDN appended before the path is built.
            if (szDN.Contains("LDAP://RootDSE") && !szDN.ToUpperInvariant().Contains(GetResourceString(12248)))
            {
                szDN = szDN + "<ADAuto>" + GetADDomainDN(szADServer);
            }

            if ((!string.IsNullOrEmpty(szADAdmin)) && (!string.IsNullOrEmpty(szADPassword)))
            {
                oReturn = new DirectoryEntry(BuildLdapPath(szDN, szADServer), szADAdmin, szADPassword);
            }
            else
            {
                oReturn = new DirectoryEntry(BuildLdapPath(szDN, szADServer));
            }

            return oReturn;
        }

        private string BuildLdapPath(string szDN, string szADServer)
        {
            if (szDN.StartsWith("LDAP://", StringComparison.OrdinalIgnoreCase))
            {
                szDN = szDN.Substring("LDAP://".Length);
            }
            return "LDAP://" + szADServer + "/" + szDN;
        }

        public string GetADDomainDN(string szDomainController)
        {
            string szReturn = string.Empty;
            try
            {
                // The using block disposes the entry after the read. Any failure, including a null
                // defaultNamingContext value whose ToString throws, leaves the empty string as the
                // result.
                using (DirectoryEntry oDomain = BuildDirectoryEntry("LDAP://RootDSE", szDomainController))
                {
                    szReturn = oDomain.Properties["defaultNamingContext"].Value.ToString();
                }
            }
            catch (Exception caughtException)
            {
                // Unlike the other methods here, the full exception text with stack trace is
                // stored, not just Message.
                statusMessage = caughtException.ToString();
            }
            return szReturn;
        }

        /// <summary>
        /// Produces text such as "Exception: A\nInner exception: B". Only one level of inner
        /// exception is reported, and a null e ends in the catch, returning an empty string.
        /// </summary>
        public static string FormatExceptionDetails(Exception e)
        {
            string szReturn = "";
            try
            {
                szReturn = "Exception: " + e.Message;
                if (e.InnerException != null)
                {
                    szReturn += "\nInner exception: " + e.InnerException.Message;
                }
            }
            catch (Exception)
            {
                // Anything we can do here is to fail the reporting...
            }
            return szReturn;
        }

        /// <summary>
        /// GetUPN gets the UPN for a given user
        /// </summary>
        /// <param name="szMailbox"></param>
        /// <returns>The UPN for the user, or an empty string if not found</returns>
        public string GetUPN(string szMailbox)
        {
            string szReturn = string.Empty;
            statusMessage = string.Empty;
            try
            {
                // GetUPN opens no runspace of its own before calling RunCommand; CheckSendOnBehalf
                // calls it after opening one.
                Command myCommand = new Command("Get-Mailbox");
                myCommand.Parameters.Add("Identity", szMailbox);
                var oReturns = RunCommand(myCommand);
                if (oReturns != null)
                {
                    if (oReturns.Count > 0)
                    {
                        // Every returned object is visited, so with several matches the UPN of the
                        // last one with a non-null value wins.
                        foreach (PSObject oReturn in oReturns)
                        {
                            if (oReturn.Members["UserPrincipalName"].Value != null)
                            {
                                szReturn = oReturn.Members["UserPrincipalName"].Value.ToString();
                            }
                        }
                        logger?.Log(Logging.actType.SystemOps, "Get-Mailbox", "GetUPN(), Get-Mailbox for " + szMailbox, Logging.resType.Success);
                    }
                    else
                    {
                        statusMessage = "GetUPN(), user " + szMailbox + " not found";
                        logger?.Log(Logging.actType.SystemOps, "Get-Mailbox", "GetUPN(), Get-Mailbox for " + szMailbox, Logging.resType.Information, "NoUser");
                    }
                }
                else
                {
                    statusMessage = "GetUPN(), user " + szMailbox + " is null";
                    logger?.Log(Logging.actType.SystemOps, "Get-Mailbox", "GetUPN(), Get-Mailbox for " + szMailbox, Logging.resType.Information, "NoData");
                }
            }
            catch (Exception e)
            {
                szReturn = string.Empty;
                statusMessage = e.Message;
                logger?.Log(Logging.actType.SystemOps, "Get-Mailbox", "GetUPN(), Get-Mailbox for " + szMailbox, Logging.resType.Exception, statusMessage);
            }

            // The logger is closed on every path, including after an exception. CheckSendOnBehalf
            // calls this method for each unresolved delegate, so the close happens once per
            // lookup.
            if (logger != null)
            {
                logger.Close();
            }

            return szReturn;
        }

        /// <summary>
        /// Returns true only when Get-Mailbox returns at least one object. Delegates found are
        /// appended to mailboxList, which is not cleared first, and szMailboxName receives the
        /// mailbox's DistinguishedName.
        /// </summary>
        public bool CheckSendOnBehalf(string szDomainName, string szMailbox, ref List<MailboxDependencyItem> mailboxList, ref string szMailboxName, bool msOnline = false, bool mfaEnabled = false)
        {
            bool bReturn = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // mfaEnabled takes precedence over msOnline when choosing the runspace; msOnline
                // is only passed on to the plain remote runspace.
                if (mfaEnabled
                    ? OpenMfaRemoteRunspace(registryValues.SourceExchangeAdmin, registryValues.SourceExchangeAdminPwd, registryValues.SourceExchange)
                    : OpenRemoteRunspace(registryValues.SourceExchangeAdmin, registryValues.SourceExchangeAdminPwd, registryValues.SourceExchange, msOnline))
                {
                    Command oCommand = new Command("Get-Mailbox");
                    oCommand.Parameters.Add("Identity", szMailbox);
                    var oReturns = RunCommand(oCommand);
                    if (oReturns != null)
                    {
                        if (oReturns.Count > 0)
                        {
                            foreach (PSObject oReturn in oReturns)
                            {
                                // With several results, szMailboxName ends up holding the
                                // DistinguishedName of the last one that has it, and delegates
                                // from every result are collected.
                                if (oReturn.Members["DistinguishedName"].Value != null)
                                {
                                    szMailboxName = oReturn.Members["DistinguishedName"].Value.ToString();
                                }

                                if (oReturn.Members["GrantSendOnBehalfTo"].Value != null)
                                {
                                    string[] arrGrantSends;
                                    int iGrantSends;
                                    int iLengthArraySends;
                                    string szProcessUPN;
                                    string szUser;
                                    int iFinish;
                                    MailboxDependencyItem oMailboxDependencyItem;
                                    // The delegate list is read item by item when it arrives as a
                                    // collection. Only a plain string value is split on single
                                    // spaces.
                                    object oGrantSends = oReturn.Members["GrantSendOnBehalfTo"].Value;
                                    if (oGrantSends is PSObject)
                                    {
                                        // A wrapped value is unwrapped first, so a collection
                                        // inside a PSObject is still enumerated rather than turned
                                        // into one string.
                                        oGrantSends = ((PSObject)oGrantSends).BaseObject;
                                    }
                                    List<string> lGrantSends = new List<string>();
                                    if (oGrantSends is System.Collections.IEnumerable && !(oGrantSends is string))
                                    {
                                        foreach (object oGrantSend in (System.Collections.IEnumerable)oGrantSends)
                                        {
                                            if (oGrantSend != null)
                                            {
                                                lGrantSends.Add(oGrantSend.ToString());
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Consecutive spaces produce empty tokens, and these go
                                        // through the same resolution as real names.
                                        lGrantSends.AddRange(oGrantSends.ToString().Split(new char[] { ' ' }));
                                    }
                                    arrGrantSends = lGrantSends.ToArray();
                                    iLengthArraySends = arrGrantSends.Length;
                                    for (iGrantSends = 0; iGrantSends < iLengthArraySends; iGrantSends++)
                                    {
                                        // Each GrantSendOnBehalfTo entry
                                        // is taken as a canonical name and keeps only what follows
                                        // the last '/'. With no '/' in the token, LastIndexOf
                                        // gives -1 and iFinish is 0, so the whole token is kept.
                                        szProcessUPN = arrGrantSends[iGrantSends].ToString();
                                        iFinish = szProcessUPN.LastIndexOf('/') + 1;
                                        oMailboxDependencyItem = new MailboxDependencyItem();
                                        szUser = szProcessUPN.Substring(iFinish, szProcessUPN.Length - iFinish).ToLower();
                                        if (!szUser.Contains(szDomainName.ToLower()))
                                        {
                                            szUser = GetUPN(szUser);
                                        }

                                        // Only names that contain the domain after resolution are
                                        // kept; all others are dropped without any status message.
                                        if (szUser.Contains(szDomainName.ToLower()))
                                        {
                                            oMailboxDependencyItem.Mailbox = szUser.ToLower();
                                            oMailboxDependencyItem.AlreadyMoved = false;
                                            oMailboxDependencyItem.SendOnBehalf = true;
                                            oMailboxDependencyItem.SendAs = false;
                                            oMailboxDependencyItem.FullAccess = false;
                                            // Any string contains the empty string, so this check
                                            // only excludes an entry when szDomainName is empty.
                                            // In that case no GetUPN call happens, and every
                                            // non-empty token is kept as it stands.
                                            if (szUser != "")
                                            {
                                                mailboxList.Add(oMailboxDependencyItem);
                                            }
                                        }
                                    }
                                }
                            }
                            logger?.Log(Logging.actType.SystemOps, "Get-Mailbox", "CheckSendOnBehalf(), Get-Mailbox for " + szMailbox, Logging.resType.Success);
                            // Success is reported even when no delegate was found or kept.
                            bReturn = true;
                        }
                        else
                        {
                            statusMessage = "GetSendOnBehalfTo(), user " + szMailbox + " not found";
                            logger?.Log(Logging.actType.SystemOps, "Get-Mailbox", "CheckSendOnBehalf(), Get-Mailbox for " + szMailbox, Logging.resType.Information, "NoUser");
                        }
                    }
                    else
                    {
                        statusMessage = "GetSendOnBehalfTo(), user " + szMailbox + " is null";
                        logger?.Log(Logging.actType.SystemOps, "Get-Mailbox", "CheckSendOnBehalf(), Get-Mailbox for " + szMailbox, Logging.resType.Information, "NoData");
                    }
                }
                else
                {
                    bReturn = false;
                    // When the runspace cannot be opened, the engine's error message becomes
                    // statusMessage.
                    statusMessage = powerShellEngine.ErrorMsg;
                    logger?.Log(Logging.actType.SystemOps, "CheckSendOnBehalf", registryValues.SourceExchange, Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception e)
            {
                bReturn = false;
                statusMessage = e.Message;
                logger?.Log(Logging.actType.SystemOps, "Get-Mailbox", "CheckSendOnBehalf(), Get-Mailbox for " + szMailbox, Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
            {
                logger.Close();
            }

            return bReturn;
        }
    }
}
