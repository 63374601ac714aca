/*
 * Adds or removes mail proxy addresses on Active Directory user accounts during a mailbox
 * migration between a source and a target directory, and runs the ADMT executable through cmd.exe
 * to move a user's password. Each directory method reads its domain controller, admin account and
 * password through getters on registryValues. It then logs the domain name, binds to the global
 * catalog with secure, signed and sealed authentication, finds a user by mailNickname and commits
 * an edit to proxyAddresses. All four public methods share the statusMessage and logger fields:
 * statusMessage is cleared first and carries the exception text on failure, and a non-null logger
 * is closed by CloseLog before returning.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Runtime.CompilerServices;

using System.Security.Principal;

namespace MbxMigLib
{
	public partial class MbxMigOperations
	{

		[MethodImpl(MethodImplOptions.NoInlining)] 
		public bool AddSMTP2PreparedMailbox(string szMailbox, string szDomainName, string szSMTP, ref string newSMTP, ref string szSAMaccount)
		{
            bool boolReturnCode = false;
			String szDomainCtx;

            // Cleared so that a caller only sees a message produced by this call.
            statusMessage = String.Empty;

            string szDomainController = (string)GetTargetDomainController(registryValues);
            string szDCAdmin = (string)GetTargetDCAdmin(registryValues);
            string szDCAdminPwd = (string)GetTargetDCAdminPwd(registryValues);

            WriteLog(szDomainName);

            try
            {
		        DirectoryEntry ADentry;

		        szDomainCtx = @"GC://" + szDomainController;

		        ADentry = new DirectoryEntry(szDomainCtx, szDCAdmin, szDCAdminPwd, AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);

		        DirectorySearcher searcher = new DirectorySearcher(ADentry);

                searcher.SizeLimit = Int32.MaxValue;	// unlimited sizelimit for returned Entries

		        // The negated presence test (!msExchMailboxGuid=*) keeps only accounts that do not
		        // yet have a mailbox GUID, which is the prepared-account case.
		        searcher.Filter = "(&(objectClass=user)(objectCategory=person)(mailNickname=" + EscapeLdapFilterValue(szMailbox) + ")(!msExchMailboxGuid=*))";

		        // FindOne returns only the first match, so if several users share the nickname,
		        // only one of them is changed.
		        SearchResult SearchResult = searcher.FindOne();

		        if (SearchResult == null)
		        {
                    statusMessage = String.Format("Cannot find user {0}", szMailbox);
                    if (logger != null) logger.Log(Logging.actType.SystemOps, "Check mail NICK", String.Format("ERROR Cannot find user {0}", szMailbox), Logging.resType.Information, "User not found");
			        boolReturnCode = false;
		        }
		        else
		        {
		            DirectoryEntry UserDE = SearchResult.GetDirectoryEntry();

		            PropertyCollection UserPropColl = UserDE.Properties;

                    // Indexing [0] throws if the attribute has no value; the catch block turns
                    // that into a false return with the exception text in statusMessage.
                    szSAMaccount = UserPropColl["saMAccountName"][0].ToString();

                    newSMTP = szSAMaccount + "@" + szSMTP;
                    // The lowercase "smtp:" prefix makes this a secondary address, so the existing
                    // primary address is kept.
                    UserPropColl["proxyAddresses"].AddRange(new object[] { "smtp:" + newSMTP });

                    if ((string)GetTargetSmtp(registryValues) != "")
                    {
                        newSMTP = szSAMaccount + "@" + GetTargetSmtp(registryValues);
                        UserPropColl["proxyAddresses"].AddRange(new object[] { "smtp:" + newSMTP });
                    }

		            // Nothing is written to the directory until this commit, and both added
		            // addresses are saved in the same update.
		            UserDE.CommitChanges();

                    boolReturnCode = true;
                    if (logger != null) logger.Log(Logging.actType.SystemOps, "Check mail NICK", String.Format("User {0} can be found As [{1}] - SMTP is [{2}]", szMailbox, szSAMaccount, newSMTP), Logging.resType.Success);
		        }

                searcher.Dispose();
                ADentry.Close();
                ADentry.Dispose();
                }

                catch (Exception caughtEx)
                {
                    boolReturnCode = false;
                    statusMessage = caughtEx.Message;
                    if (logger != null) logger.Log(Logging.actType.SystemOps, "Check mail NICK", String.Format("ERROR Cannot find user {0}", szMailbox), Logging.resType.Exception, statusMessage);
                }

            // Runs on success, not-found and exception paths alike, so every call ends the log
            // opened by WriteLog.
            if (logger != null) CloseLog(logger);

			return boolReturnCode;
		}	// ends AddSMTP2PreparedMailbox


		/// <summary>
		/// Works on the source side: finds a user with the given mailNickname that does have a
		/// mailbox GUID, rebuilds proxyAddresses without the x500 entries that contain szLegacyDN,
		/// and writes the filtered list back.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public bool DeleteX500FromSourceMailbox(string szMailbox, string szDomainName, string szLegacyDN)
		{
            bool boolReturnCode = false;
			String szDomainCtx;

            statusMessage = String.Empty;

            // Reads the source-domain connection settings, unlike AddSMTP2PreparedMailbox, which
            // reads the target-domain settings.
            string szDomainController = (string)GetSourceDC(registryValues);
            string szDCAdmin = (string)GetSourceDCAdmin(registryValues);
            string szDCAdminPwd = (string)GetSourceDCAdminPwd(registryValues);

            WriteLog(szDomainName);

            try
            {
		            DirectoryEntry ADentry;
		            DirectoryEntry UserDE;

		            szDomainCtx = @"GC://" + szDomainController;

		            ADentry = new DirectoryEntry(szDomainCtx, szDCAdmin, szDCAdminPwd, AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);

		            DirectorySearcher searcher = new DirectorySearcher(ADentry);

                    searcher.SizeLimit = Int32.MaxValue;	// unlimited sizelimit for returned Entries

	                searcher.Filter = "(&(objectClass=user)(objectCategory=person)(mailNickname=" + EscapeLdapFilterValue(szMailbox) + ")(msExchMailboxGuid=*))";

		            SearchResult ADsearchResult = searcher.FindOne();

		            if (ADsearchResult == null)
		            {
                        statusMessage = String.Format("ERROR Cannot find source user {0}", szMailbox);
                        if (logger != null) logger.Log(Logging.actType.SystemOps, "RemX500", String.Format("ERROR Cannot find user {0}", szMailbox), Logging.resType.Information, "User not found");
			            boolReturnCode = false;
		            }
		            else
		            {
		                UserDE = ADsearchResult.GetDirectoryEntry();

		                PropertyCollection UserPropColl = UserDE.Properties;

		                string myAccount = UserPropColl["saMAccountName"][0].ToString();

		                List<string> addresses = new List<string>();

        		        foreach (object oPA in UserPropColl["proxyAddresses"]) 
                        {
                            string szPA = oPA.ToString();
                            // The prefix match ignores case, but the legacy DN match below is
                            // case-sensitive and culture-sensitive.
                            int iPrefixPos = szPA.IndexOf("x500:", StringComparison.OrdinalIgnoreCase);
                            int iLegacyDNPos = szPA.IndexOf(szLegacyDN);
					        // An entry is dropped only when it starts with "x500:" and the legacy
					        // DN appears after position 0. For example, "X500:/o=Org/cn=abc" with
					        // szLegacyDN "/o=Org/cn=abc" has the prefix at 0 and the DN at 5, so
					        // it is removed. An "smtp:" entry is always kept.
					        if (iPrefixPos != 0 || iLegacyDNPos <= 0) {
							    addresses.Add(szPA);
					        }
				        }

		                // Assigning Value replaces the whole multi-valued attribute; if nothing
		                // matched, the same addresses are written back unchanged.
		                UserDE.Properties["proxyAddresses"].Value = addresses.ToArray();

		                UserDE.CommitChanges();

		                boolReturnCode = true;
                        if (logger != null) logger.Log(Logging.actType.SystemOps, "RemX500", String.Format("Removed SMTP from Mailbox {0} was [{1}  ]", szMailbox, myAccount), Logging.resType.Success);
		            }

                    searcher.Dispose();
                    ADentry.Close();
                    ADentry.Dispose();
                }
                catch (Exception caughtEx)
                {
                    boolReturnCode = false;
                    statusMessage = caughtEx.Message;
                    if (logger != null) logger.Log(Logging.actType.SystemOps, "RemX500", String.Format("ERROR Cannot find user {0}", szMailbox), Logging.resType.Exception, statusMessage);
                }

                if (logger != null) CloseLog(logger);

			    return boolReturnCode;
		}	// ends DeleteX500FromSourceMailbox


		/// <summary>
		/// Finds the source user that has a mailbox GUID and adds a secondary address built from
		/// its sAMAccountName and the source SMTP domain read from the registry values.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)] 
		public bool AddSMTP2SourceMailbox(string szMailbox, string szDomainName, string szSMTP)
		{
            bool boolReturnCode = false;
            String szDomainCtx;
			String szMbxSAMaccount;
			String szNewSMTP;

            statusMessage = String.Empty;

            string szDomainController = (string)GetSourceDC(registryValues);
            string szDCAdmin = (string)GetSourceDCAdmin(registryValues);
            string szDCAdminPwd = (string)GetSourceDCAdminPwd(registryValues);

            WriteLog(szDomainName);

            szDomainCtx = @"GC://" + szDomainController;

            try
            {
                DirectoryEntry ADentry = new DirectoryEntry(szDomainCtx, szDCAdmin, szDCAdminPwd, AuthenticationTypes.Secure | AuthenticationTypes.Signing | AuthenticationTypes.Sealing);

                DirectorySearcher searcher = new DirectorySearcher(ADentry);

                searcher.SizeLimit = Int32.MaxValue;	// unlimited sizelimit for returned Entries

                searcher.Filter = "(&(objectClass=user)(objectCategory=person)(mailNickname=" + EscapeLdapFilterValue(szMailbox) + ")(msExchMailboxGuid=*))";

                SearchResult ADsearchResult = searcher.FindOne();

                if (ADsearchResult == null)
                {
                    statusMessage = String.Format("Cannot find user {0}", szMailbox);
                    if (logger != null) logger.Log(Logging.actType.SystemOps, "Check mail NICK", String.Format("ERROR Cannot find user {0}", szMailbox), Logging.resType.Information, "User not found");
                    boolReturnCode = false;
                } else {
                    DirectoryEntry UserDE = ADsearchResult.GetDirectoryEntry();

                    PropertyCollection UserPropColl = UserDE.Properties;

                    szMbxSAMaccount = UserPropColl["saMAccountName"][0].ToString();

                    // The domain comes from GetSourceSmtp rather than from a method parameter, so
                    // the result depends only on the registry values and the account name.
                    szNewSMTP = szMbxSAMaccount + "@" + GetSourceSmtp(registryValues);
                    UserPropColl["proxyAddresses"].AddRange(new object[] { "smtp:" + szNewSMTP });

                    UserDE.CommitChanges();

                    boolReturnCode = true;
                    if (logger != null) logger.Log(Logging.actType.SystemOps, "Check mail NICK", String.Format("User {0} can be found As [{1}] - SMTP is [{2}]", szMailbox, szMbxSAMaccount, szNewSMTP), Logging.resType.Success);
                }
                searcher.Dispose();
                ADentry.Close();
                ADentry.Dispose();
            }
            catch (Exception caughtEx)
            {
                boolReturnCode = false;
                statusMessage = caughtEx.Message;
                if (logger != null) logger.Log(Logging.actType.SystemOps, "Check mail NICK", String.Format("ERROR Cannot find user {0}", szMailbox), Logging.resType.Exception, statusMessage);
            }

            if (logger != null) CloseLog(logger);

			return boolReturnCode;
		}	// ends AddSMTP2SourceMailbox


        /// <summary>
        /// Turns szRootOU from a distinguished name into a comma-separated list of bare names
        /// ordered from the top down, with the DC parts dropped. It then runs ADMT hidden through
        /// cmd.exe, logs the argument string, and returns true once the process has exited without
        /// an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public bool MigratePasswordUsingADMT(string szMailbox, string szDomainName, string szRootOU, String szPESserver, String szADMTexe)
		{
            bool boolReturnCode = false;
			String[] SplitLDAP;
			int myxElements, myx, myy;

            statusMessage = String.Empty;

			// Trace: "OU=Users,OU=Corp,DC=x,DC=y" splits into four parts. The first loop finds two
			// DC= parts, so myy becomes 3, and the second loop runs from index 1 down to 0. Each
			// three-character prefix is stripped, giving "Corp,Users".
			SplitLDAP = szRootOU.Split(new char[] { ',' });
			myxElements = SplitLDAP.Length;
			// Starting at 1 makes the second loop begin at the index of the last part that is not
			// DC=, which is the top-most OU.
			myy = 1;
            for (myx = myxElements - 1; myx >= 0; myx--)
            {
                // The test only recognises an uppercase-insensitive "DC=" at the very start of a
                // part, so it relies on there being no space after each comma.
                if (SplitLDAP[myx].Substring(0, 3).ToUpper().ToString() == "DC=")
                {
                    myy++;
                }
            } 

            szRootOU = "";
            for (myx = myxElements - myy; myx >= 0; myx--)
            {
                szRootOU = szRootOU + SplitLDAP[myx].Substring(3);
                if (myx > 0) { szRootOU = szRootOU + ","; }
            }

            WriteLog(szDomainName);

            try
            {
            // Call ADMT to move password 

                Process myprocess = new Process();

                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.FileName = "cmd.exe";
                // Every value except szADMTexe is caret-escaped before it is placed in the cmd
                // line. The source domain fills both {2} placeholders, and the source and target
                // controllers, target domain, converted OU path and PES server name fill the other
                // placeholders.
                startInfo.Arguments = String.Format("/c {0} /N {1}_*_* /Di /Mt {2}_ /To {2}_{3}_3 /Od {4} /T {5} /S {6} /Duos 3 /Obj U /Pws AA /Ptr E /V /Fd 2 /Log V /LogFile {7}", szADMTexe, EscapeCmdArgument(szMailbox), EscapeCmdArgument(Convert.ToString(GetSourceDomain2(registryValues))), EscapeCmdArgument(Convert.ToString(GetSourceDC(registryValues))), EscapeCmdArgument(Convert.ToString(GetTargetDomain2(registryValues))), EscapeCmdArgument(Convert.ToString(GetTargetDomainController(registryValues))), EscapeCmdArgument(szRootOU), EscapeCmdArgument(szPESserver));
                startInfo.UseShellExecute = false;
                // Standard output is redirected and read to the end before WaitForExit, which
                // keeps the child from blocking on a full output pipe.
                startInfo.RedirectStandardOutput = true;
                startInfo.CreateNoWindow = true;
                
                myprocess.StartInfo = startInfo;
                myprocess.Start();

                string result = "";
                while (!myprocess.StandardOutput.EndOfStream)
                {
                    result += myprocess.StandardOutput.ReadLine(); 
                }
                myprocess.WaitForExit();

                // Only the argument string is logged; the output collected in result is not
                // included.
                if (logger != null) logger.Log(Logging.actType.SystemOps, "ADMTv3", startInfo.Arguments, Logging.resType.Information);

                // only set the return code to true if we did not get araised an exception by starting the process -> this also means we do not get an exit code so we can not check 
                boolReturnCode = true;
            }
            catch (Exception caughtEx)
            {
                boolReturnCode = false;
                statusMessage = caughtEx.Message;
                if (logger != null) logger.Log(Logging.actType.SystemOps, "ADMTv3", String.Format("ERROR Cannot find user {0}", szMailbox), Logging.resType.Exception, statusMessage);
            }

            if (logger != null) CloseLog(logger);

			return boolReturnCode;
		}	// ends MigratePasswordUsingADMT


		/// <summary>
		/// Prepares text for a cmd.exe command line. A caret is placed before each of ^ &amp; |
		/// &lt; &gt; ( ) and the double quote, so cmd treats these characters literally, and
		/// carriage returns and line feeds are dropped so that the value cannot break into a new
		/// command line. For example, "a&amp;b" becomes "a^&amp;b". A null or empty value is
		/// returned unchanged.
		/// </summary>
		private static string EscapeCmdArgument(string value)
		{
			if (String.IsNullOrEmpty(value)) return value;
			// The capacity is set to twice the length because, at most, every character gains one
			// caret.
			System.Text.StringBuilder sb = new System.Text.StringBuilder(value.Length * 2);
			foreach (char c in value)
			{
				if (c == '\r' || c == '\n') continue;
				if ("^&|<>()\"".IndexOf(c) >= 0) sb.Append('^');
				sb.Append(c);
			}
			return sb.ToString();
		}

	}	// ends class MbxMigOperations
}	// ends namespace MbxMigLib
