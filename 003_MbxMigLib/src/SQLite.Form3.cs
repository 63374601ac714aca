using System;
using System.Data.SQLite;
using System.Collections.Generic;

namespace MbxMigLib
{
    // Store operations of the move dialog (Form3).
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
    }
}
