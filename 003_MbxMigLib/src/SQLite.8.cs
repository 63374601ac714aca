using System;
using System.Runtime.CompilerServices;

namespace MbxMigLib
{
    public partial class SQLite
    {
        /// <summary>
        /// Each setter takes the entry as object and casts it to MailboxItem, so a non-MailboxItem
        /// argument throws InvalidCastException. String values are cast with (string), so null
        /// passes through, but any non-string value, such as a DBNull from a reader, throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMailbox(
          object e,
          object o)
        {
            ((MailboxItem)e).Mailbox = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSamAccountName(
          object e,
          object o)
        {
            ((MailboxItem)e).SAMaccountName = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDisplayName(
          object e,
          object o)
        {
            ((MailboxItem)e).DisplayName = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetAcceptedDomain(
          object e,
          object o)
        {
            ((MailboxItem)e).AcceptedDomain = (string)o;
        }

        /// <summary>
        /// Status and batch setters take typed values, so no cast from the stored value happens
        /// here; the caller converts first.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMoveStatus(
          object e,
          _MoveStatus value)
        {
            ((MailboxItem)e).MoveStatus = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSystemStatus(
          object e,
          _SystemStatus value)
        {
            ((MailboxItem)e).SystemStatus = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMailboxDatabase(
          object e,
          object o)
        {
            ((MailboxItem)e).MailboxDatabase = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBatchId(
          object e,
          int value)
        {
            ((MailboxItem)e).BatchId = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMoveParameters(
          object e,
          object o)
        {
            ((MailboxItem)e).MoveParameters = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMoveStatusDetail(
          object e,
          object o)
        {
            ((MailboxItem)e).MoveStatusDetail = (string)o;
        }

        /// <summary>
        /// This assigns MailboxItem.JobStatus despite the "2" in the method name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetJobStatus2(
          object e,
          _JobStatus value)
        {
            ((MailboxItem)e).JobStatus = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetJobStatusDetail(
          object e,
          object o)
        {
            ((MailboxItem)e).JobStatusDetail = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetJobTagDetail(
          object e,
          object o)
        {
            ((MailboxItem)e).JobTagDetail = (string)o;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static _MoveStatus GetMoveStatus(object e) => ((MailboxItem)e).MoveStatus;

        /// <summary>
        /// The mailbox name is returned as object even though the setter stores a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMailbox(object e) => ((MailboxItem)e).Mailbox;

        /// <summary>
        /// Both arguments must be strings. Contains is ordinal and case-sensitive, throws on a null
        /// o, and returns true when o is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ContainsText(object e, object o) => ((string)e).Contains((string)o);

        /// <summary>
        /// This is UTC, not local time, so stored times compare across time zones and
        /// daylight-saving changes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetUtcNow() => DateTime.UtcNow;
    }
}
