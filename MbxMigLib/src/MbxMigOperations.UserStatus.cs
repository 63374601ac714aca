using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Linq;
using System.Text;
using System.DirectoryServices;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        public _SystemStatus GetUserSystemStatusByGUID(string szGUID, string szDomainName, ref string szMailbox, ref string szSAMaccount, ref string szDisplayName)
        {
            bool bRes = false;
            const int accountDisabledFlag = 2;

            string[] sLdapDetails ={ registryValues.SourceDC,registryValues.SourceDCadmin,registryValues.SourceDCadminPwd };
            statusMessage = string.Empty;
            DirectoryEntry deUserGUID = null;
            WriteLog(szDomainName);
            try
            {
                deUserGUID = new DirectoryEntry("LDAP://" + registryValues.SourceDC + "/<GUID=" + szGUID + ">",
                sLdapDetails[1].ToString(), sLdapDetails[2].ToString(), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);
                // Each attribute read takes the first value; a missing attribute throws, and the
                // catch then reports Disabled with the exception text in statusMessage.
                szSAMaccount = deUserGUID.Properties["cn"][0].ToString();    //CN is better representation of SAM account name for compliance
                // Only the first proxy address is returned, whatever its position in the list.
                szMailbox = deUserGUID.Properties["proxyAddresses"][0].ToString();
                szDisplayName = deUserGUID.Properties["displayName"][0].ToString();
                // The disabled test masks bit value 2 of userAccountControl; with the bit set the
                // result is Disabled, otherwise Enabled. Example: 514 (512 | 2) gives Disabled,
                // 512 gives Enabled.
                bRes = ((int)deUserGUID.Properties["userAccountControl"][0] & accountDisabledFlag) != accountDisabledFlag;
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, GlobalConstants.MBXPROC_TITLE, String.Format(GlobalConstants.szNoLdapAttrFetchStatMsg, szGUID), Logging.resType.Success, bRes ? GlobalConstants.szEnabled : GlobalConstants.szDisabled);
            }
            catch (Exception dex)
            {
                bRes = false;
                // The inner exception's message is preferred because it usually holds the
                // underlying directory error.
                statusMessage = (dex.InnerException==null)?dex.Message.ToString():dex.InnerException.Message.ToString();
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, GlobalConstants.MBXPROC_TITLE, String.Format(GlobalConstants.szNoLdapAttrFetchStatMsg, szGUID), Logging.resType.Exception, statusMessage);

            }
            finally
            {
                // The entry is closed in finally so the connection is released on both success and
                // failure.
                if (deUserGUID != null)
                {
                    deUserGUID.Close();
                    deUserGUID.Dispose();
                }
            }
            // The log store is flushed once per lookup, after both the success and the failure
            // paths.
            if (logger != null)
                logger.Close();
            // Any failure, including a missing user, is reported as Disabled; callers tell the
            // cases apart through statusMessage.
            return bRes? _SystemStatus.Enabled : _SystemStatus.Disabled;
        }


        public _SystemStatus GetUserSystemStatusByUPN(string szMailbox, string szDomainName, ref string szSAMaccount,ref string szDisplayName)
        {
            bool bRes = false;
            const int accountDisabledFlag = 2;
            string[] sLdapDetails = { registryValues.SourceDC, registryValues.SourceDCadmin, registryValues.SourceDCadminPwd };
            statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                DirectoryEntry entry = new DirectoryEntry(string.Format("{0}{1}", GlobalConstants.szLdapAddressPrefix, sLdapDetails[0]),
                    sLdapDetails[1].ToString(), sLdapDetails[2].ToString(), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);
                DirectorySearcher search = new DirectorySearcher(entry);
                // Raising the size limit lets the server's own limit govern; FindOne still returns
                // at most one entry.
                search.SizeLimit = int.MaxValue;
               
                string szEscapedMailbox = EscapeLdapFilterValue(szMailbox);
                // The escaped value fills both placeholders of the filter, so an escaped '*' or
                // '(' in the name cannot widen or break either clause.
                search.Filter = String.Format(LDAP_FLTR_UPN, szEscapedMailbox, szEscapedMailbox);
                SearchResult result = search.FindOne();
                // No match is not an error: the status message is set and the result is Disabled,
                // with the by-ref outputs left as passed in.
                if (result == null)
                {
                    statusMessage = String.Format(GlobalConstants.szNoLdap_UPN_StatMsg, szMailbox);
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, GlobalConstants.MBXPROC_TITLE, String.Format(GlobalConstants.szNoLdapAttrFetchStatMsg, szMailbox), Logging.resType.Information, GlobalConstants.szNotAvailable);

                    bRes = false;
                }
                else
                {
                    DirectoryEntry de = result.GetDirectoryEntry();
 
                    szSAMaccount = de.Properties["cn"].Value.ToString();
                    //Don't overwrite if passed as REF - consumer would care more about it than us.
                    if (szDisplayName == string.Empty)
                        szDisplayName = de.Properties["displayName"].Value.ToString();
                


                    // Same disabled-bit test as the GUID lookup: bit value 2 set means Disabled. A
                    // missing userAccountControl value makes the cast throw, which lands in the
                    // catch and reports Disabled.
                    bRes = ((int)de.Properties["userAccountControl"].Value & accountDisabledFlag) != accountDisabledFlag;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, GlobalConstants.MBXPROC_TITLE, String.Format(GlobalConstants.szNoLdapAttrFetchStatMsg, szMailbox), Logging.resType.Success, bRes ? GlobalConstants.szEnabled : GlobalConstants.szDisabled);
                }


                // These are released only on the normal path; an exception skips this cleanup.
                search.Dispose();
                entry.Close();
                entry.Dispose();
            }
            catch (Exception dex)
            {
                bRes = false;
                statusMessage = (dex.InnerException == null) ? dex.Message.ToString() : dex.InnerException.Message.ToString();
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, GlobalConstants.MBXPROC_TITLE, String.Format(GlobalConstants.szNoLdapAttrFetchStatMsg,szMailbox), Logging.resType.Exception, statusMessage);

            }
            if (logger != null)
                logger.Close();
            // Not found, disabled and failed all return Disabled; statusMessage is empty only when
            // the lookup itself completed.
            return bRes ? _SystemStatus.Enabled : _SystemStatus.Disabled;
        }

        public _SystemStatus GetUserDetailsByUPN(string exgServer, string exgAdmin, string exgPwd, string szMailbox, string szDomainName, ref string szSAMaccount,ref string szDisplayName, ref string szGUID, bool msOnline=true,bool mfaEnabled=false)
        {
            /* This function uses remote powershell to collect required values.
             */
            bool bRes = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);
            try
            {

                // Two sign-in modes: without MFA the msOnline choice is passed through, with MFA
                // it is not used to open the session, though it still picks the command below.
                if(!mfaEnabled?OpenRemoteRunspace(exgAdmin, exgPwd, exgServer,msOnline):OpenMfaRemoteRunspace(exgAdmin, exgPwd, exgServer))
                {
                    // msOnline selects which user command runs; szGUID is filled only by this
                    // method.
                    Command myCommand = new Command(msOnline?rkstrName_GetUser:rkstrName_GetUserEntra);
                    myCommand.Parameters.Add(rkstrName_UPN, szMailbox);
                    ICollection<PSObject> results = RunCommand(myCommand);
                    if (results != null)
                    {
                        if (results.Count > 0)
                        {
                            // Every record overwrites the out values, so with several matches the
                            // last record wins for the names, the ID and the status.
                            foreach (PSObject record in results)
                            {
                                szSAMaccount = GetMemberString(record, rstrName_SAM);
                                szGUID = GetMemberString(record, rstrName_GUID);
                                szDisplayName = GetMemberString(record, rstrName_DN);
                                // The status member is read as a flag that is true when the
                                // account is disabled, so it is negated. A value that does not
                                // parse as a boolean throws and is reported as Disabled by the
                                // catch.
                                bRes = !Convert.ToBoolean(GetMemberString(record, rstrName_STAT));
                            }
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, rkstrName_GetUser, string.Format("User details queried with UPN {0}", szMailbox), Logging.resType.Success);
                        }
                        else
                        {
                            // An empty result leaves bRes false, so the user is reported as
                            // Disabled with this message.
                            statusMessage = string.Format("User details queried with UPN '{0}' returned no mailbox, mailuser data.", szMailbox);
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, rkstrName_GetUser, string.Format("User details queried with UPN {0}", szMailbox), Logging.resType.Information, GlobalConstants.szNotAvailable);
                        }
                    }
                    else
                    {
                        // A null result set is kept apart from an empty one so the log records
                        // which case occurred.
                        statusMessage = string.Format("User details queried with UPN '{0}' returned NULL.", szMailbox);
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, rkstrName_GetUser, string.Format("User details queried with UPN {0}", szMailbox), Logging.resType.Information, GlobalConstants.szNullValue);
                    }
                }
                else
                {
                    bRes = false;
                    // When the session cannot be opened, the engine's own log becomes the status
                    // message so the caller sees why.
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Remote PS Engine initialization", registryValues.SourceExchange, Logging.resType.Error, statusMessage);
                }

            }
            catch (Exception dex)
            {
                bRes = false;
                statusMessage = (dex.InnerException == null) ? dex.Message.ToString() : dex.InnerException.Message.ToString();
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, rkstrName_GetUser, string.Format("User details queried with UPN {0}", szMailbox), Logging.resType.Exception, statusMessage);

            }
            if (logger != null)
                logger.Close();

            return bRes ? _SystemStatus.Enabled : _SystemStatus.Disabled;
        }

        public _SystemStatus GetUserDetailsByUPNex(string exgServer, string exgAdmin, string exgPwd, string szMailbox, string szDomainName, ref string szSAMaccount, ref string szDisplayName, bool mfaEnabled)
        {
            bool bRes = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);
            try
            {                
                // This variant always opens the non-MFA session with the online flag set to true.
                if (!mfaEnabled ? OpenRemoteRunspace(exgAdmin, exgPwd, exgServer, true) :
                    OpenMfaRemoteRunspace(exgAdmin, exgPwd, exgServer))
                {
                    Command myCommand = new Command(rkstrName_GetUserForSA);
                    myCommand.Parameters.Add(rkstrName_UPN, szMailbox);
                    ICollection<PSObject> results = RunCommand(myCommand);
                    if (results != null)
                    {
                        if (results.Count > 0)
                        {
                            // With several matching records the last one decides every returned
                            // value.
                            foreach (PSObject record in results)
                            {
                                szSAMaccount = GetMemberString(record, rstrName_SAM);
                                szDisplayName = GetMemberString(record, rstrName_DN);                                
                                // The status member is true for a disabled account, hence the
                                // negation; an unparsable value throws and ends as Disabled.
                                bRes = !Convert.ToBoolean(GetMemberString(record, rstrName_STAT));
                            }
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, rkstrName_GetUserForSA, string.Format("User details queried with UPN {0}", szMailbox), Logging.resType.Success);
                        }
                        else
                        {
                            statusMessage = String.Format("User details queried with UPN {0} returned no mailbox, mailuser data.", szMailbox);
                            if (logger != null)
                                logger.Log(Logging.actType.SystemOps, rkstrName_GetUserForSA, string.Format("User details queried with UPN {0}", szMailbox), Logging.resType.Information, GlobalConstants.szNotAvailable);
                        }
                    }
                    else
                    {
                        statusMessage = String.Format("User details queried with UPN {0} returned NULL.", szMailbox);
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, rkstrName_GetUserForSA, string.Format("User details queried with UPN {0}", szMailbox), Logging.resType.Information, GlobalConstants.szNullValue);
                    }
                }
                else
                {
                    bRes = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, "Remote PS Engine initialization", registryValues.SourceExchange, Logging.resType.Error, statusMessage);
                }

            }
            catch (Exception dex)
            {
                bRes = false;
                statusMessage = (dex.InnerException == null) ? dex.Message.ToString() : dex.InnerException.Message.ToString();
                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, rkstrName_GetUserForSA, string.Format("User details queried with UPN {0}", szMailbox), Logging.resType.Exception, statusMessage);

            }


            if (logger != null)
                logger.Close();

            return bRes ? _SystemStatus.Enabled : _SystemStatus.Disabled;
        }

#if DUP_REMOVED // built once, from MbxMigOperations.DirectoryAccounts.cs
        /// <summary>
        /// Escapes the characters that carry meaning in an LDAP search filter as a backslash plus
        /// two hex digits, so a name is matched literally. Example: "a*b" becomes "a\2ab". Null and
        /// empty input come back unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            StringBuilder escaped = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': escaped.Append("\\5c"); break;
                    case '*': escaped.Append("\\2a"); break;
                    case '(': escaped.Append("\\28"); break;
                    case ')': escaped.Append("\\29"); break;
                    case '\0': escaped.Append("\\00"); break;
                    default: escaped.Append(c); break;
                }
            }
            return escaped.ToString();
        }
#endif
    }
}
