using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.DirectoryServices;
using System.Text;
using System.Windows.Forms;
using MbxMigLib;
using System.Runtime.CompilerServices;


namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        #region GUID operations    
        [MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
        public Object GetExchangeMailboxGUIDEx(string szMailbox, string szDomainName, string szGuidname, bool msOnline = false, bool mfaEnabled = false)
        {
            Object oRes = null;

            // Cleared up front so a message left by an earlier call is not mistaken for this
            // call's outcome.
            statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                // The MFA flag picks the connection path; both paths use the source-side admin
                // credentials and server from the registry values.
                if (!mfaEnabled ? OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), msOnline) : OpenMfaRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues)))
                {
                    Command cmd = new Command(GetResourceString(9784));
                    cmd.Parameters.Add(GetResourceString(4382), szMailbox);

                    ICollection<PSObject> mbCollection = RunCommand(cmd);

                    if (mbCollection != null)
                    {
                        if (mbCollection.Count > 0)
                        {
                            foreach (PSObject psObject in mbCollection)
                            {
                                // When several objects come back, the last one with a non-null
                                // value for the requested member wins; objects lacking a value are
                                // skipped, so oRes stays null if none has one.
                                if (psObject.Members[szGuidname].Value == null)
                                    continue;
                                else
                                    oRes = psObject.Members[szGuidname].Value;
                            }

                            // log message
                            if (logger != null)
                                WriteLog(logger, Logging.actType.SystemOps, GetResourceString(14428), FormatTwoValues(GetResourceString(14462), szMailbox, szGuidname), Logging.resType.Success);
                        }
                        else
                        {
                            statusMessage = (string)FormatOneValue(GetResourceString(14516), szMailbox);

                            // log message
                            if (logger != null)
                                WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(14428), FormatTwoValues(GetResourceString(14462), szMailbox, szGuidname), Logging.resType.Information, GetResourceString(4514));
                        }
                    }
                    else
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(14604), szMailbox);

                        // log message
                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(14428), FormatTwoValues(GetResourceString(14462), szMailbox, szGuidname), Logging.resType.Information, GetResourceString(4608));

                    }
                }
                else
                {
                    // The connection failure text is taken from the PowerShell engine, since no
                    // exception is raised on this path.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);

                    // log message
                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            }
            catch (Exception ex)
            {
                statusMessage = ex.Message;

                // log message
                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(14428), FormatTwoValues(GetResourceString(14462), szMailbox, szGuidname), Logging.resType.Exception, statusMessage);
            }

            // The log is closed on every exit path, including after an exception, because this
            // runs after the try/catch.
            if (logger != null)
            {
                // Just a way to ensure all buffers get written out.
                CloseLog(logger);
            }

            return oRes;
        }

        [MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
        public Object GetExchangeMailboxGUID(string szMailbox, string szDomainName)
        {
            Object oRes = null;

            statusMessage = string.Empty;

            string[] strArrys2 = new string[] { (string)GetSourceDC(registryValues), (string)GetSourceDCAdmin(registryValues), (string)GetSourceDCAdminPwd(registryValues) };

            WriteLog(szDomainName);

            try
            {
                DirectoryEntry entry = new DirectoryEntry((string)FormatOneValue(GetResourceString(11064), strArrys2[0].ToString()), strArrys2[1].ToString(), strArrys2[2].ToString(), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);

                DirectorySearcher searchADautnt = new DirectorySearcher(entry);
                // A non-zero page size turns on paged results, so the search is not cut short by
                // the server's size limit.
                searchADautnt.PageSize = int.MaxValue;
                searchADautnt.Filter = (string)ConcatThree(GetResourceString(11226), EscapeLdapFilterValue(szMailbox), GetResourceString(11354));

                // FindOne takes the first match only; if the filter matches several accounts the
                // rest are ignored.
                SearchResult sr = searchADautnt.FindOne();
                if (sr == null)
                {
                    statusMessage = (string)FormatOneValue(GetResourceString(14668), szMailbox);

                    // log message
                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(14428), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Information, GetResourceString(4514));
                }
                else
                {
                    // Only the first value of the attribute is returned; if the account exists but
                    // the attribute is empty, indexing throws and the catch records the message,
                    // leaving the result null.
                    oRes = sr.GetDirectoryEntry().Properties[GetResourceString(14746)][0];

                    // log message
                    if (logger != null)
                        WriteLog(logger, Logging.actType.SystemOps, GetResourceString(14428), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Success);
                }

                // Disposal happens only on the normal path; if an exception is thrown above, the
                // searcher and entry are left for the finalizer.
                searchADautnt.Dispose();

                entry.Close();
                entry.Dispose();
            }
            catch (Exception ex)
            {
                statusMessage = ex.Message;

                // log message
                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(14428), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
            {
                // Just a way to ensure all buffers get written out.
                CloseLog(logger);
            }

            return oRes;
        }


        [MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
        public bool CheckAndUpdateMailboxGUIDex(string szDomainName, string szMailbox, Object szGUID, string szGUIDname, bool msOnline = true, bool connectOnline = true, bool mfaEnabled = false)
        {
            bool bRes = false;
            Command cmd;

            statusMessage = string.Empty;

            WriteLog(szDomainName);

            try
            {
                bool bConnected = false;

                // Determine if we're only connecting with MS Online, otherwise use Exchange Management Window
                if (msOnline && connectOnline)
                {
                    if (mfaEnabled)
                        bConnected = OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues));
                    else
                        bConnected = OpenRemoteRunspaceAndImport((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline, connectOnline);
                }
                else
                    bConnected = OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), false);

                if (bConnected)
                {
                    cmd = new Command(GetResourceString(4936));
                    cmd.Parameters.Add(GetResourceString(4382), szMailbox);
                    // The GUID parameter name comes from the caller, so the same command can set
                    // whichever identifier property the caller read from the source.
                    cmd.Parameters.Add(szGUIDname, szGUID);

                    // A null result from RunCommand is the only failure signal here; any non-null
                    // collection, even an empty one, counts as a successful update.
                    if (RunCommand(cmd) != null)
                    {
                        // log message
                        if (logger != null)
                            WriteLog(logger, Logging.actType.SystemOps, GetResourceString(4936), FormatTwoValues(GetResourceString(14462), szMailbox, szGUIDname), Logging.resType.Success);

                        bRes = true;
                    }
                    else
                    {
                        statusMessage = (string)FormatOneValue(GetResourceString(5100), szMailbox);

                        // log message
                        if (logger != null)
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4936), FormatTwoValues(GetResourceString(14462), szMailbox, szGUIDname), Logging.resType.Information, GetResourceString(4608));

                        bRes = false;
                    }
                }
                else
                {
                    bRes = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);

                    // log message
                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }

            }
            catch (Exception ex)
            {
                bRes = false;
                statusMessage = ex.Message;

                // log message
                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4936), FormatTwoValues(GetResourceString(14462), szMailbox, szGUIDname), Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
            {
                // Just a way to ensure all buffers get written out.
                CloseLog(logger);
            }

            return bRes;
        }


        [MethodImpl(methodImplOptions: MethodImplOptions.NoInlining)]
        public bool CheckAndUpdateMailboxGUID(string szDomainName, string szMailbox, Object szGUID)
        {
            bool bRes = false;

            statusMessage = string.Empty;

            string[] strArrys2 = new string[] { (string)GetTargetDomainController(registryValues), (string)GetTargetDCAdmin(registryValues), (string)GetTargetDCAdminPwd(registryValues) };

            WriteLog(szDomainName);

            try
            {
                DirectoryEntry entry = new DirectoryEntry((string)FormatOneValue(GetResourceString(11064), strArrys2[0].ToString()), strArrys2[1].ToString(), strArrys2[2].ToString(), AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);

                DirectorySearcher searchADautnt = new DirectorySearcher(entry);
                searchADautnt.PageSize = int.MaxValue;
                searchADautnt.Filter = (string)ConcatThree(GetResourceString(11226), EscapeLdapFilterValue(szMailbox), GetResourceString(11354));

                SearchResult sr = searchADautnt.FindOne();
                if (sr == null)
                {
                    statusMessage = (string)FormatOneValue(GetResourceString(14784), szMailbox);

                    // log message
                    if (logger != null)
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(14868), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Information, GetResourceString(4514));

                    bRes = false;
                }
                else
                {
                    DirectoryEntry userEntry = sr.GetDirectoryEntry();

                    // The attribute is written only when it is empty, so an existing value is
                    // never overwritten; the method still reports success in that case.
                    if (userEntry.Properties[GetResourceString(14746)].Value == null)
                    {
                        // Make sure that this attribute has not already been set:
                        byte[] x = szGUID as byte[];

                        // A non-byte-array GUID becomes null through the "as" cast, so callers
                        // must pass the raw bytes read from the source directory.
                        userEntry.Properties[GetResourceString(14746)].Add(x);

                        userEntry.CommitChanges();
                    }

                    // True means the account was found and either already had a value or was just
                    // committed, not necessarily that a write took place.
                    bRes = true;

                    // log message
                    if (logger != null)
                        WriteLog(logger, Logging.actType.SystemOps, GetResourceString(14868), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Success);
                }

                searchADautnt.Dispose();

                entry.Close();
                entry.Dispose();
            }
            catch (Exception ex)
            {
                bRes = false;
                statusMessage = ex.Message;

                // log message
                if (logger != null)
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(14868), FormatOneValue(GetResourceString(4402), szMailbox), Logging.resType.Exception, statusMessage);
            }

            if (logger != null)
            {
                // Just a way to ensure all buffers get written out.
                CloseLog(logger);
            }

            return bRes;
        }

#if DUP_REMOVED // built once, from MbxMigOperations.DirectoryAccounts.cs
        /// <summary>
        /// Escapes the characters that carry meaning inside an LDAP search filter so a mailbox name
        /// cannot widen or break the filter. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;

            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    // Backslash is escaped first in the output so the escape sequences added for
                    // the other characters are not themselves re-escaped; each special char
                    // becomes a backslash plus its two-digit hex code, e.g. "a*b" becomes "a\2ab".
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }
#endif

        #endregion
    }
}
