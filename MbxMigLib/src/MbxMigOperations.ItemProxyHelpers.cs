/*
 * Small static wrappers let callers pass log arguments, format strings, PowerShell commands and
 * results, directory searchers, registry settings and group, mailbox and batch items around as
 * plain object values, with many of the wrappers casting back to the concrete type inside. A value
 * of the wrong type fails with an InvalidCastException at that cast rather than at the caller. The
 * constants hold the user lookup cmdlet text, its parameter and result member names, and an LDAP
 * filter template with two format slots. The one instance method opens the MFA session through the
 * shared remote-runspace opener.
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
		// Cmdlets, parameters and members of the user lookups in MbxMigOperations.UserStatus.
		private const string rkstrName_GetUser = "Get-User";
		/// <summary>
		/// These hold the same cmdlet text as rkstrName_GetUser, so changing one of the three does
		/// not change the others.
		/// </summary>
		private const string rkstrName_GetUserEntra = "Get-User";
		private const string rkstrName_GetUserForSA = "Get-User";
		private const string rkstrName_UPN = "Identity";
		private const string rstrName_SAM = "SamAccountName";
		private const string rstrName_GUID = "Guid";
		/// <summary>
		/// rstrName_DN holds DisplayName rather than a distinguished name, and rstrName_STAT holds
		/// AccountDisabled, which ObjectToBool can turn into a bool.
		/// </summary>
		private const string rstrName_DN = "DisplayName";
		private const string rstrName_STAT = "AccountDisabled";
		private const string LDAP_FLTR_UPN = "(&(objectClass=user)(|(userPrincipalName={0})(mail={1})))";

		/// <summary>
		/// The MFA session: a remote session to the server imported into a local runspace, with
		/// the same reuse rule as OpenRemoteRunspace.
		/// </summary>
		private bool OpenMfaRemoteRunspace(string user, string pwd, string server)
		{
			return OpenRemoteRunspaceAndImport(user, pwd, server, true, true);
		}

		/// <summary>
		/// opr and obj are cast to string before logging, so non-string values throw
		/// InvalidCastException, while null passes through as null.
		/// </summary>
		internal static void WriteLog(Logging logger, Logging.actType act, object opr, object obj, Logging.resType res)
		{
			logger.Log(act, (string)opr, (string)obj, res);
		}

		/// <summary>
		/// Same casts as WriteLog, with reason also cast to string and passed as the extra message.
		/// </summary>
		internal static void WriteLogWithMessage(Logging logger, Logging.actType act, object opr, object obj, Logging.resType res, object reason)
		{
			logger.Log(act, (string)opr, (string)obj, res, (string)reason);
		}

		internal static void CloseLog(Logging logger)
		{
			logger.Close();
		}

		internal static object GetErrorMessage(HCRemotePowerShellEngine engine)
		{
			return engine.ErrorMsg;
		}

		internal static object GetExceptionMessage(Exception e)
		{
			return e.Message;
		}

		/// <summary>
		/// string.Format throws ArgumentNullException on a null format, and FormatException when
		/// the format names a slot beyond arg0, for example {1}.
		/// </summary>
		internal static object FormatOneValue(object format, object arg0)
		{
			return string.Format((string)format, arg0);
		}

		internal static object FormatTwoValues(object format, object arg0, object arg1)
		{
			return string.Format((string)format, arg0, arg1);
		}

		internal static object FormatThreeValues(object format, object arg0, object arg1, object arg2)
		{
			return string.Format((string)format, arg0, arg1, arg2);
		}

		/// <summary>
		/// args is passed as the params array itself, so each element fills one slot: format
		/// "{0}-{1}" with {"a", "b"} gives "a-b".
		/// </summary>
		internal static object FormatWithArray(object format, object[] args)
		{
			return string.Format((string)format, args);
		}

		/// <summary>
		/// string.Concat treats null arguments as empty, so ConcatThree("a", null, "c") gives "ac".
		/// </summary>
		internal static object ConcatThree(object first, object second, object third)
		{
			return string.Concat(first, second, third);
		}

		internal static object ConcatTwo(object first, object second)
		{
			return string.Concat(first, second);
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when startIndex plus length passes the end:
		/// GetSubstring("abc", 1, 3) fails, while GetSubstring("abc", 1, 2) gives "bc".
		/// </summary>
		internal static object GetSubstring(object text, int startIndex, int length)
		{
			return ((string)text).Substring(startIndex, length);
		}

		/// <summary>
		/// Returns -1 when the character is absent, which must be checked before the result is used
		/// as an index for GetSubstring.
		/// </summary>
		internal static int IndexOfChar(object text, char value)
		{
			return ((string)text).IndexOf(value);
		}

		internal static object TrimString(object text)
		{
			return ((string)text).Trim();
		}

		/// <summary>
		/// Ordinal, case-sensitive comparison in which two nulls are equal and "A" differs from
		/// "a"; StringEquals below does exactly the same.
		/// </summary>
		internal static bool AreStringsEqual(object first, object second)
		{
			return string.Equals((string)first, (string)second);
		}

		internal static bool StringEquals(object first, object second)
		{
			return string.Equals((string)first, (string)second);
		}

		/// <summary>
		/// int.Parse throws FormatException on non-numeric text such as "12a" and
		/// ArgumentNullException on null.
		/// </summary>
		internal static int StringToInt(object value)
		{
			return int.Parse((string)value);
		}

		/// <summary>
		/// Convert.ToBoolean returns false for null, parses "True" or "false" in any casing, and
		/// throws FormatException on other strings such as "yes".
		/// </summary>
		internal static bool ObjectToBool(object value)
		{
			return Convert.ToBoolean(value);
		}

		internal static object GetCommandParameters(Command command)
		{
			return command.Parameters;
		}

		/// <summary>
		/// The value is added under the given name without a cast, so it keeps its own type when
		/// the command runs.
		/// </summary>
		internal static void AddCommandParameter(object parameters, object name, object value)
		{
			((CommandParameterCollection)parameters).Add((string)name, value);
		}

		internal static int GetResultCount(ICollection<PSObject> results)
		{
			return results.Count;
		}

		internal static object GetMemberValue(PSMemberInfo member)
		{
			return member.Value;
		}

		/// <summary>
		/// Returns false once past the last result; Current holds a result only after a true
		/// return.
		/// </summary>
		internal static bool AdvanceEnumerator(IEnumerator<PSObject> enumerator)
		{
			return enumerator.MoveNext();
		}

		/// <summary>
		/// Throws InvalidCastException if the value does not implement IDisposable.
		/// </summary>
		internal static void DisposeObject(object value)
		{
			((IDisposable)value).Dispose();
		}

		/// <summary>
		/// DirectorySearcher treats 0 as the server's default limit and rejects negative values
		/// with ArgumentException.
		/// </summary>
		internal static void SetSearcherSizeLimit(object searcher, int sizeLimit)
		{
			((DirectorySearcher)searcher).SizeLimit = sizeLimit;
		}

		/// <summary>
		/// The settings object is cast to RegistryValues, and the setting comes back untyped as
		/// object.
		/// </summary>
		internal static object GetTargetExchange(object rv)
		{
			return ((RegistryValues)rv).TargetExchange;
		}

		internal static object GetTargetExchangeAdmin(object rv)
		{
			return ((RegistryValues)rv).TargetExchangeAdmin;
		}

		internal static object GetTargetExchangeAdminPwd(object rv)
		{
			return ((RegistryValues)rv).TargetExchangeAdminPwd;
		}

		internal static object GetSourceExchange(object rv)
		{
			return ((RegistryValues)rv).SourceExchange;
		}

		internal static object GetSourceExchangeAdmin(object rv)
		{
			return ((RegistryValues)rv).SourceExchangeAdmin;
		}

		internal static object GetSourceExchangeAdminPwd(object rv)
		{
			return ((RegistryValues)rv).SourceExchangeAdminPwd;
		}

		internal static object GetTargetDomainController(object rv)
		{
			return ((RegistryValues)rv).TargetDC;
		}

		/// <summary>
		/// The group setters cast the value to string, so a non-string value throws
		/// InvalidCastException while null clears the property.
		/// </summary>
		internal static void SetGroupName(object item, object value)
		{
			((GroupItem)item).Group = (string)value;
		}

		internal static void SetGroupDisplayName(object item, object value)
		{
			((GroupItem)item).DisplayName = (string)value;
		}

		internal static void SetGroupSamAccountName(object item, object value)
		{
			((GroupItem)item).SAMaccountName = (string)value;
		}

		internal static void SetGroupManagedBy(object item, object value)
		{
			((GroupItem)item).ManagedBy = (string)value;
		}

		internal static void SetGroupPrimarySmtpAddress(object item, object value)
		{
			((GroupItem)item).PrimarySMTPaddress = (string)value;
		}

		internal static void SetGroupScope(object item, object value)
		{
			((GroupItem)item).GroupScope = (string)value;
		}

		internal static void SetGroupType(object item, object value)
		{
			((GroupItem)item).GroupType = (string)value;
		}

		internal static void SetGroupAcceptedDomain(object item, object value)
		{
			((GroupItem)item).AcceptedDomain = (string)value;
		}

		/// <summary>
		/// This one takes a bool directly, unlike the string-casting group setters above.
		/// </summary>
		internal static void SetGroupSenderAuth(object item, bool value)
		{
			((GroupItem)item).SenderAuth = value;
		}

		internal static object GetGroupName(object item)
		{
			return ((GroupItem)item).Group;
		}

		internal static object GetGroupScope(object item)
		{
			return ((GroupItem)item).GroupScope;
		}

		internal static object GetGroupType(object item)
		{
			return ((GroupItem)item).GroupType;
		}

		internal static void SetMailbox2(object item, object value)
		{
			((MailboxItem)item).Mailbox = (string)value;
		}

		internal static void SetMailboxDisplayName(object item, object value)
		{
			((MailboxItem)item).DisplayName = (string)value;
		}

		internal static void SetMailboxGuid(object item, object value)
		{
			((MailboxItem)item).GUID = (string)value;
		}

		/// <summary>
		/// SetMoveStatus matches exact text, so any unmatched value, including null or other casing
		/// such as "queued", becomes New.
		/// </summary>
		internal static void SetMailboxMoveStatus(object item, object value)
		{
			((MailboxItem)item).SetMoveStatus((string)value);
		}

		/// <summary>
		/// Takes a mailbox item or a dependency item: both name their mailbox.
		/// </summary>
		internal static object GetMailbox(object item)
		{
			// A dependency item is checked first; any other type is cast to MailboxItem, so an
			// unrelated object throws InvalidCastException.
			return item is MailboxDependencyItem dependency ? dependency.Mailbox : ((MailboxItem)item).Mailbox;
		}

		internal static object GetMailboxGuid(object item)
		{
			return ((MailboxItem)item).GUID;
		}

		internal static object GetMailboxMoveStatus(object item)
		{
			// Returns display text that SetMoveStatus maps back to the same status, e.g. Prepared
			// gives "Pending/Prepared" and New gives "New".
			return ((MailboxItem)item).GetMoveStatus();
		}

		internal static void SetBatchName(object item, object value)
		{
			((BatchItem)item).BatchName = (string)value;
		}

		internal static void SetBatchStatus(object item, object value)
		{
			((BatchItem)item).Status = (string)value;
		}

		/// <summary>
		/// The batch counters take int directly; only the batch name and status are cast from
		/// object.
		/// </summary>
		internal static void SetBatchTotal(object item, int value)
		{
			((BatchItem)item).Total = value;
		}

		internal static void SetBatchSynced(object item, int value)
		{
			((BatchItem)item).Synced = value;
		}

		internal static void SetBatchFinalized(object item, int value)
		{
			((BatchItem)item).Finalized = value;
		}

		internal static void SetBatchFailed(object item, int value)
		{
			((BatchItem)item).Failed = value;
		}
    }
}
