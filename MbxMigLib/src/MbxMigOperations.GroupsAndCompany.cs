/*
 * Creates a distribution group, adds a member to a group, and reads the organization name and
 * license SKU list by running PowerShell commands over a remote runspace to the target Exchange
 * server. Each method follows the same path: clear statusMessage, open a runspace with the admin
 * name, password and server read from registryValues, build a Command, run it through RunCommand,
 * then treat a null result, an empty result and a non-empty result as three separate outcomes. The
 * methods share the instance fields statusMessage, logger, registryValues and powerShellEngine, so
 * a caller reads statusMessage after the call returns to learn why it failed. Exceptions never
 * leave these methods; they are caught and turned into statusMessage, and logger is closed at the
 * end of every call when it is set.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        /// <summary>
        /// Returns true only when New-DistributionGroup hands back at least one object; every other
        /// outcome returns false with the reason in statusMessage. szDomainName appears only in log
        /// text and is not passed to the command.
        /// </summary>
        public bool AddGroup(string szDomainName, string szOrgUnitName, string szGroupName, string szSAMaccoutName, string szManagedBy, string szGroupType, string szPrimarySMTPaddress, bool bSenderAuth, bool msOnline = false, bool mfaEnabled = false)
        {
            // Starting at false means every path except a non-empty result ends as a failure
            // without needing to set it again.
            bool status = false;
            // Cleared first so a message left by an earlier call does not appear to belong to a
            // call that succeeds.
            statusMessage = string.Empty;
            WriteLog(szDomainName);
            try
            {
                // mfaEnabled takes priority over msOnline when choosing how to connect: with
                // mfaEnabled true the MFA open is used and msOnline is not passed to it, although
                // msOnline still picks the parameter set below.
                if ((mfaEnabled == true) ? OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues)) : OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline))
                {
                    Command command = new Command("New-DistributionGroup");
                    // With msOnline set, only the parameters that the online service accepts are
                    // added.
                    if (!msOnline)
                    {
                        command.Parameters.Add("Name", szGroupName);
                        // The group name is passed a second time, under a parameter name read from
                        // resources rather than written here.
                        command.Parameters.Add(GetResourceString(5232), szGroupName);
                        command.Parameters.Add("ManagedBy", szManagedBy);
                        command.Parameters.Add("SamAccountName", szSAMaccoutName);
                        command.Parameters.Add("OrganizationalUnit", szOrgUnitName);
                        // The value from GetTargetDomainController is sent under a resource-named
                        // parameter, and only on this branch.
                        command.Parameters.Add(GetResourceString(6526), GetTargetDomainController(registryValues));
                        command.Parameters.Add("Type", szGroupType);
                        command.Parameters.Add("PrimarySmtpAddress", szPrimarySMTPaddress);
                        command.Parameters.Add("RequireSenderAuthenticationEnabled", bSenderAuth);
                        // A resource-named parameter is set to false; the msOnline branch leaves
                        // it out.
                        command.Parameters.Add(GetResourceString(6574), false);
                    }
                    else
                    {
                        command.Parameters.Add("Name", szGroupName);
                        command.Parameters.Add("ManagedBy", szManagedBy);
                        command.Parameters.Add("Type", szGroupType);
                        command.Parameters.Add("PrimarySmtpAddress", szPrimarySMTPaddress);
                        command.Parameters.Add("RequireSenderAuthenticationEnabled", bSenderAuth);
                    }
                    // A null result and an empty collection are reported with different messages,
                    // so the two checks below must stay separate.
                    ICollection<PSObject> loDistGroups = RunCommand(command);
                    if (loDistGroups != null)
                    {
                        if (loDistGroups.Count > 0)
                        {
                            if (logger != null)
                            {
                                WriteLog(logger, Logging.actType.SystemOps, "New-DistributionGroup", string.Format("Domain [{0}] Group [{1}]", szDomainName, szGroupName), Logging.resType.Success);
                            }
                            status = true;
                        }
                        else
                        {
                            // An empty result means the command ran but returned no group; the
                            // group name is formatted into the message.
                            statusMessage = string.Format(GetResourceString(6592), szGroupName);
                            if (logger != null)
                            {
                                WriteLogWithMessage(logger, Logging.actType.SystemOps, "New-DistributionGroup", string.Format("Domain [{0}] Group [{1}]", szDomainName, szGroupName), Logging.resType.Information, GetResourceString(4514));
                            }
                        }
                    }
                    else
                    {
                        // A null result gets a different message from the empty case, again with
                        // the group name formatted into it.
                        statusMessage = string.Format(GetResourceString(6692), szGroupName);
                        if (logger != null)
                        {
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, "New-DistributionGroup", string.Format("Domain [{0}] Group [{1}]", szDomainName, szGroupName), Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    // Reached when neither runspace open succeeds; the reason is read from
                    // powerShellEngine rather than from an exception.
                    status = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                    {
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                status = false;
                // Any exception, including one thrown while opening the runspace or building
                // parameters, ends here with status false.
                statusMessage = (string)GetExceptionMessage(ex);
                if (logger != null)
                {
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, "AddGroup", string.Format("Domain [{0}] Group [{1}]", szDomainName, szGroupName), Logging.resType.Exception, statusMessage);
                }
            }
            // Runs after success, failure and exception alike, so each call closes the log it
            // wrote to.
            if (logger != null)
            {
                CloseLog(logger);
            }
            return status;
        }
        /// <summary>
        /// Adds the single member szMember to szGroupName on each call, with the same connection
        /// choice, result handling and log closing as AddGroup.
        /// </summary>
        public bool AddGroupMembers(string szDomainName, string szGroupName, string szMember, bool msOnline = false, bool mfaEnabled = false)
        {
            bool status = false;
            statusMessage = string.Empty;
            WriteLog(szDomainName);
            try
            {
                if ((mfaEnabled == true) ? OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues)) : OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline))
                {
                    Command command = new Command("Add-DistributionGroupMember");
                    // With msOnline set, only Identity, Member and the manager check bypass are
                    // passed, as the online service accepts no domain controller.
                    if (!msOnline)
                    {
                        command.Parameters.Add("Identity", szGroupName);
                        command.Parameters.Add(GetResourceString(6526), GetTargetDomainController(registryValues));
                        command.Parameters.Add("Member", szMember);
                        // Set on both branches so the add is attempted even when the connecting
                        // admin is not listed as a manager of the group.
                        command.Parameters.Add("BypassSecurityGroupManagerCheck", true);
                        command.Parameters.Add(GetResourceString(6574), false);
                    }
                    else
                    {
                        command.Parameters.Add("Identity", szGroupName);
                        command.Parameters.Add("Member", szMember);
                        command.Parameters.Add("BypassSecurityGroupManagerCheck", true);
                    }
                    // Success again requires a non-empty result; a null or empty collection sets
                    // statusMessage and leaves status false.
                    ICollection<PSObject> group = RunCommand(command);
                    if (group != null)
                    {
                        if (group.Count > 0)
                        {
                            if (logger != null)
                            {
                                WriteLog(logger, Logging.actType.SystemOps, "Add-DistributionGroupMember", string.Format("Domain [{0}] Group [{1}]", szDomainName, szGroupName), Logging.resType.Success);
                            }
                            status = true;
                        }
                        else
                        {
                            statusMessage = string.Format(GetResourceString(6908), szGroupName);
                            if (logger != null)
                            {
                                WriteLogWithMessage(logger, Logging.actType.SystemOps, "Add-DistributionGroupMember", string.Format("Domain [{0}] Group [{1}]", szDomainName, szGroupName), Logging.resType.Information, GetResourceString(4514));
                            }
                        }
                    }
                    else
                    {
                        // Null result: the message differs from the empty-result case, with the
                        // group name formatted in.
                        statusMessage = string.Format(GetResourceString(7020), szGroupName);
                        if (logger != null)
                        {
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, "Add-DistributionGroupMember", string.Format("Domain [{0}] Group [{1}]", szDomainName, szGroupName), Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    status = false;
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                    {
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one from opening the runspace, ends here with status
                // false.
                status = false;
                statusMessage = (string)GetExceptionMessage(ex);
                if (logger != null)
                {
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, "Add-DistributionGroupMember", string.Format("Domain [{0}] Group [{1}]", szDomainName, szGroupName), Logging.resType.Exception, statusMessage);
                }
            }
            if (logger != null)
            {
                CloseLog(logger);
            }
            return status;
        }
        /// <summary>
        /// Returns the organization Name, or "Pending" when it could not be read, and appends every
        /// AccountSkuId found to licenseList. The caller supplies licenseList; existing entries are
        /// kept and no duplicates are removed.
        /// </summary>
        public string GetCompanyDetails(ref List<string> licenseList)
        {
            // "Pending" stays the return value whenever the organization lookup fails, returns
            // nothing or throws, so statusMessage is where the cause is found.
            string output = "Pending";
            statusMessage = string.Empty;
            WriteLog(GetResourceString(3292));
            try
            {
                // Unlike the group methods there is no MFA path here; the runspace is always
                // opened through OpenRemoteRunspaceAndImport.
                if (OpenRemoteRunspaceAndImport((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), true, true))
                {
                    Command command = new Command("Get-OrganizationConfig");
                    ICollection<PSObject> collection = RunCommand(command);
                    if (collection != null)
                    {
                        if (collection.Count > 0)
                        {
                            // Only the first returned object is read; the break ends the loop, so
                            // with two objects the second is ignored.
                            using (IEnumerator<PSObject> enumerator = collection.GetEnumerator())
                            {
                                while (enumerator.MoveNext())
                                {
                                    // If the Name member's Value is null, ToString throws, and the
                                    // outer catch records the message while output stays
                                    // "Pending".
                                    output = enumerator.Current.Members["Name"].Value.ToString();
                                    break;
                                }
                            }
                            if (logger != null)
                            {
                                WriteLog(logger, Logging.actType.SystemOps, "Get-OrganizationConfig", "", Logging.resType.Success);
                            }
                        }
                        else
                        {
                            statusMessage = string.Format(GetResourceString(7210), Array.Empty<object>());
                            if (logger != null)
                            {
                                WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-OrganizationConfig", "", Logging.resType.Information, GetResourceString(4514));
                            }
                        }
                    }
                    else
                    {
                        statusMessage = string.Format(GetResourceString(7312), Array.Empty<object>());
                        if (logger != null)
                        {
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-OrganizationConfig", "", Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                    // The SKU query runs whatever the first query's outcome. Only failures write
                    // statusMessage, so if both fail the SKU message overwrites the organization
                    // message, and if only the first fails its message survives.
                    command = new Command("Get-MsolAccountSku");
                    collection = RunCommand(command);
                    if (collection != null)
                    {
                        if (collection.Count > 0)
                        {
                            using (IEnumerator<PSObject> enumerator2 = collection.GetEnumerator())
                            {
                                while (enumerator2.MoveNext())
                                {
                                    PSObject current4 = enumerator2.Current;
                                    // Entries are appended in the order returned; three SKUs
                                    // returned adds three strings after whatever the list already
                                    // held.
                                    licenseList.Add(current4.Members["AccountSkuId"].Value.ToString());
                                }
                            }
                            if (logger != null)
                            {
                                WriteLog(logger, Logging.actType.SystemOps, "Get-MsolAccountSku", "", Logging.resType.Success);
                            }
                        }
                        else
                        {
                            statusMessage = string.Format(GetResourceString(7458), Array.Empty<object>());
                            if (logger != null)
                            {
                                WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-MsolAccountSku", "", Logging.resType.Information, GetResourceString(4514));
                            }
                        }
                    }
                    else
                    {
                        statusMessage = string.Format(GetResourceString(7544), Array.Empty<object>());
                        if (logger != null)
                        {
                            WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-MsolAccountSku", "", Logging.resType.Information, GetResourceString(4608));
                        }
                    }
                }
                else
                {
                    // With no runspace neither query runs: output stays "Pending" and licenseList
                    // is unchanged.
                    statusMessage = (string)GetErrorMessage(powerShellEngine);
                    if (logger != null)
                    {
                        WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620), GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception thrown partway through the SKU loop leaves the entries already
                // appended in licenseList.
                statusMessage = (string)GetExceptionMessage(ex);
                if (logger != null)
                {
                    // The log entry is labelled with the first cmdlet even when the exception came
                    // from the SKU step.
                    WriteLogWithMessage(logger, Logging.actType.SystemOps, "Get-OrganizationConfig", "", Logging.resType.Exception, statusMessage);
                }
            }
            if (logger != null)
            {
                CloseLog(logger);
            }
            // Returned whether or not the SKU step succeeded, so a real organization name does not
            // mean licenseList was filled.
            return output;
        }
    }
}
