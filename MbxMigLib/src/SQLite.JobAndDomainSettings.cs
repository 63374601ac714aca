/*
 * Runs domain, mailbox and database queries against the shared SQLite connection. Each SQL string
 * is built by formatting a template from GetString with values that first pass through
 * EscapeSqlText and, for names, ToLowerName. Every public method follows one pattern: clear
 * lastError, call LogStatus, do its work in a single try block, store a failure's message in
 * lastError and log it as an exception, then close LogObj if set. Exceptions from inside that try
 * block are caught, so callers detect failure from the return value and lastError.
 * SetMailboxNextJob and ResetMailboxCurrentJob share a sequence: resolve the mailbox id, fetch a
 * request id, read a job type row, run one query with those four values, then run a domain query.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace MbxMigLib
{
    public partial class SQLite
    {
        /// <summary>
        /// Values are pasted straight into SQL text, so each single quote is doubled to stay inside
        /// a quoted literal. For example, o'neil becomes o''neil. A null value is returned as null
        /// rather than an empty string.
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the scalar for the lower-cased domain name converted to a string. On a caught
        /// failure it returns the initial empty string, and lastError holds the message.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetAcceptedDomainExceptions(string szDomainName)
        {
            string domainExceptions = string.Empty;
            // Cleared first so a message left by an earlier call is not mistaken for this call's
            // failure.
            lastError = string.Empty;
            LogStatus(szDomainName);
            try
            {
                SQLiteCommand command = new SQLiteCommand(
                    (string)FormatOneArgument(GetString(39942), ToLowerName(EscapeSqlText(szDomainName))), connection);
                // If the conversion throws, the assignment is skipped and the empty default is
                // returned.
                domainExceptions = (string)ConvertToString(RunScalar(command));
                MbxMigOperations.DisposeComponent(command);
                // LogObj may be null, so every log call is guarded. The logger is closed at
                // the end of each method whether the work succeeded or not, so each public call is
                // expected to set it up afresh through LogStatus.
                if (LogObj != null)
                {
                    LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(40516), "", Logging.resType.Success);
                }
            }
            catch (Exception ex)
            {
                lastError = (string)GetExceptionMessage(ex);
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(40516), "",
                        Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return domainExceptions;
        }

        /// <summary>
        /// Runs a single query with the escaped detail value first and the lower-cased domain name
        /// second. The argument order must match the template's placeholders. Returns true only
        /// when the query ran without throwing; it does not check whether any row changed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SetAcceptedDomainDetail(string szDomainName, string detailDomain)
        {
            bool result = false;
            lastError = string.Empty;
            LogStatus(szDomainName);
            try
            {
                SQLiteCommand command = new SQLiteCommand(
                    (string)FormatQuery(GetString(40560), EscapeSqlText(detailDomain),
                        ToLowerName(EscapeSqlText(szDomainName))), connection);
                RunScalar(command);
                MbxMigOperations.DisposeComponent(command);
                // Set only after the query returns, so any exception leaves the result false.
                result = true;
                if (LogObj != null)
                {
                    LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(40864), "", Logging.resType.Success);
                }
            }
            catch (Exception ex)
            {
                lastError = (string)GetExceptionMessage(ex);
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(40864), "",
                        Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return result;
        }

        /// <summary>
        /// Chooses between two queries based on an id looked up by domain name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SetAcceptedDomainExceptions(string szDomainName, string exceptionsDomain)
        {
            bool result = false;
            lastError = string.Empty;
            LogStatus(szDomainName);
            try
            {
                SQLiteCommand idCommand = new SQLiteCommand(
                    (string)FormatOneArgument(GetString(40900), ToLowerName(EscapeSqlText(szDomainName))), connection);
                // A missing row or a non-positive value both lead to the first branch. For
                // example, an id of 0 runs the query built from the name and exceptions, while an
                // id of 7 runs the query built from the exceptions and 7.
                int domainId = ConvertToInt32Value(RunScalar(idCommand));
                MbxMigOperations.DisposeComponent(idCommand);

                if (domainId <= 0)
                {
                    // The domain name goes in as the first argument here, unlike the other branch,
                    // which receives only the exceptions value and the numeric id.
                    SQLiteCommand insertCommand = new SQLiteCommand(
                        (string)FormatQuery(GetString(41728), ToLowerName(EscapeSqlText(szDomainName)),
                            EscapeSqlText(exceptionsDomain)), connection);
                    RunScalar(insertCommand);
                    MbxMigOperations.DisposeComponent(insertCommand);
                }
                else
                {
                    SQLiteCommand updateCommand = new SQLiteCommand(
                        (string)FormatQuery(GetString(41502), EscapeSqlText(exceptionsDomain), domainId), connection);
                    RunScalar(updateCommand);
                    MbxMigOperations.DisposeComponent(updateCommand);
                }

                result = true;
                if (LogObj != null)
                {
                    LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(42202), "", Logging.resType.Success);
                }
            }
            catch (Exception ex)
            {
                lastError = (string)GetExceptionMessage(ex);
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(42202), "",
                        Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return result;
        }

        /// <summary>
        /// Returns false without running anything further when the mailbox id is not positive. In
        /// that case no exception is logged, and lastError stays empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SetMailboxNextJob(string szMailbox, string szDomainName, MailboxJob nextJob)
        {
            bool result = false;
            lastError = string.Empty;
            LogStatus(szDomainName);
            try
            {
                SQLiteCommand mailboxCommand = new SQLiteCommand(
                    (string)FormatOneArgument(GetString(36486), ToLowerName(EscapeSqlText(szMailbox))), connection);
                int mailboxId = ConvertToInt32Value(RunScalar(mailboxCommand));
                MbxMigOperations.DisposeComponent(mailboxCommand);

                if (mailboxId > 0)
                {
                    SQLiteCommand requestCommand = new SQLiteCommand(
                        (string)FormatWithArray(GetString(42246), Array.Empty<object>()), connection);
                    int requestId = ConvertToInt32Value(RunScalar(requestCommand));
                    MbxMigOperations.DisposeComponent(requestCommand);

                    SQLiteCommand jobCommand = new SQLiteCommand(
                        (string)FormatOneArgument(GetString(42386), nextJob), connection);
                    object jobReader = RunReader(jobCommand);
                    // Only the first row of the reader is used; any further rows are ignored.
                    ReadNext(jobReader);
                    int jobTypeId = ConvertToInt32Value(GetColumnValue(jobReader, GetString(42554)));
                    string jobTypeName = (string)ConvertToString(GetColumnValue(jobReader, GetString(42562)));
                    CloseReader(jobReader);
                    MbxMigOperations.DisposeComponent(jobCommand);

                    SQLiteCommand insertCommand = new SQLiteCommand(
                        (string)FormatWithArray(GetString(42594),
                            new object[] { jobTypeId, requestId, EscapeSqlText(jobTypeName), mailboxId }), connection);
                    RunScalar(insertCommand);
                    MbxMigOperations.DisposeComponent(insertCommand);

                    // The success event is written before the domain query runs. If that later
                    // query throws, the log holds both a success entry and an exception entry, and
                    // the method returns false.
                    if (LogObj != null)
                    {
                        LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(42962),
                            FormatQuery(GetString(43000), szMailbox, nextJob.ToString()), Logging.resType.Success);
                    }

                    SQLiteCommand domainCommand = new SQLiteCommand(
                        (string)FormatOneArgument(GetString(32400), ToLowerName(EscapeSqlText(szDomainName))), connection);
                    RunScalar(domainCommand);
                    MbxMigOperations.DisposeComponent(domainCommand);

                    result = true;
                }
            }
            catch (Exception ex)
            {
                lastError = (string)GetExceptionMessage(ex);
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(42962), "",
                        Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool ResetMailboxCurrentJob(string szMailbox, string szDomainName)
        {
            bool result = false;
            lastError = string.Empty;
            LogStatus(szDomainName);
            try
            {
                SQLiteCommand mailboxCommand = new SQLiteCommand(
                    (string)FormatOneArgument(GetString(43050), ToLowerName(EscapeSqlText(szMailbox))), connection);
                object mailboxReader = RunReader(mailboxCommand);
                ReadNext(mailboxReader);
                int mailboxId = ConvertToInt32Value(GetColumnValue(mailboxReader, GetString(42554)));
                // The current job is handled as a number here and passed straight into the job
                // type query. The logged message therefore shows the number, not a job name.
                int currentJob = ConvertToInt32Value(GetColumnValue(mailboxReader, GetString(43616)));
                CloseReader(mailboxReader);
                MbxMigOperations.DisposeComponent(mailboxCommand);

                if (mailboxId > 0)
                {
                    SQLiteCommand requestCommand = new SQLiteCommand(
                        (string)FormatWithArray(GetString(42246), Array.Empty<object>()), connection);
                    int requestId = ConvertToInt32Value(RunScalar(requestCommand));
                    MbxMigOperations.DisposeComponent(requestCommand);

                    SQLiteCommand jobCommand = new SQLiteCommand(
                        (string)FormatOneArgument(GetString(43644), currentJob), connection);
                    object jobReader = RunReader(jobCommand);
                    ReadNext(jobReader);
                    int jobTypeId = ConvertToInt32Value(GetColumnValue(jobReader, GetString(42554)));
                    string jobTypeName = (string)ConvertToString(GetColumnValue(jobReader, GetString(42562)));
                    CloseReader(jobReader);
                    MbxMigOperations.DisposeComponent(jobCommand);

                    SQLiteCommand insertCommand = new SQLiteCommand(
                        (string)FormatWithArray(GetString(42594),
                            new object[] { jobTypeId, requestId, EscapeSqlText(jobTypeName), mailboxId }), connection);
                    RunScalar(insertCommand);
                    MbxMigOperations.DisposeComponent(insertCommand);

                    if (LogObj != null)
                    {
                        LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(42962),
                            FormatQuery(GetString(43000), szMailbox, currentJob.ToString()), Logging.resType.Success);
                    }

                    SQLiteCommand domainCommand = new SQLiteCommand(
                        (string)FormatOneArgument(GetString(32400), ToLowerName(EscapeSqlText(szDomainName))), connection);
                    RunScalar(domainCommand);
                    MbxMigOperations.DisposeComponent(domainCommand);

                    result = true;
                }
            }
            catch (Exception ex)
            {
                lastError = (string)GetExceptionMessage(ex);
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(42962), "",
                        Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool RemoveMailboxJob(string szMailbox, string szDomainName)
        {
            bool result = false;
            lastError = string.Empty;
            LogStatus(szDomainName);
            try
            {
                SQLiteCommand command = new SQLiteCommand(
                    (string)FormatOneArgument(GetString(43798), ToLowerName(EscapeSqlText(szMailbox))), connection);
                RunScalar(command);
                MbxMigOperations.DisposeComponent(command);
                if (LogObj != null)
                {
                    LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(44130),
                        FormatOneArgument(GetString(4402), szMailbox), Logging.resType.Success);
                }

                result = true;
            }
            catch (Exception ex)
            {
                lastError = (string)GetExceptionMessage(ex);
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(44130), "",
                        Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool SetAllMailboxDatabases(List<DatabaseItem> mailboxDatabases)
        {
            var result = false;
            string query;
            SQLiteCommand command;
            lastError = string.Empty;
            // The log context is a fixed string rather than a domain name, because this method
            // works across all databases.
            LogStatus(GetString(3292));

            try
            {
                query = string.Format(GetString(44166), Array.Empty<object>());
                command = new SQLiteCommand(query, connection);
                // Runs before the loop, so it takes effect even for an empty list. If the list is
                // null, this query has already run when the foreach throws, and the method returns
                // false.
                command.ExecuteScalar();
                command.Dispose();
                foreach (var database in mailboxDatabases)
                {
                    query = string.Format(GetString(44258),
                        EscapeSqlText(database.MailboxDatabase.ToLower()));
                    command = new SQLiteCommand(query, connection);
                    // Convert.ToInt32 turns a null scalar into 0, so a lookup that returns no row
                    // falls through to the else branch.
                    int existingCount = Convert.ToInt32(command.ExecuteScalar());
                    command.Dispose();
                    if (existingCount > 0)
                    {
                        // The lower-cased name is the last argument here but the first one in the
                        // other branch. Each template must match its own order.
                        query = string.Format(GetString(44546),
                            database.DatabaseSize, Convert.ToInt32(database.IsMounted),
                            EscapeSqlText(database.MailboxDatabase.ToLower()));
                    }
                    else
                    {
                        query = string.Format(GetString(44800),
                            EscapeSqlText(database.MailboxDatabase), database.DatabaseSize,
                            Convert.ToInt32(database.IsMounted));
                    }

                    command = new SQLiteCommand(query, connection);
                    command.ExecuteScalar();
                    command.Dispose();
                }

                // The logged count is the number of list entries, not the number of rows changed.
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, GetString(45006), "",
                        Logging.resType.Success,
                        string.Format(GetString(45050), mailboxDatabases.Count));
                }

                result = true;
            }
            catch (Exception ex)
            {
                // Only the exception's own Message is kept here. The other methods pass the
                // exception through GetExceptionMessage instead.
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, GetString(45006), "",
                        Logging.resType.Exception,
                        lastError);
                }
            }

            if (LogObj != null)
            {
                LogObj.Close();
            }

            return result;
        }
    }
}
