using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Host;
using System.Management.Automation.Runspaces;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.DirectoryServices;
using System.Windows.Forms;

namespace MbxMigLib
{
    #region MbxMigOperationsPublic
    public partial class MbxMigOperations
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean CheckSourceExchangePreReqMRSProxy()
        {
            Boolean isConnectColudOK = false;
            statusMessage = string.Empty;

            WriteLog("MbxMigOperations");

            try
            {
                if (OpenRemoteRunspace(userName, password, cloudUserName, false))
                {
                    Command cmd = new Command("Get-MigrationEndpoint");
                    ICollection<PSObject> result = RunCommand(cmd);
                    if (result != null)
                    {
                        if (result.Count > 0)
                        {
                            foreach (PSObject encepp in result)
                            {
                                // Endpoints with no RemoteServer value are skipped. The result
                                // then comes from the first endpoint that has one, not from all of
                                // them.
                                if (encepp.Members["RemoteServer"].Value == null)
                                {
                                    continue;
                                }

                                // A non-null RemoteServer value, such as a host name string, marks
                                // the endpoint as configured and gives a true result.
                                isConnectColudOK = true;
                                break;
                            }
                            // Success is logged whenever rows came back, even when every
                            // RemoteServer was null and the method returns false.
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, "Check Migration Endpoint", String.Format("Exchangee Admin Cretential Given:{0}  Count size:{1}", cloudUserName, result.Count.ToString()), Logging.resType.Success);
                            }
                        }
                        else
                        {
                            statusMessage = String.Format("RECORD NOT FOUND: Command(Get-MigrationEndpoint) returns no data");
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, "Check Migration Endpoint", cloudUserName, Logging.resType.Information, "RNF");
                            }
                        }
                    }
                    else
                    {
                        statusMessage = String.Format("RECORD NOT FOUND: Command(Get-MigrationEndpoint) returns no data");
                        if (logger != null)
                        {
                            logger.Log(Logging.actType.SystemOps, "Check Migration Endpoint", cloudUserName, Logging.resType.Information, "RNF");
                        }
                    }
                }
                else
                {
                    isConnectColudOK = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "RemotePowerShell", cloudUserName, Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception e)
            {
                isConnectColudOK = false;
                statusMessage = e.ToString();
                if (logger != null)
                {
                    logger.Log(Logging.actType.SystemOps, "Check Migration Endpoint", cloudUserName, Logging.resType.Exception, statusMessage);
                }
            }

            // The log file is closed once per call, on every path. Each public method reopens it
            // through WriteLog at its start, so the two calls stay paired.
            if (logger != null)
                logger.Close();

            return isConnectColudOK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetEWS(int targetServerType, string version = "")
        {
            string strResult = string.Empty;
            statusMessage = string.Empty;

            WriteLog("MbxMigOperations");

            try
            {
                var bConnected = false;

                // Type 0 opens a new remote runspace with the stored credentials. Any other value
                // reuses or checks a runspace for the given version through VerifyRunspace.
                if (targetServerType == 0)
                    bConnected = OpenRemoteRunspace(userName, password, cloudUserName, false);
                else    // onpremaccessible
                    bConnected = VerifyRunspace(version);

                if (bConnected)
                {
                    Command cmd = new Command("Get-EWS");
                    ICollection<PSObject> result = RunCommand(cmd);

                    if (result != null)
                    {
                        if (result.Count > 0)
                        {
                            foreach (PSObject site in result)
                            {
                                // Only the first returned object is read. If ExchangeVersionNumber
                                // is missing or null, this throws, the catch sets the result to
                                // empty and the exception is logged.
                                strResult = site.Members["ExchangeVersionNumber"].Value.ToString();
                                break;
                            }
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, "Get-EWS", "", Logging.resType.Success);
                            }
                        }
                        else
                        {
                            statusMessage = String.Format("RECORD NOT FOUND: Command(Get-EWS) returns no data");
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, "Get-EWS", "", Logging.resType.Information, "RNF");
                            }
                        }
                    }
                    else
                    {
                        statusMessage = String.Format("RECORD NOT FOUND: Command(Get-EWS) returns no data");
                        if (logger != null)
                        {
                            logger.Log(Logging.actType.SystemOps, "Get-EWS", "", Logging.resType.Information, "RNF");
                        }
                    }
                }
                else
                {
                    // An empty string is returned on every failure path, so callers cannot tell no
                    // data from a connection failure by the return value. statusMessage holds the
                    // reason.
                    strResult = string.Empty;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "RemotePowerShell", "", Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception e)
            {
                strResult = string.Empty;
                statusMessage = e.ToString();
                if (logger != null)
                {
                    logger.Log(Logging.actType.SystemOps, "Get-EWS", "", Logging.resType.Exception, statusMessage);
                }
            }

            if (logger != null)
                logger.Close();

            return strResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean CheckSourceExchangePreReqMRSProxyConn(ref int maxConn)
        {
            Boolean isConnectColudOK = false;
            statusMessage = string.Empty;

            WriteLog("MbxMigOperations");

            try
            {
                if (OpenRemoteRunspace(userName, password, cloudUserName, false))
                {
                    Command cmd = new Command("get-migrationendpoint");
                    // The endpoint identity is the fixed prefix followed by cloudUserName. An
                    // endpoint under any other name is not found and takes the no-data branch.
                    cmd.Parameters.Add("Identity", "EffluxMigrationEndpoint" + cloudUserName);
                    ICollection<PSObject> result = RunCommand(cmd);

                    if (result != null)
                    {
                        if (result.Count > 0)
                        {
                            foreach (PSObject encepp in result)
                            {
                                // This checks only that the member exists, not its value. A null
                                // MaxConnections converts to 0 and still counts as success.
                                if (encepp.Members["MaxConnections"] != null)
                                {
                                    // maxConn is changed only on success. On every other path the
                                    // caller's value is left as it was.
                                    maxConn = Convert.ToInt32(encepp.Members["MaxConnections"].Value);
                                    isConnectColudOK = true;
                                    break;
                                }
                            }
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, "Check Migration Endpoint", String.Format("Exchangee Admin Cretential Given:{0}  Count size:{1}", cloudUserName, result.Count.ToString()), Logging.resType.Success);
                            }
                        }
                        else
                        {
                            statusMessage = String.Format("RECORD NOT FOUND: Command(Get-MigrationEndpoint) returns no data");
                            if (logger != null)
                            {
                                logger.Log(Logging.actType.SystemOps, "Check Migration Endpoint", cloudUserName, Logging.resType.Information, "RNF");
                            }
                        }
                    }
                    else
                    {
                        statusMessage = String.Format("RECORD NOT FOUND: Command(Get-MigrationEndpoint) returns no data");
                        if (logger != null)
                        {
                            logger.Log(Logging.actType.SystemOps, "Check Migration Endpoint", cloudUserName, Logging.resType.Information, "RNF");
                        }
                    }
                }
                else
                {
                    isConnectColudOK = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "RemotePowerShell", cloudUserName, Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception e)
            {
                isConnectColudOK = false;
                statusMessage = e.ToString();
                if (logger != null)
                {
                    logger.Log(Logging.actType.SystemOps, "Check Migration Endpoint", cloudUserName, Logging.resType.Exception, statusMessage);
                }
            }

            if (logger != null)
                logger.Close();

            return isConnectColudOK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean CheckDCconnectivity()
        {
            Boolean isDCconnectOK = false;
            statusMessage = string.Empty;
            // The three fields are reused as LDAP host, bind user and bind password. cloudUserName
            // is appended to the LDAP search path, so here it must name the domain controller or
            // domain.
            String[] LDAPaccess = { cloudUserName, userName, password };
            String strdomainPath;
            DirectoryEntry domainConnection = null;

            WriteLog("MbxMigOperations");

            strdomainPath = String.Concat(GlobalConstants.szLdapAddressPrefix, LDAPaccess[0]);

            // The DirectoryEntry constructor does not contact the server, so a bad path or bad
            // credentials only fail on first use inside the try below. The Secure, Signing and
            // Sealing flags ask for an authenticated, signed and encrypted bind.
            domainConnection = new DirectoryEntry(strdomainPath, LDAPaccess[1], LDAPaccess[2], AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);

            try
            {
                // reading the name forces a bind to the directory
                String dcName = domainConnection.Name;

                if (logger != null)
                {
                    logger.Log(Logging.actType.SystemOps, "Connect-To-DC", cloudUserName, Logging.resType.Success);
                }
                isDCconnectOK = true;
            }
            catch (Exception e)
            {
                statusMessage = e.ToString();
                if (logger != null)
                {
                    logger.Log(Logging.actType.SystemOps, "Connect-To-DC", cloudUserName, Logging.resType.Exception, statusMessage);
                }
            }

            // Close runs on both the success path and the failure path, because the catch above
            // swallows the bind exception.
            domainConnection.Close();
            if (logger != null)
                logger.Close();

            return isDCconnectOK;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean EnableUser(String szMailbox, String szDomainName)
        {
            Boolean isEnableOK = false;
            statusMessage = string.Empty;
            String[] LDAPaccess = { cloudUserName, userName, password };
            DirectoryEntry domainConnection = null;
            DirectorySearcher mySearcher = null;
            SearchResult searchResult = null;

            WriteLog(szDomainName);

            try
            {
                domainConnection = new DirectoryEntry(String.Concat(GlobalConstants.szLdapAddressPrefix, LDAPaccess[0]), LDAPaccess[1], LDAPaccess[2], AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);
                mySearcher = new DirectorySearcher(domainConnection);
                // DirectorySearcher returns at most 1000 entries by default. Raising the limit
                // does not change FindOne, which returns at most one match.
                mySearcher.SizeLimit = System.Int32.MaxValue;       // essetial to cap to max value otherwise default limit to 1000
                // The account name is escaped so that characters like * or ( in it cannot widen or
                // break the filter. For example, "a*b" becomes "a\2ab".
                mySearcher.Filter = String.Format("(sAMAccountName={0})", EscapeLdapFilterValue(szMailbox));
                // FindOne returns null when nothing matches, and that is handled as not found.
                // When more than one entry matches, only the first is changed.
                searchResult = mySearcher.FindOne();

                if (searchResult == null)
                {
                    statusMessage = String.Concat("Mailbox not found. ", szMailbox);
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "Enable-UserAccnt", String.Concat("sAMAccountName=", szMailbox), Logging.resType.Information, "RNF");
                    }
                    isEnableOK = false;
                }
                else    // user mbx found
                {
                    DirectoryEntry userEntry = searchResult.GetDirectoryEntry();

                    // enable this disabled user
                    int val = (int)userEntry.Properties["userAccountControl"].Value;
                    // Clearing bit 2 (ACCOUNTDISABLE in userAccountControl) enables the account
                    // and leaves every other flag as it was. If the bit is already clear, the
                    // value is written back unchanged and the call still reports success.
                    int newVal = val & ~2; // restore to active
                    userEntry.Properties["userAccountControl"].Value = newVal;
                    userEntry.CommitChanges();

                    userEntry.Close();
                    userEntry.Dispose();

                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "Enable-UserAccnt", String.Concat("sAMAccountName=", szMailbox), Logging.resType.Success);
                    }
                    isEnableOK = true;
                }

                // These disposals run only when no exception is thrown. On the exception path the
                // searcher and the connection are left open.
                mySearcher.Dispose();
                domainConnection.Close();
                domainConnection.Dispose();

            }
            catch (Exception e)
            {
                isEnableOK = false;
                statusMessage = e.ToString();
                if (logger != null)
                {
                    logger.Log(Logging.actType.SystemOps, "Enable-UserAccnt", String.Concat("sAMAccountName=", szMailbox), Logging.resType.Exception, statusMessage);
                }
            }

            if (logger != null)
                logger.Close();

            return isEnableOK;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean DisableUser(String szMailbox, String szDomainName)
        {
            Boolean isDisableOK = false;
            statusMessage = string.Empty;
            DirectoryEntry domainConnection = null;
            DirectorySearcher mySearcher = null;
            SearchResult searchResult = null;

            WriteLog(szDomainName);

            try
            {
                // Unlike EnableUser, this binds to the target domain controller with the admin
                // credentials read from registryValues, not with the instance's cloudUserName,
                // userName and password.
                domainConnection = new DirectoryEntry(String.Concat(GlobalConstants.szLdapAddressPrefix, GetTargetDomainController(registryValues)), (string)GetTargetDCAdmin(registryValues), (string)GetTargetDCAdminPwd(registryValues), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);
                mySearcher = new DirectorySearcher(domainConnection);
                mySearcher.SizeLimit = System.Int32.MaxValue;       // essetial to cap to max value otherwise default limit to 1000
                mySearcher.Filter = String.Format("(sAMAccountName={0})", EscapeLdapFilterValue(szMailbox));
                searchResult = mySearcher.FindOne();

                if (searchResult == null)
                {
                    statusMessage = String.Concat("Mailbox not found. ", szMailbox);
                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "Disable-UserAccnt", String.Concat("sAMAccountName=", szMailbox), Logging.resType.Information, "RNF");
                    }
                    isDisableOK = false;
                }
                else    // user mbx found
                {
                    DirectoryEntry userEntry = searchResult.GetDirectoryEntry();

                    // Disable this user enabled user
                    int val = (int)userEntry.Properties["userAccountControl"].Value;
                    // Setting bit 2 marks the account disabled and keeps the other
                    // userAccountControl flags. An account that is already disabled is written
                    // back with the same value and still counts as success.
                    int newVal = val | 2; // set to inactive
                    userEntry.Properties["userAccountControl"].Value = newVal;
                    userEntry.CommitChanges();

                    userEntry.Close();
                    userEntry.Dispose();

                    if (logger != null)
                    {
                        logger.Log(Logging.actType.SystemOps, "Disable-UserAccnt", String.Concat("sAMAccountName=", szMailbox), Logging.resType.Success);
                    }
                    isDisableOK = true;
                }

                mySearcher.Dispose();
                domainConnection.Close();
                domainConnection.Dispose();

            }
            catch (Exception e)
            {
                isDisableOK = false;
                statusMessage = e.ToString();
                if (logger != null)
                {
                    logger.Log(Logging.actType.SystemOps, "Disable-UserAccnt", String.Concat("sAMAccountName=", szMailbox), Logging.resType.Exception, statusMessage);
                }
            }

            if (logger != null)
                logger.Close();

            return isDisableOK;
        }

#if DUP_REMOVED // built once, from MbxMigOperations.DirectoryAccounts.cs
        // escapes the characters that have a meaning inside an LDAP search filter
        private static String EscapeLdapFilterValue(String value)
        {
            // Null or empty input is returned as it is, so an empty name gives the filter
            // "(sAMAccountName=)".
            if (String.IsNullOrEmpty(value))
                return value;

            StringBuilder escaped = new StringBuilder(value.Length);
            // Each listed character is replaced by a backslash and its two-digit hex code, the
            // form RFC 4515 uses for filter values. For example, "(x)" becomes "\28x\29". All
            // other characters pass through unchanged.
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\':
                        escaped.Append(@"\5c");
                        break;
                    case '*':
                        escaped.Append(@"\2a");
                        break;
                    case '(':
                        escaped.Append(@"\28");
                        break;
                    case ')':
                        escaped.Append(@"\29");
                        break;
                    case '\0':
                        escaped.Append(@"\00");
                        break;
                    default:
                        escaped.Append(c);
                        break;
                }
            }
            return escaped.ToString();
        }
#endif
    } //MbxMigOperations
    #endregion

}
