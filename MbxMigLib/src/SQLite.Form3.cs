using System;
using System.Data.SQLite;
using System.Collections.Generic;

namespace MbxMigLib
{
    // Store operations of the move dialog (Form3) and of the migration manager's batch links (Form1).
    public partial class SQLite
    {
        /// <summary>
        /// Returns the mailboxes of the domain whose move has completed, joined by ", " (the
        /// callers split on commas and trim). Returns "" when there are none and on failure; check
        /// lastError to tell them apart.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMigratedMailboxes(string szDomainName)
        {
            List<string> migratedMailboxes = new List<string>();

            string szQuery = "SELECT mailboxName FROM migratorDB.tbl_migrationData WHERE domainName = @domainName AND mailboxState = @mailboxState ORDER BY id;";
            SQLiteCommand moSQLiteCmd;
            SQLiteDataReader SQLiteDataRdr;

            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                moSQLiteCmd = new SQLiteCommand(szQuery, connection);
                moSQLiteCmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());
                moSQLiteCmd.Parameters.AddWithValue("@mailboxState", (int)_MoveStatus.Completed);

                SQLiteDataRdr = moSQLiteCmd.ExecuteReader();
                while (SQLiteDataRdr.Read())
                {
                    if (SQLiteDataRdr["mailboxName"] != null && SQLiteDataRdr["mailboxName"] != DBNull.Value)
                    {
                        migratedMailboxes.Add(SQLiteDataRdr["mailboxName"].ToString());
                    }
                }

                SQLiteDataRdr.Close();
                moSQLiteCmd.Dispose();

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetMigratedMailboxes", "", Logging.resType.Success);
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                migratedMailboxes.Clear();

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetMigratedMailboxes", "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return string.Join(", ", migratedMailboxes);
        }

        /// <summary>
        /// Updates a batch's record: its name becomes szNewBatchName and its status szStatus (the
        /// next sync fills the status and counts again).
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool UpdateBatch(string szBatchName, string szDomainName, string szNewBatchName, string szStatus)
        {
            return RunBatchStatement("UpdateBatch", "UPDATE BatchTable SET batch_name = @third, status = @fourth WHERE lower(batch_name) = @batch;", szBatchName, szDomainName, szNewBatchName, szStatus);
        }

        /// <summary>Adds an entry (szMailbox, szResult) to the batch's history.</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool AddLogEntry(string szBatchName, string szDomainName, string szMailbox, string szResult)
        {
            return RunBatchStatement("AddLogEntry", "INSERT INTO tbl_BatchHistory (szBatch, szMailbox, szResult, szEndpoint) VALUES (@batch, @third, @fourth, '');", szBatchName, szDomainName, szMailbox, szResult);
        }

        // Runs one statement on a batch (@batch: its name in lower case) and logs it; false on failure
        // with lastError set.
        private bool RunBatchStatement(string szOperation, string szQuery, string szBatchName, string szDomainName, string szThird, string szFourth)
        {
            bool bResult = false;
            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                SQLiteCommand moSQLiteCmd = new SQLiteCommand(szQuery, connection);
                moSQLiteCmd.Parameters.AddWithValue("@batch", szBatchName.ToLower());
                moSQLiteCmd.Parameters.AddWithValue("@third", szThird);
                moSQLiteCmd.Parameters.AddWithValue("@fourth", szFourth);
                moSQLiteCmd.ExecuteNonQuery();
                moSQLiteCmd.Dispose();
                bResult = true;

                if (LogObj != null)
                    LogObj.Log(Logging.actType.DatabaseOps, szOperation, "Batch = " + szBatchName, Logging.resType.Success);
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                    LogObj.Log(Logging.actType.DatabaseOps, szOperation, "Batch = " + szBatchName, Logging.resType.Exception, lastError);
            }

            if (LogObj != null)
                CloseLogger(LogObj);

            return bResult;
        }
    }
}
