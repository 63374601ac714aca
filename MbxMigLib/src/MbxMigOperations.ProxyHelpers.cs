/*
 * Lets loosely typed callers use concrete .NET, DirectoryServices, PowerShell and Process APIs.
 * Each static helper takes object arguments, casts them to one expected type and does a single
 * property read, property write or method call, boxing the result as object where needed. The
 * casts are the only type check, so a wrong argument type throws InvalidCastException, and a null
 * target throws NullReferenceException when its member is used. Some helpers belong to sequences
 * where order matters, such as filling in a ProcessStartInfo before starting and reading a
 * process, or staging DirectoryEntry property changes before committing them. The nested
 * ItemMatcher compares items to a stored reference item by lowercased mailbox name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.DirectoryServices;
using System.Text;

namespace MbxMigLib
{
	public partial class MbxMigOperations
	{
		/// <summary>
		/// The value is cast to string, so a null value is stored as null, while a boxed non-string
		/// value throws InvalidCastException rather than being converted.
		/// </summary>
		internal static void SetStatusDetail(object item, object value)
		{
			((MoveStatusDetail)item).StatusDetail = (string)value;
		}

		internal static void SetPercentComplete(object item, object value)
		{
			((MoveStatusDetail)item).PercentComplete = (string)value;
		}

		internal static void SetTotalMailboxSize(object item, object value)
		{
			((MoveStatusDetail)item).TotalMailboxSize = (string)value;
		}

		internal static object GetTotalMailboxSize(object item)
		{
			return ((MoveStatusDetail)item).TotalMailboxSize;
		}

		internal static int LastIndexOfChar(object text, char value)
		{
			return ((string)text).LastIndexOf(value);
		}

		internal static void SetMailboxDatabase(object item, object value)
		{
			((DatabaseItem)item).MailboxDatabase = (string)value;
		}

		internal static void SetDatabaseSize(object item, object value)
		{
			((DatabaseItem)item).DatabaseSize = (string)value;
		}

		internal static void SetIsMounted(object item, bool value)
		{
			((DatabaseItem)item).IsMounted = value;
		}

		internal static int GetTargetServerType(object rv)
		{
			return ((RegistryValues)rv).TargetServerType;
		}

		/// <summary>
		/// Convert.ToInt32 maps a null reference to 0, rounds doubles to the nearest even integer
		/// on ties, and throws on non-numeric strings or out-of-range values.
		/// </summary>
		internal static int ToInt32(object value)
		{
			return Convert.ToInt32(value);
		}

		/// <summary>
		/// Array.GetValue(int) works only on one-dimensional arrays, so a multi-dimensional array
		/// throws ArgumentException.
		/// </summary>
		internal static object GetArrayValue(object array, int index)
		{
			return ((Array)array).GetValue(index);
		}

		internal static object GetDirectoryEntryName(object entry)
		{
			return ((DirectoryEntry)entry).Name;
		}

		internal static void CloseDirectoryEntry(object entry)
		{
			((DirectoryEntry)entry).Close();
		}

		internal static void SetSearcherPageSize(object searcher, int pageSize)
		{
			((DirectorySearcher)searcher).PageSize = pageSize;
		}

		internal static void SetSearcherFilter(object searcher, object filter)
		{
			((DirectorySearcher)searcher).Filter = (string)filter;
		}

		internal static object FindOneResult(object searcher)
		{
			// FindOne returns null when nothing matches the current Filter, so callers must check
			// before passing the result to GetSearchResultEntry. Filter and PageSize have to be
			// set on the searcher before this call.
			return ((DirectorySearcher)searcher).FindOne();
		}

		internal static object GetSearchResultEntry(object result)
		{
			return ((SearchResult)result).GetDirectoryEntry();
		}

		internal static object GetEntryProperties(object entry)
		{
			return ((DirectoryEntry)entry).Properties;
		}

		internal static object GetPropertyByName(object properties, object name)
		{
			// Indexing PropertyCollection by an attribute name returns a PropertyValueCollection
			// even when the attribute has no values, so an empty collection stands for an unset
			// attribute.
			return ((System.DirectoryServices.PropertyCollection)properties)[(string)name];
		}

		internal static object GetPropertyValueAt(object values, int index)
		{
			return ((PropertyValueCollection)values)[index];
		}

		internal static void SetPropertyValueAt(object values, int index, object value)
		{
			((PropertyValueCollection)values)[index] = value;
		}

		/// <summary>
		/// Property writes made through the value collections stay in the entry's local cache until
		/// this call sends them to the directory. Skipping it discards those writes.
		/// </summary>
		internal static void CommitDirectoryEntry(object entry)
		{
			((DirectoryEntry)entry).CommitChanges();
		}

		internal static void DisposeComponent(object component)
		{
			((System.ComponentModel.Component)component).Dispose();
		}

		internal static object GetTargetDCAdmin(object rv)
		{
			return ((RegistryValues)rv).TargetDCadmin;
		}

		internal static object GetTargetDCAdminPwd(object rv)
		{
			return ((RegistryValues)rv).TargetDCadminPwd;
		}

		internal static object GetSourceDC(object rv)
		{
			return ((RegistryValues)rv).SourceDC;
		}

		internal static object GetSourceDCAdmin(object rv)
		{
			return ((RegistryValues)rv).SourceDCadmin;
		}

		internal static object GetSourceDCAdminPwd(object rv)
		{
			return ((RegistryValues)rv).SourceDCadminPwd;
		}

		internal static object GetPropertyValue(object values)
		{
			// PropertyValueCollection.Value returns null for no values, the single object for one
			// value, and an object array when there are several. Callers must therefore handle all
			// three shapes.
			return ((PropertyValueCollection)values).Value;
		}

		/// <summary>
		/// DeleteTree removes the entry together with every child object beneath it, not just the
		/// entry itself.
		/// </summary>
		internal static void DeleteDirectoryTree(object entry)
		{
			((DirectoryEntry)entry).DeleteTree();
		}

		internal static Guid GetDirectoryEntryGuid(object entry)
		{
			return ((DirectoryEntry)entry).Guid;
		}

		/// <summary>
		/// Convert.ToString returns an empty string rather than null for a null argument.
		/// </summary>
		internal static object ToStringValue(object value)
		{
			return Convert.ToString(value);
		}

		internal static object GetDirectoryEntryOptions(object entry)
		{
			return ((DirectoryEntry)entry).Options;
		}

		internal static void SetPasswordEncoding(object options, PasswordEncodingMethod method)
		{
			((DirectoryEntryConfiguration)options).PasswordEncoding = method;
		}

		/// <summary>
		/// DirectoryEntry.Invoke calls a native directory method by name with the argument array.
		/// Any failure comes back wrapped in a TargetInvocationException.
		/// </summary>
		internal static object InvokeDirectoryEntryMethod(object entry, object methodName, object args)
		{
			return ((DirectoryEntry)entry).Invoke((string)methodName, (object[])args);
		}

		internal static int GetPipelineReaderCount(object reader)
		{
			// Count is the number of objects currently buffered in the pipeline reader, not a
			// total for the whole command.
			return ((PipelineReader<object>)reader).Count;
		}

		internal static object GetErrorRecordException(object record)
		{
			return ((ErrorRecord)record).Exception;
		}

		internal static bool IsNullOrEmptyString(object text)
		{
			return string.IsNullOrEmpty((string)text);
		}

		internal static bool StringContains(object text, object value)
		{
			// string.Contains(string) compares ordinally and throws ArgumentNullException when
			// value is null.
			return ((string)text).Contains((string)value);
		}

		internal static object ToUpperInvariantText(object text)
		{
			return ((string)text).ToUpperInvariant();
		}

		internal static object FormatExceptionText(object exception)
		{
			return FormatExceptionDetails((Exception)exception);
		}

		internal static object GetInnerException(object exception)
		{
			return ((Exception)exception).InnerException;
		}

		internal static object SplitString(object text, object separators)
		{
			return ((string)text).Split((char[])separators);
		}

		internal static object ToLowerText(object text)
		{
			// ToLower uses the current culture, unlike ToLowerInvariant below, so results can
			// differ per machine. For example, under a Turkish culture "I" becomes a dotless i.
			return ((string)text).ToLower();
		}

		internal static void SetMailbox(object item, object value)
		{
			((MailboxDependencyItem)item).Mailbox = (string)value;
		}

		internal static void SetAlreadyMoved(object item, bool value)
		{
			((MailboxDependencyItem)item).AlreadyMoved = value;
		}

		internal static void SetSendOnBehalf(object item, bool value)
		{
			((MailboxDependencyItem)item).SendOnBehalf = value;
		}

		internal static void SetSendAs(object item, bool value)
		{
			((MailboxDependencyItem)item).SendAs = value;
		}

		internal static void SetFullAccess(object item, bool value)
		{
			((MailboxDependencyItem)item).FullAccess = value;
		}

		internal static bool StringNotEquals(object first, object second)
		{
			// The == operator compares ordinally and is null-safe, so two nulls count as equal and
			// null versus "" counts as different.
			return (string)first != (string)second;
		}

		internal static object ToLowerInvariantText(object text)
		{
			return ((string)text).ToLowerInvariant();
		}

		internal static bool StringStartsWith(object text, object value)
		{
			// StartsWith(string) without a comparison argument is culture-sensitive, unlike the
			// ordinal Contains above.
			return ((string)text).StartsWith((string)value);
		}

		internal static bool PropertyValueContains(object values, object value)
		{
			return ((PropertyValueCollection)values).Contains(value);
		}

		internal static object GetTargetDomain2(object rv)
		{
			return ((RegistryValues)rv).TargetDomain;
		}

		internal static bool ToBoolean(object text)
		{
			// Convert.ToBoolean(string) returns false for null, accepts "True" or "False" in any
			// letter case, and throws FormatException for anything else, including "1".
			return Convert.ToBoolean((string)text);
		}

		internal static int AddPropertyValue(object values, object value)
		{
			// Add returns the index the new value takes in the collection.
			return ((PropertyValueCollection)values).Add(value);
		}

		internal static object ConcatStrings(object parts)
		{
			// string.Concat treats null elements of the array as empty strings.
			return string.Concat((string[])parts);
		}

		internal static void AddPropertyValueRange(object values, object range)
		{
			((PropertyValueCollection)values).AddRange((object[])range);
		}

		internal static object GetTargetSmtp(object rv)
		{
			return ((RegistryValues)rv).TargetSMTP;
		}

		internal static object GetCollectionEnumerator(object collection)
		{
			return ((System.Collections.CollectionBase)collection).GetEnumerator();
		}

		internal static object GetEnumeratorCurrent(object enumerator)
		{
			return ((System.Collections.IEnumerator)enumerator).Current;
		}

		internal static int IndexOfString(object text, object value)
		{
			// IndexOf(string) is culture-sensitive and returns 0 for an empty search value.
			return ((string)text).IndexOf((string)value);
		}

		internal static object ListToArray(object list)
		{
			return ((List<string>)list).ToArray();
		}

		/// <summary>
		/// Assigning Value replaces every existing value of the attribute, and assigning null
		/// clears it. Like the other writes, it takes effect only after CommitDirectoryEntry.
		/// </summary>
		internal static void SetPropertyValue(object values, object value)
		{
			((PropertyValueCollection)values).Value = value;
		}

		internal static object GetSourceSmtp(object rv)
		{
			return ((RegistryValues)rv).SourceSMTP;
		}

		internal static object ToUpperText(object text)
		{
			return ((string)text).ToUpper();
		}

		internal static object SubstringFrom(object text, int startIndex)
		{
			// A startIndex equal to the length returns "", while a larger index or -1 throws
			// ArgumentOutOfRangeException. A -1 from LastIndexOfChar or IndexOfString therefore
			// has to be checked before it reaches this call.
			return ((string)text).Substring(startIndex);
		}

		internal static void SetWindowStyle(object psi, ProcessWindowStyle style)
		{
			((ProcessStartInfo)psi).WindowStyle = style;
		}

		internal static void SetFileName(object psi, object fileName)
		{
			((ProcessStartInfo)psi).FileName = (string)fileName;
		}

		internal static object GetSourceDomain2(object rv)
		{
			return ((RegistryValues)rv).SourceDomain;
		}

		internal static void SetArguments(object psi, object args)
		{
			((ProcessStartInfo)psi).Arguments = (string)args;
		}

		/// <summary>
		/// UseShellExecute must be false for RedirectStandardOutput to take effect and for
		/// GetStandardOutput to return a readable stream.
		/// </summary>
		internal static void SetUseShellExecute(object psi, bool value)
		{
			((ProcessStartInfo)psi).UseShellExecute = value;
		}

		internal static void SetRedirectStandardOutput(object psi, bool value)
		{
			((ProcessStartInfo)psi).RedirectStandardOutput = value;
		}

		internal static void SetCreateNoWindow(object psi, bool value)
		{
			((ProcessStartInfo)psi).CreateNoWindow = value;
		}

		internal static void SetStartInfo(object process, object psi)
		{
			((Process)process).StartInfo = (ProcessStartInfo)psi;
		}

		/// <summary>
		/// Start reads StartInfo, so SetStartInfo and the property setters must run before it. It
		/// returns false when no new process resource was started.
		/// </summary>
		internal static bool StartProcess(object process)
		{
			return ((Process)process).Start();
		}

		internal static void WaitForProcessExit(object process)
		{
			((Process)process).WaitForExit();
		}

		internal static object GetStandardOutput(object process)
		{
			// StandardOutput throws InvalidOperationException unless output redirection was
			// enabled before the process started.
			return ((Process)process).StandardOutput;
		}

		internal static object ReadLine2(object reader)
		{
			return ((TextReader)reader).ReadLine();
		}

		internal static bool IsEndOfStream(object reader)
		{
			// EndOfStream blocks until the reader can tell whether more data will arrive.
			return ((StreamReader)reader).EndOfStream;
		}

		internal static object GetStartInfoArguments(object psi)
		{
			return ((ProcessStartInfo)psi).Arguments;
		}

		internal static bool IsAfter(DateTime first, DateTime second)
		{
			// DateTime comparison uses only Ticks and ignores Kind, so a UTC value and a local
			// value with the same clock reading compare as equal.
			return first > second;
		}

		internal static bool IsBefore(DateTime first, DateTime second)
		{
			return first < second;
		}

		internal static object ToSecureString(object text)
		{
			return Helper.stringToSecureString((string)text);
		}

		internal static int GetSourceServerType(object rv)
		{
			return ((RegistryValues)rv).SourceServerType;
		}

		internal static object GetBadItemLimit(object parameters)
		{
			return ((MoveParameters)parameters).BadItemLimit;
		}

		internal static bool GetAllowLargeItems(object parameters)
		{
			return ((MoveParameters)parameters).AllowLargeItems;
		}

		internal static object GetLargeItemLimit(object parameters)
		{
			return ((MoveParameters)parameters).LargeItemLimit;
		}

		internal static object GetPriority(object parameters)
		{
			return ((MoveParameters)parameters).Priority;
		}

		internal static bool GetForceOffline(object parameters)
		{
			return ((MoveParameters)parameters).ForceOffline;
		}

		internal static object GetArchiveDatabase(object parameters)
		{
			return ((MoveParameters)parameters).ArchiveDatabase;
		}

		internal static object ToLowerCase(object text)
		{
			return ((string)text).ToLower();
		}

		internal static DateTime GetStartAfter(object parameters)
		{
			return ((MoveParameters)parameters).StartAfter;
		}

		internal static DateTime GetCompleteAfter(object parameters)
		{
			return ((MoveParameters)parameters).CompleteAfter;
		}

		internal static object GetAsciiEncoding()
		{
			// Encoding.ASCII replaces every character outside 0 to 127 with '?', so non-ASCII text
			// is lost in GetEncodedBytes.
			return Encoding.ASCII;
		}

		internal static object GetEncodedBytes(object encoding, object text)
		{
			return ((Encoding)encoding).GetBytes((string)text);
		}

		internal static object GetBatchBadItemLimit(object parameters)
		{
			return ((BatchParameters)parameters).BadItemLimit;
		}

		internal static object GetBatchLargeItemLimit(object parameters)
		{
			return ((BatchParameters)parameters).LargeItemLimit;
		}

		internal static bool GetAutoStart(object parameters)
		{
			return ((BatchParameters)parameters).AutoStart;
		}

		internal static object GetAutoRetryCount(object parameters)
		{
			return ((BatchParameters)parameters).AutoRetryCount;
		}

		internal static bool GetAutoComplete(object parameters)
		{
			return ((BatchParameters)parameters).AutoComplete;
		}

		internal static object GetBatchArchiveDatabase(object parameters)
		{
			return ((BatchParameters)parameters).ArchiveDatabase;
		}

		internal static DateTime GetBatchStartAfter(object parameters)
		{
			return ((BatchParameters)parameters).StartAfter;
		}

		internal static DateTime GetBatchCompleteAfter(object parameters)
		{
			return ((BatchParameters)parameters).CompleteAfter;
		}

		internal static object GetSourceHostName(object rv)
		{
			return ((RegistryValues)rv).SourceHostName;
		}

		internal static object GetIncrementalSyncs(object parameters)
		{
			return ((BatchParameters)parameters).IncrementalSyncs;
		}

		internal static object GetMaxMigrations(object parameters)
		{
			return ((BatchParameters)parameters).MaxMigrations;
		}

		internal static object GetTargetHostName(object rv)
		{
			return ((RegistryValues)rv).TargetHostName;
		}

		internal static object GetInstallationPath(object rv)
		{
			return ((RegistryValues)rv).InstallationPath;
		}

		internal static int NextRandom(object random, int maxValue)
		{
			// Returns a value from 0 to maxValue - 1. A maxValue of 0 always returns 0, and a
			// negative one throws ArgumentOutOfRangeException.
			return ((Random)random).Next(maxValue);
		}

		internal static char GetCharAt(object text, int index)
		{
			return ((string)text)[index];
		}

		internal static bool RunPowerShellCommand2(object engine, object command)
		{
			return ((HCRemotePowerShellEngine)engine).RunPowerShellCommand((string)command);
		}

		private sealed partial class ItemMatcher
		{
			/// <summary>
			/// The reference item that candidates are compared against. It has to be assigned
			/// before either match method is used.
			/// </summary>
			public MailboxDependencyItem newItem;

			/// <summary>
			/// Lowercases both mailbox names with the current culture before comparing them, so
			/// "User@X" matches "user@x". The signature fits
			/// Predicate&lt;MailboxDependencyItem&gt;.
			/// </summary>
			internal bool MatchesItem(MailboxDependencyItem x)
			{
				return StringEquals(ToLowerText(GetMailbox(x)), ToLowerText(GetMailbox(newItem)));
			}

			/// <summary>
			/// Applies exactly the same mailbox comparison as MatchesItem.
			/// </summary>
			internal bool MatchesSameItem(MailboxDependencyItem x)
			{
				return StringEquals(ToLowerText(GetMailbox(x)), ToLowerText(GetMailbox(newItem)));
			}
		}
	}
}
