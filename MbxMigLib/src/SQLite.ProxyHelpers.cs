/*
 * Static helpers for the SQLite class that each take loosely typed object arguments, cast them to
 * the real type and perform a single operation: a MailboxItem property write or read, a log call,
 * a string format, a conversion, or an SQLiteCommand or SQLiteDataReader call. Because parameters
 * are typed object, a wrong runtime type shows up as an InvalidCastException inside the helper
 * rather than at compile time. Reader use follows a fixed order: RunReader, then ReadNext before
 * each GetColumnValue, then CloseReader. Every method is marked NoInlining so it remains a
 * separate call.
 */
using System;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace MbxMigLib
{
    public partial class SQLite
    {
        /// <summary>
        /// Each string setter casts e to MailboxItem and o to string; a null o passes the string
        /// cast and is stored as null, while a non-string o throws InvalidCastException.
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
        /// This setter, SetSystemStatus and SetJobStatus2 take the enum value already typed, so
        /// only e is cast.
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

        /// <summary>
        /// BatchId arrives as int, so a boxed value has to be unboxed or converted before this
        /// call.
        /// </summary>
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

        /// <summary>
        /// GetMailbox returns the string property typed as object, matching the other
        /// object-returning helpers.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static _MoveStatus GetMoveStatus(object e) => ((MailboxItem)e).MoveStatus;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMailbox(object e) => ((MailboxItem)e).Mailbox;

        /// <summary>
        /// string.Contains with a string argument is ordinal and case-sensitive:
        /// ContainsText("Alice", "lic") is true but ContainsText("Alice", "LIC") is false, and a
        /// null o throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ContainsText(object e, object o) => ((string)e).Contains((string)o);

        /// <summary>
        /// Returns UTC, not local time.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DateTime GetUtcNow() => DateTime.UtcNow;

        /// <summary>
        /// Hidden-string lookup: hands the id to the string table's runtime and returns its
        /// answer as string. Nothing is decoded here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetString(int id) => (string)StringTable.StringResources.mZxMDLZMSF(id);

        /// <summary>
        /// Logging proxies: each does nothing when the logger is null, and otherwise calls
        /// Logging.Log (4 or 5 arguments) or Logging.Close.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogEvent(
          object e,
          Logging.actType act,
          object o,
          object p,
          Logging.resType res)
        {
            // The casts sit inside the null check, so with a null logger the other arguments are
            // never cast and any types pass silently.
            if (e != null)
            {
                ((Logging)e).Log(act, (string)o, (string)p, res);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LogException(
          object e,
          Logging.actType act,
          object o,
          object p,
          Logging.resType res,
          object q)
        {
            // Same as LogEvent, with q passed through as the fifth Log argument.
            if (e != null)
            {
                ((Logging)e).Log(act, (string)o, (string)p, res, (string)q);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseLogger(object e)
        {
            // Unlike CloseReader, a null target is tolerated here.
            if (e != null)
            {
                ((Logging)e).Close();
            }
        }

        /// <summary>
        /// string.Format wrappers; the format must be a string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatOneArgument(object e, object o) => string.Format((string)e, o);

        /// <summary>
        /// Example: FormatQuery("{0} = {1}", "Id", 7) gives "Id = 7"; a placeholder such as {2}
        /// throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatQuery(object e, object o, object p) => string.Format((string)e, o, p);

        /// <summary>
        /// The array's elements fill {0}, {1} and so on; an array passed to FormatOneArgument
        /// instead binds to the single-object overload and counts as one argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatWithArray(object e, object[] o) => string.Format((string)e, o);

        /// <summary>
        /// Conversions. ToLowerName throws on null, as a direct ToLower call would.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerName(object e) => ((string)e).ToLower();

        /// <summary>
        /// Convert.ToString gives an empty string for null, and DBNull.Value also formats as an
        /// empty string, so a NULL column read through GetColumnValue ends up as "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConvertToString(object e) => Convert.ToString(e);

        /// <summary>
        /// null converts to 0, "12" to 12; "abc" throws FormatException, and DBNull.Value throws
        /// InvalidCastException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int ConvertToInt32Value(object e) => Convert.ToInt32(e);

        /// <summary>
        /// Command and reader proxies over SQLiteCommand and SQLiteDataReader.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RunScalar(object e) => ((SQLiteCommand)e).ExecuteScalar();

        /// <summary>
        /// The returned reader stays open until CloseReader is called on it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RunReader(object e) => ((SQLiteCommand)e).ExecuteReader();

        /// <summary>
        /// Returns false once the rows are exhausted; GetColumnValue is only meaningful after a
        /// true result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ReadNext(object e) => ((SQLiteDataReader)e).Read();

        /// <summary>
        /// Looks the column up by name in the current row; an SQL NULL comes back as DBNull.Value,
        /// not null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetColumnValue(object e, object o) => ((SQLiteDataReader)e)[(string)o];

        /// <summary>
        /// No null check here, so a null reader throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseReader(object e)
        {
            ((SQLiteDataReader)e).Close();
        }

        /// <summary>
        /// Any Exception subtype is accepted, since the cast is to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object e) => ((Exception)e).Message;
    }
}
