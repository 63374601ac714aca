/*
 * Stores batch and per-mailbox move settings in the SQLite store and reads batches back as
 * BatchItem objects. Every public method has the same shape. It clears lastError and calls
 * LogStatus with the domain. It then fills a DBStatements template with string.Format, runs the
 * SQL on the shared connection, logs success or the exception text through LogObj when one exists,
 * and closes LogObj. Exceptions inside the try blocks are caught and their message goes to
 * lastError, so the caller sees false, 0 or null. Text values pass through EscapeSqlValue before
 * being spliced into SQL, and names used as keys are lowercased first.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;
using System.DirectoryServices.ActiveDirectory;
using System.Runtime.CompilerServices;

namespace MbxMigLib
{
    // SQLite class to handle the SQLite database for Migration Center and provide methods to manage the database
    public partial class SQLite
    {
        #region Public functions

        // function to rename the move parameter column by mailbox
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetMailboxMoveParameters(string szMailbox, string szDomainName, string moveParameters)
        {
            // Stays false unless the update completes without throwing; when false comes back,
            // lastError holds the reason.
            bool bResult = false;

            // reset error message string variable
            lastError = string.Empty;

            // Called before the try block, so an exception thrown here is not caught by this
            // method's handler and reaches the caller.
            LogStatus(szDomainName);

            // execute assignment of value
            try
            {
                // object for sqlite command
                SQLiteCommand cmddelete = new SQLiteCommand(string.Format(DBStatements.szRenameMoveparamsColumnTemp, EscapeSqlValue(moveParameters), EscapeSqlValue(szMailbox.ToLower())), connection);
                // The mailbox is lowercased before escaping, so "User@X" and "user@x" produce
                // identical SQL text. A null mailbox makes ToLower throw inside the try, which
                // ends in a false return. The scalar result is discarded.
                cmddelete.ExecuteScalar();
                cmddelete.Dispose();
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szGetMailboxesByGroup, string.Empty, Logging.resType.Success);
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                // Only the exception message is kept; the exception type and stack are dropped.
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szGetMailboxesByGroup, string.Empty, Logging.resType.Exception, lastError);
                }
            }

            // close log
            if (LogObj != null)
            {
                // Runs on both the success and failure paths, after the matching log entry has
                // been written.
                LogObj.Close();
            }
            return bResult;
        }

        // function to set the move options for batches
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetBatchMoveParameters(string szBatchName, string szDomainName, string moveParameters)
        {
            // Same flow as SetMailboxMoveParameters, but keyed by the lowercased batch name and
            // using the batch template.
            bool bResult = false;

            // reset error message string variable
            lastError = string.Empty;

            LogStatus(szDomainName);

            // execute assignment of value
            try
            {
                // object for sqlite command
                SQLiteCommand cmddelete = new SQLiteCommand(string.Format(DBStatements.szRenameBatchMoveParamsColumnTemp, EscapeSqlValue(moveParameters), EscapeSqlValue(szBatchName.ToLower())), connection);
                // moveParameters is escaped but not lowercased, so its casing reaches the SQL as
                // given.
                cmddelete.ExecuteScalar();
                cmddelete.Dispose();
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szRenameBatchMoveParamsColumnTemp, string.Empty, Logging.resType.Success);
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szRenameBatchMoveParamsColumnTemp, string.Empty, Logging.resType.Exception, lastError);
                }
            }

            // close log
            if (LogObj != null)
            {
                LogObj.Close();
            }
            return bResult;
        }

        // function to rename the target database to move to for mailbox for target database move
        // rename the move2database column by mailbox
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetMailboxMoveDatabase(string szMailbox, string szDomainName, string move2Database)
        {
            bool bResult = false;

            // reset error message string variable
            lastError = string.Empty;

            LogStatus(szDomainName);

            // execute assignment of value
            try
            {
                // object for sqlite command
                SQLiteCommand cmddelete = new SQLiteCommand(string.Format(DBStatements.szRenameMailboxTargetDatabaseColunmTemp, EscapeSqlValue(move2Database), EscapeSqlValue(szMailbox.ToLower())), connection);
                // The escaped move2Database fills {0} and the lowercased, escaped mailbox fills
                // {1} of the template.
                cmddelete.ExecuteScalar();
                cmddelete.Dispose();
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szResetSchedule, string.Empty, Logging.resType.Success);
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szResetSchedule, string.Empty, Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                LogObj.Close();
            }
            return bResult;
        }

        // function to set the target database for mailboxes in a given batch
        // Rename Batch column by Batch name
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool SetBatchMoveDatabase(string szBatchName, string szDomainName, string move2Database)
        {
            bool bResult = false;

            // reset error message string variable
            lastError = string.Empty;

            LogStatus(szDomainName);

            // execute assignment of value
            try
            {
                // object for sqlite command
                SQLiteCommand cmddelete = new SQLiteCommand(string.Format(DBStatements.szRenameBatchTargetDatabaseColumnTemp, EscapeSqlValue(move2Database), EscapeSqlValue(szBatchName.ToLower())), connection);
                // Runs first; if it throws, the schedule reset below is skipped and false is
                // returned.
                cmddelete.ExecuteScalar();
                cmddelete.Dispose();
                // object for sqlite command
                SQLiteCommand cmdupdate = new SQLiteCommand(string.Format(DBStatements.szResetSchedulebyBatchId, EscapeSqlValue(move2Database), EscapeSqlValue(szBatchName.ToLower())), connection);
                // Receives the same two escaped arguments as the previous statement. Nothing here
                // wraps the two statements in a transaction, so if this one throws, the target
                // database change above has already been applied.
                cmdupdate.ExecuteScalar();
                cmdupdate.Dispose();
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szResetScheduleByID, string.Empty, Logging.resType.Success);
                }
                bResult = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szResetScheduleByID, string.Empty, Logging.resType.Exception, lastError);
                }
            }

            // close log
            if (LogObj != null)
            {
                LogObj.Close();
            }
            return bResult;
        }

        // function to create a new batch
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int CreateBatch(string szDomainName, string szMoveOption, int iCount, string szTargetDatabase = "", string moveParameters = "")
        {
            // Stays 0 when any step throws; lastError then holds the reason.
            int iResult = 0;

            // reset error message string variable
            lastError = string.Empty;

            LogStatus(szDomainName);

            // execute assignment of values in variables
            try
            {
                // object for sqlite command
                SQLiteCommand cmdcheckmigrated = new SQLiteCommand(string.Format(DBStatements.szGetMoveOptionIdByName, EscapeSqlValue(szMoveOption.ToLower())), connection);
                // Convert.ToInt32 turns a null scalar (no matching row) into 0 rather than
                // throwing, so an unknown move option yields id 0 and the insert still runs.
                int iMoveId = Convert.ToInt32(cmdcheckmigrated.ExecuteScalar());
                cmdcheckmigrated.Dispose();

                // object for sqlite command
                SQLiteCommand cmdcheckcount = new SQLiteCommand(string.Format(DBStatements.szGetCountofMigratedByMoveOption, EscapeSqlValue(szMoveOption.ToLower())), connection);
                // The scalar from this query fills placeholder {2} of the insert template.
                int iEPId = Convert.ToInt32(cmdcheckcount.ExecuteScalar());
                cmdcheckcount.Dispose();
                DateTime dtDateStamp = DateTime.UtcNow;
                // The stamp is UTC month, day, hours, minutes and seconds; for example, 14 March
                // 09:05:07 UTC gives 0314-090507. Two calls within the same second get the same
                // stamp.
                string szDateStamp = dtDateStamp.ToString("MMdd-HHmmss");
                string szBatchName = string.Format(DBStatements.szBatchNameFormat, szDateStamp);
                // The placeholders are filled in this order: {0} generated name, {1} move option
                // id, {2} value from the previous query, {3} escaped target database, {4} escaped
                // move parameters, {5} iCount. The name is not escaped; it is built from the
                // DBStatements format and the stamp's digits.
                SQLiteCommand cmdinsertbatch = new SQLiteCommand(string.Format(DBStatements.szCreateBatch, szBatchName, iMoveId, iEPId, EscapeSqlValue(szTargetDatabase), EscapeSqlValue(moveParameters), iCount), connection);
                cmdinsertbatch.ExecuteScalar();
                cmdinsertbatch.Dispose();

                // object for sqlite command
                SQLiteCommand cmdgetid = new SQLiteCommand(DBStatements.szGetLastInsertRowId, connection);
                // Read on the same connection right after the insert, so SQLite reports the row id
                // just written. That id becomes the return value.
                iResult = Convert.ToInt32(cmdgetid.ExecuteScalar());
                cmdgetid.Dispose();

                // write log entry
                if (LogObj != null)
                {
                    // The success entry carries the generated batch name, formatted through
                    // szBatchNameTemp.
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szCreateBatch, string.Format(DBStatements.szBatchNameTemp, szBatchName), Logging.resType.Success);
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szCreateBatch, string.Empty, Logging.resType.Exception, lastError);
                }
            }

            // close log
            if (LogObj != null)
            {
                LogObj.Close();
            }
            return iResult;
        }

        // function to return a list of batches
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<BatchItem> GetAllBatches(string szDomainName)
        {
            // create our return object
            List<BatchItem> returnbatchlist = null;

            // reset error message string variable
            lastError = string.Empty;

            LogStatus(szDomainName);

            // execute assignment of values in variables
            try
            {
                // object for sqlite command
                SQLiteCommand cmdcheck = new SQLiteCommand(string.Format(DBStatements.szGetBatchCountByDomain, EscapeSqlValue(szDomainName.ToLower())), connection);
                // Counts the domain's batches first, so the list is only created when at least one
                // exists.
                int rtn = Convert.ToInt32(cmdcheck.ExecuteScalar());
                cmdcheck.Dispose();

                // With no batches the list is never created and null is returned, not an empty
                // list. The same null comes back if the count query throws.
                if (rtn > 0)
                {
                    // create the return list
                    returnbatchlist = new List<BatchItem>();

                    // object for sqlite command
                    cmdcheck = new SQLiteCommand(string.Format(DBStatements.szGetAllBatches, EscapeSqlValue(szDomainName.ToLower())), connection);

                    // Rows are mapped by column alias. Convert.ToString turns a NULL column into
                    // an empty string. Convert.ToInt32 throws on a NULL, which lands in the catch
                    // with the rows read so far still in the list.
                    SQLiteDataReader reader = cmdcheck.ExecuteReader();
                    while (reader.Read())
                    {
                        BatchItem batch = new BatchItem();
                        batch.BatchId = Convert.ToInt32(reader[DBStatements.szAliasBatchId]);
                        batch.BatchName = Convert.ToString(reader[DBStatements.szAliasBatchName]);
                        batch.Status = Convert.ToString(reader[DBStatements.szAliasBatchStatus]);
                        batch.Endpoint = Convert.ToString(reader[DBStatements.szAliasEndpoint]);
                        batch.Total = Convert.ToInt32(reader[DBStatements.szAliasTotalMailboxCount]);
                        batch.Synced = Convert.ToInt32(reader[DBStatements.szAliasSynced]);
                        batch.Finalized = Convert.ToInt32(reader[DBStatements.szAliasFinalized]);
                        batch.Failed = Convert.ToInt32(reader[DBStatements.szAliasFailed]);

                        // add to return object list
                        returnbatchlist.Add(batch);
                    }
                    // close reader
                    reader.Close();
                    // dispose command
                    cmdcheck.Dispose();

                    // write log entry
                    if (LogObj != null)
                    {
                        // Logged only when the count was positive; an empty domain writes no
                        // success entry.
                        LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szGetAllBatches, string.Empty, Logging.resType.Success);
                    }
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    // If this is reached after the list was created, the partially filled list is
                    // still returned below.
                    LogObj.Log(Logging.actType.DatabaseOps, DBStatements.szGetAllBatches, string.Empty, Logging.resType.Exception, lastError);
                }
            }

            // close log
            if (LogObj != null)
            {
                LogObj.Close();
            }
            // Returns null, a full list, or a partial one if reading failed midway; lastError
            // tells the partial case from the complete one.
            return returnbatchlist;
        }


        #endregion

        // doubles single quotes so a value stays inside its SQL string literal
        private static string EscapeSqlValue(string value)
        {
            // Each ' becomes '', so it's becomes it''s and the value ends where its enclosing
            // quotes do. Null passes through unchanged, and string.Format then renders it as an
            // empty string.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
