/*
 * Checks whether objects exist in an Exchange environment over a remote PowerShell runspace. Each
 * public method opens a runspace, runs one Get-* cmdlet with an Identity parameter, and returns
 * true only when the cmdlet returns at least one object. The methods share the class fields
 * statusMessage, logger, registryValues and powerShellEngine. statusMessage is cleared on entry
 * and filled with a formatted resource string or exception text when the answer is false, so
 * callers should read it right after a false return. Each method closes the logger before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Runspace = System.Management.Automation.Runspaces.Runspace;

namespace MbxMigLib {
    //Mailbox Migration operations
    public partial class MbxMigOperations {

        //Check to see if an accepted domain exists
        public
        bool AcceptedDomainExists(string szDomainName) {
            // Starts false, so every branch except the non-empty-output case returns false.
            bool lOpStatus = false;
            // Cleared before any work so that a message from an earlier call is not reported for
            // this one; the success path below leaves it empty.
            statusMessage = string.Empty;
            // This call sits outside the try block, so an exception thrown here reaches the caller
            // instead of becoming a false result.
            WriteLog(szDomainName);

            try {
                // Uses the class-level userName, password and cloudUserName fields rather than
                // registryValues, and passes a fixed false where the other checks pass their
                // msOnline parameter.
                if (OpenRemoteRunspace(userName, password, cloudUserName, false)) {
                    Command PScmd = new Command("Get-AcceptedDomain");
                    ICollection<PSObject> PSOutput;
                    // Identity names the domain to look up; the cmdlet's output is then judged
                    // only by whether it is null and by its count.
                    PScmd.Parameters.Add("Identity", szDomainName);
                    PSOutput = RunCommand(PScmd);

                    // A null collection and an empty one are reported with different resource
                    // strings (16124 with 4608 versus 16030 with 4514), so statusMessage and the
                    // log can tell the two cases apart.
                    if (PSOutput != null) {
                        if (PSOutput.Count > 0) {
                            // Any count above zero counts as found; with two matches, for example,
                            // the log entry carries "2" and the method still returns true.
                            if (logger != null) WriteLog(logger, Logging.actType.SystemOps, "Get-AcceptedDomain", FormatTwoValues(GetResourceString(15974), szDomainName, PSOutput.Count.ToString()), Logging.resType.Success);

                            lOpStatus = true;
                        } else {
                            statusMessage = (string)FormatOneValue(GetResourceString(16030), szDomainName);
                            if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-AcceptedDomain", FormatOneValue(GetResourceString(7702), szDomainName), Logging.resType.Information, GetResourceString(4514));
                        }
                    } else {
                        statusMessage = (string)FormatOneValue(GetResourceString(16124), szDomainName);
                        if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-AcceptedDomain", FormatOneValue(GetResourceString(7702), szDomainName), Logging.resType.Information, GetResourceString(4608));
                    }
                } else {
                    lOpStatus = false;
                    // When the runspace cannot be opened, the error text comes from
                    // powerShellEngine instead of a resource string, and the log entry names
                    // cloudUserName.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), cloudUserName, Logging.resType.Error, statusMessage);
                }
            } catch (System.Exception e) {
                lOpStatus = false;
                statusMessage = e.Message;
                if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-AcceptedDomain", FormatOneValue(GetResourceString(7702), szDomainName), Logging.resType.Exception, statusMessage);
            }

            // Placed after the try/catch so the log is closed whether the check succeeded, failed
            // or threw.
            if (logger != null) CloseLog(logger);

            return lOpStatus;
        }

        //Check to see if a mailbox exists
        public
        bool MailboxExists(string szMailbox, string szDomainName, bool sourceExchange, bool msOnline = false, bool mfaEnabled = false) {
            bool lOpStatus = false;
            statusMessage = string.Empty;
            // szDomainName is used only for this WriteLog call; the lookup itself is by szMailbox
            // alone.
            WriteLog(szDomainName);

            try {
                // sourceExchange picks the source or target admin, password and server from
                // registryValues for all three arguments. mfaEnabled selects
                // OpenMfaRemoteRunspace, which takes no msOnline flag, so msOnline matters only
                // when mfaEnabled is false. Example: with sourceExchange false, msOnline true and
                // mfaEnabled false, OpenRemoteRunspace is called with the target admin, target
                // password, target server and true.
                if (mfaEnabled ? OpenMfaRemoteRunspace((string)(sourceExchange ? GetSourceExchangeAdmin(registryValues) : GetTargetExchangeAdmin(registryValues)), (string)(sourceExchange ? GetSourceExchangeAdminPwd(registryValues) : GetTargetExchangeAdminPwd(registryValues)), (string)(sourceExchange ? GetSourceExchange(registryValues) : GetTargetExchange(registryValues))) : OpenRemoteRunspace((string)(sourceExchange ? GetSourceExchangeAdmin(registryValues) : GetTargetExchangeAdmin(registryValues)), (string)(sourceExchange ? GetSourceExchangeAdminPwd(registryValues) : GetTargetExchangeAdminPwd(registryValues)), (string)(sourceExchange ? GetSourceExchange(registryValues) : GetTargetExchange(registryValues)), msOnline)) {
                    Command PScmd = new Command("Get-Mailbox");
                    ICollection<PSObject> PSOutput;
                    PScmd.Parameters.Add("Identity", szMailbox);
                    PSOutput = RunCommand(PScmd);

                    if (PSOutput != null) {
                        if (PSOutput.Count > 0) {
                            // The last value labels the side that was checked, "Exchange" for
                            // source and "Target" otherwise; the same label appears in every log
                            // entry of this method.
                            if (logger != null) WriteLog(logger, Logging.actType.SystemOps, "Get-Mailbox", FormatThreeValues(GetResourceString(16194), szMailbox, PSOutput.Count.ToString(), sourceExchange ? "Exchange" : "Target"), Logging.resType.Success);

                            lOpStatus = true;
                        } else {
                            statusMessage = (string)FormatOneValue(GetResourceString(14292), szMailbox);
                            if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-Mailbox", String.Format("Get-Mailbox-Identity {0}, version {1}", szMailbox, sourceExchange ? "Exchange" : "Target"), Logging.resType.Information, GetResourceString(4514));
                        }
                    } else {
                        // A null result gets its own resource string (14372), distinct from the
                        // empty-result message above.
                        statusMessage = (string)FormatOneValue(GetResourceString(14372), szMailbox);
                        if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-Mailbox", String.Format("Get-Mailbox-Identity {0}, version {1}", szMailbox, sourceExchange ? "Exchange" : "Target"), Logging.resType.Information, GetResourceString(4608));
                    }
                } else {
                    lOpStatus = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    // The log entry names the server being connected to, chosen by the same
                    // sourceExchange test used to open the runspace.
                    if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), sourceExchange ? GetSourceExchange(registryValues) : GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            } catch (System.Exception e) {
                lOpStatus = false;
                
                statusMessage = e.Message;

                // The exception entry uses the same Identity and side text as the information
                // entries, so all outcomes for one mailbox read alike in the log.
                if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-Mailbox", String.Format("Get-Mailbox-Identity {0}, version {1}", szMailbox, sourceExchange ? "Exchange" : "Target"), Logging.resType.Exception, statusMessage);

            }

            if (logger != null) CloseLog(logger);

            return lOpStatus;
        }

        //Check to see if a user exists
        public
        bool UserExists(string szMailbox, string szDomainName, string szOrgUnitName, bool msOnline = false, bool mfaEnabled = false) {
            bool lOpStatus = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try {
                // Unlike MailboxExists, this check has no source option and always reads the
                // target admin, password and server from registryValues; msOnline is again ignored
                // on the MFA path.
                if (mfaEnabled ? OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues)) : OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline)) {
                    Command PScmd = new Command("Get-User");
                    ICollection<PSObject> PSOutput;
                    PScmd.Parameters.Add("Identity", szMailbox);
                    // A second parameter, whose name comes from resource 5192, carries
                    // szOrgUnitName, so the cmdlet receives it together with Identity.
                    PScmd.Parameters.Add(GetResourceString(5192), szOrgUnitName);
                    PSOutput = RunCommand(PScmd);

                    if (PSOutput != null) {
                        if (PSOutput.Count > 0) {
                            // Reuses the success resource (15974) from AcceptedDomainExists, with
                            // the mailbox name and match count as its two values.
                            if (logger != null) WriteLog(logger, Logging.actType.SystemOps, "Get-User", FormatTwoValues(GetResourceString(15974), szMailbox, PSOutput.Count.ToString()), Logging.resType.Success);

                            lOpStatus = true;
                        } else {
                            statusMessage = (string)FormatOneValue(GetResourceString(16374), szMailbox);
                            if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-User", FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4514));
                        }
                    } else {
                        statusMessage = (string)FormatOneValue(GetResourceString(16448), szMailbox);
                        if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-User", FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Information, GetResourceString(4608));
                    }
                } else {
                    lOpStatus = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    // The failed-connection entry names the target server, the only side this
                    // method connects to.
                    if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            } catch (System.Exception e) {
                lOpStatus = false;
                // The exception text replaces any message, so statusMessage holds only the latest
                // failure.
                statusMessage = e.Message;
 
                if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-User", FormatOneValue(GetResourceString(7702), szMailbox), Logging.resType.Exception, statusMessage);

            }

            // Closes the log on every outcome, including the exception branch.
            if (logger != null) CloseLog(logger);

            return lOpStatus;
        }

        //Check to see if an Active Directory group exists
        public
        bool GroupExists(string szGroupName, string szDomainName, string szOrgUnitName, bool msOnline = false, bool mfaEnabled = false) {
            bool lOpStatus = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try {
                // Uses the same target-only connection as UserExists, so groups are looked up only
                // on the target side.
                if (mfaEnabled ? OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues)) : OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline)) {
                    Command PScmd = new Command("Get-Group");
                    ICollection<PSObject> PSOutput;
                    PScmd.Parameters.Add("Identity", szGroupName);
                    // Passes szOrgUnitName under the parameter name from resource 5192, matching
                    // the Get-User call in UserExists.
                    PScmd.Parameters.Add(GetResourceString(5192), szOrgUnitName);
                    PSOutput = RunCommand(PScmd);

                    if (PSOutput != null) {
                        if (PSOutput.Count > 0) {
                            // Found means at least one object came back; the count goes into the
                            // success log entry.
                            if (logger != null) WriteLog(logger, Logging.actType.SystemOps, "Get-Group", FormatTwoValues(GetResourceString(15974), szGroupName, PSOutput.Count.ToString()), Logging.resType.Success);

                            lOpStatus = true;
                        } else {
                            statusMessage = (string)FormatOneValue(GetResourceString(16520), szGroupName);
                            if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-Group", FormatOneValue(GetResourceString(7702), szGroupName), Logging.resType.Information, GetResourceString(4514));
                        }
                    } else {
                        statusMessage = (string)FormatOneValue(GetResourceString(16448), szGroupName);
                        if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-Group", FormatOneValue(GetResourceString(7702), szGroupName), Logging.resType.Information, GetResourceString(4608));
                    }
                } else {
                    lOpStatus = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                }
            } catch (System.Exception e) {
                lOpStatus = false;
                statusMessage = e.Message;
                
                // The exception entry repeats the Get-Group label and group name, so it can be
                // matched with the other entries for the same identity.
                if (logger != null) WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-Group", FormatOneValue(GetResourceString(7702), szGroupName), Logging.resType.Exception, statusMessage);

            }

            // Runs after the try/catch so the logger is closed whether or not the check succeeded.
            if (logger != null) CloseLog(logger);

            return lOpStatus;
        }
    }
}
