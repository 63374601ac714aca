using System;
using System.Linq;
using System.Data.SQLite;
using static MbxMigLib.Logging;
using System.Runtime.CompilerServices;

namespace MbxMigLib
{
    public partial class SQLite : IDisposable
    {
        /// <summary>
        /// Opened by the constructor and shared by every method; Close closes it.
        /// </summary>
        private SQLiteConnection connection;

        /// <summary>
        /// Replaced by LogStatus at the start of each operation and closed at its end; every use is
        /// guarded by a null check, so operations still run when no log could be built.
        /// </summary>
        private Logging LogObj;

        /// <summary>
        /// Reset to empty at the start of each operation and set to the exception message on
        /// failure; GetError reads it.
        /// </summary>
        private string lastError = "";

        /// <summary>
        /// Chooses the log level in LogStatus; szRootPath is the folder the log files are written
        /// to.
        /// </summary>
        private string logCategory = "";
        private string szRootPath = "";

        public const string APPDB = "EffluxMigrator.sqlite";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SQLite(string filePath, string logType, string logPath)
        {
            logCategory = logType;

            szRootPath = logPath;

            // The constructor catches nothing, so a file that cannot be opened or attached throws
            // to the caller, unlike the other methods, which report through lastError.
            connection = new SQLiteConnection("Data Source=" + filePath.ToString() + ";Version=3;");
            connection.Open();

            // SQLite.MoveQueries reads its table as migratorDB.tbl_migrationData: the same file, attached
            // under that name.
            SQLiteCommand attachCmd = new SQLiteCommand(@"ATTACH DATABASE @file AS migratorDB", connection);
            // The path is bound as a parameter, so quotes in it cannot break the statement.
            attachCmd.Parameters.AddWithValue("@file", filePath.ToString());
            attachCmd.ExecuteNonQuery();
            attachCmd.Dispose();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Close()
        {
            try
            {
                if (connection is object)
                {
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                // A failure while closing is kept for GetError rather than thrown, so Dispose does
                // not throw from here.
                lastError = ex.Message;
            }
        }

        public void Dispose()
        {
            Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetError()
        {
            // Holds the message of the latest failure, or empty after an operation that succeeded,
            // because each operation resets it first.
            return lastError;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MethodSkeleton()
        {
            bool bRes = false;

            lastError = string.Empty;

            return bRes;
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void LogStatus(string token)
        {
            try
            {
                // Error is the default; only "Success" and "Complete" select another level, and
                // every other category keeps Error.
                Logging.logType ln = Logging.logType.Error;

                if (logCategory == "Info")
                {
                    ln = Logging.logType.Error;
                }
                else
                {
                    if (logCategory == "Success")
                    {
                        ln = Logging.logType.Success;
                    }
                    else
                    {
                        if (logCategory == "Complete")
                        {
                            ln = Logging.logType.Complete;
                        }
                    }
                }

                // Builds "<szRootPath>\<token>-dd-MMM-yyyy.log" from the current date, so each
                // token writes to one file per day; the empty catch stops a logging failure from
                // stopping the database work.
                LogObj = new Logging(String.Concat(szRootPath, @"\", token, "-", DateTime.Now.ToString("dd-MMM-yyyy") + ".log"), ln);
            }
            catch
            {
            }
        }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CreateTable(string tableName, string tableQuery)
        {
            SQLiteDataReader sqliteDatareader = default;
            bool bRes = false;

            lastError = string.Empty;

            LogStatus("SQLiteDbOps");

            try
            {
                // table_info returns one row per column and no rows for a table that does not
                // exist, so a single row read is enough to show the table exists.
                var sqlite_cmd = new SQLiteCommand(@"PRAGMA table_info(" + tableName + ")", connection);
                bRes = false;

                using (sqliteDatareader = sqlite_cmd.ExecuteReader())
                {
                    while (sqliteDatareader.Read())
                    {
                        bRes = true;
                        break;
                    }
                }

                sqlite_cmd.Dispose();

                // tableQuery runs only when the table is missing; an existing table is left as it
                // is even if its columns differ from tableQuery, and in that case nothing is
                // logged.
                if (!bRes)
                {
                    // -- Create the table
                    sqlite_cmd = new SQLiteCommand(@tableQuery, connection);
                    sqlite_cmd.ExecuteScalar();
                    sqlite_cmd.Dispose();

                    if ((LogObj is object))
                    {
                        LogObj.Log(actType.DatabaseOps, @"CreateTable", @"Table = """ + tableName + @"""", resType.Success);
                    }
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;

                if ((LogObj is object))
                {
                    LogObj.Log(actType.DatabaseOps, @"CreateTable", @"Table = """ + tableName + @"""", resType.Exception, lastError);
                }
            }

            // Reached on both the success and the failure path, so the log opened by LogStatus is
            // always closed.
            if ((LogObj is object))
            {
                LogObj.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddColumn2Table(string tableName, string columnName, string columnType)
        {
            SQLiteDataReader sqliteDatareader = default;
            bool bRes = false;

            lastError = string.Empty;

            LogStatus("SQLiteDbOps");

            try
            {
                var sqlite_cmd = new SQLiteCommand(@"PRAGMA table_info(" + tableName + ")", connection);
                bRes = false;

                using (sqliteDatareader = sqlite_cmd.ExecuteReader())
                {
                    while (sqliteDatareader.Read())
                    {
                        // Index 1 of a table_info row is the column name; the case-insensitive
                        // comparison means that columnName "status" matches an existing column
                        // "Status", and nothing is added.
                        var str1 = Convert.ToString(sqliteDatareader[1]);

                        if (str1.ToLower() == columnName.ToLower())
                        {
                            bRes = true;
                            break;
                        }
                    }
                }

                sqlite_cmd.Dispose();

                // columnType is appended as given, e.g. "TEXT" gives "ALTER TABLE t ADD COLUMN c
                // TEXT". A missing table also yields no rows, so the ALTER runs, fails, and its
                // message goes to lastError.
                if (!bRes)
                {
                    sqlite_cmd = new SQLiteCommand(@"ALTER TABLE " + tableName + " ADD COLUMN " + columnName + " " + columnType, connection);
                    sqlite_cmd.ExecuteScalar();
                    sqlite_cmd.Dispose();

                    if ((LogObj is object))
                    {
                        LogObj.Log(actType.DatabaseOps, @"AddColumn2Table", @"Table = """ + tableName + @""" Column = """ + columnName + @"""", resType.Success);
                    }
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;

                if ((LogObj is object))
                {
                    LogObj.Log(actType.DatabaseOps, @"AddColumn2Table", @"Table = """ + tableName + @""" Column = """ + columnName + @"""", resType.Exception, lastError);
                }
            }

            if ((LogObj is object))
            {
                LogObj.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddRow2Table(string tableName, string columnName, string rowName, string columnItems, string columnValues)
        {
            lastError = string.Empty;

            LogStatus("SQLiteDbOps");

            try
            {
                // Counts the rows whose key column equals rowName; the identifiers are quoted with
                // backticks and rowName is bound as a parameter.
                SQLiteCommand sqlite_cmd = new SQLiteCommand(@"SELECT COUNT(`" + columnName + @"`) FROM `" + tableName + @"` WHERE `" + columnName + @"` = @rowName", connection);
                sqlite_cmd.Parameters.AddWithValue("@rowName", rowName);

                int iRes = Convert.ToInt32(sqlite_cmd.ExecuteScalar());

                sqlite_cmd.Dispose();

                // Every matching row is updated; success is logged only for the insert path.
                if (iRes > 0)
                {
                    // columnItems and columnValues are inserted as SQL text, so values must arrive
                    // as literals. Here they form "SET a = 'x'", which fits a single column, while
                    // the INSERT below reads them as lists, e.g. "(a, b) VALUES ('x', 'y')".
                    sqlite_cmd = new SQLiteCommand(@"UPDATE `" + tableName + @"` SET " + columnItems + @" = " + columnValues + " WHERE `" + columnName + @"` = @rowName", connection);
                    sqlite_cmd.Parameters.AddWithValue("@rowName", rowName);
                    sqlite_cmd.ExecuteScalar();
                    sqlite_cmd.Dispose();
                }
                else
                {
                    sqlite_cmd = new SQLiteCommand(@"INSERT INTO `" + tableName + @"` (" + columnItems + @") VALUES (" + columnValues + @")", connection);
                    sqlite_cmd.ExecuteScalar();
                    sqlite_cmd.Dispose();

                    if ((LogObj is object))
                    {
                        LogObj.Log(actType.DatabaseOps, @"AddRow2Table", @"Table = """ + tableName + @""" Row = """ + rowName + @"""", resType.Success);
                    }
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;

                if ((LogObj is object))
                {
                    LogObj.Log(actType.DatabaseOps, @"AddRow2Table", @"Table = """ + tableName + @""" Row = """ + rowName + @"""", resType.Exception, lastError);
                }
            }

            if ((LogObj is object))
            {
                LogObj.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetAcceptedDomainStats(string szDomainName, ref int totalCount, ref int totalPrepared, ref int totalInProgress, ref int totalQueued, ref int totalCompleted)
        {
            bool bRes = false;
            SQLiteDataReader sqliteDatareader = default;

            lastError = string.Empty;

            LogStatus(szDomainName);

            try
            {
                // Only rows that are not yet complete count. The domain is lower-cased to match
                // the form that AddMailbox stores.
                var sqlite_cmd = new SQLiteCommand(@"SELECT moveStatus FROM BatchList WHERE domainName = @domainName AND isComplete = 0", connection);
                sqlite_cmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());

                using (sqliteDatareader = sqlite_cmd.ExecuteReader())
                {
                    // Codes 1 to 4 each raise one counter and any other code raises only
                    // totalCount. The ref counters are incremented, not reset, so the caller
                    // starts them at zero. For example, codes 1, 1, 4 and 7 add 2 to prepared, 1
                    // to completed and 4 to total.
                    while (sqliteDatareader.Read())
                    {
                        int moveStatus = Convert.ToInt32(sqliteDatareader[@"moveStatus"]);

                        if (moveStatus == 1)
                        {
                            totalPrepared++;
                        }
                        else
                        {
                            if (moveStatus == 2)
                            {
                                totalInProgress++;
                            }
                            else
                            {
                                if (moveStatus == 3)
                                {
                                    totalQueued++;
                                }
                                else
                                {
                                    if (moveStatus == 4)
                                    {
                                        totalCompleted++;
                                    }
                                }
                            }
                        }

                        totalCount++;
                    }
                }

                sqlite_cmd.Dispose();

                if ((LogObj is object))
                {
                    LogObj.Log(actType.DatabaseOps, @"GetAcceptedDomainStats", "", resType.Success);
                }

                // True only when the query finished; after an exception the counters may already
                // hold a partial count.
                bRes = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;

                if ((LogObj is object))
                {
                    LogObj.Log(actType.DatabaseOps, @"GetAcceptedDomainStats", "", resType.Exception, lastError);
                }
            }

            if ((LogObj is object))
            {
                LogObj.Close();
            }

            return bRes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddMailbox(string szMailbox, string szDomainName, string szMailboxDatabase, _MoveStatus moveStatus, string moveParameters = "", int iBatchId = 0)
        {
            bool bRes = false;

            lastError = string.Empty;

            LogStatus(szDomainName);

            try
            {
                SQLiteCommand sqlite_cmd = new SQLiteCommand(@"SELECT COUNT(emailAddress) FROM `BatchList` WHERE `domainName` = @domainName", connection);
                sqlite_cmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());

                // The number of rows already in this domain becomes the new row's id, so a
                // domain's first mailbox gets id 0 and its second gets id 1.
                int iCount = Convert.ToInt32(sqlite_cmd.ExecuteScalar());

                sqlite_cmd.Dispose();

                sqlite_cmd = new SQLiteCommand(@"SELECT id FROM `MoveStatus` WHERE `status` = @moveStatus LIMIT 1", connection);
                sqlite_cmd.Parameters.AddWithValue("@moveStatus", moveStatus.ToString());

                // Maps the enum's name to its MoveStatus id by matching the status text; when no
                // row matches, ExecuteScalar gives null and Convert.ToInt32(null) gives 0.
                int iMoveStatus = Convert.ToInt32(sqlite_cmd.ExecuteScalar());

                sqlite_cmd.Dispose();

                // The three integers are written into the SQL directly and the strings are bound
                // as parameters. No check is made for an existing emailAddress, so each call adds
                // a row.
                sqlite_cmd = new SQLiteCommand(@"INSERT INTO BatchList (id, emailAddress, domainName, mailboxDatabase, moveStatus, moveParameters, batchId) VALUES (" + iCount + @", @mailbox, @domainName, @mailboxDatabase, " + iMoveStatus + @", @moveParameters, " + iBatchId + @")", connection);
                sqlite_cmd.Parameters.AddWithValue("@mailbox", szMailbox);
                sqlite_cmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());
                sqlite_cmd.Parameters.AddWithValue("@mailboxDatabase", szMailboxDatabase);
                sqlite_cmd.Parameters.AddWithValue("@moveParameters", moveParameters);
                sqlite_cmd.ExecuteScalar();
                sqlite_cmd.Dispose();

                if (LogObj is object)
                {
                    LogObj.Log(actType.DatabaseOps, @"AddMailbox", @"Mailbox = """ + szMailbox + @"""", resType.Success);
                }

                bRes = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;

                if ((LogObj is object))
                {
                    LogObj.Log(actType.DatabaseOps, @"AddMailbox", @"Mailbox = """ + szMailbox + @"""", resType.Exception, lastError);
                }
            }

            if ((LogObj is object))
            {
                LogObj.Close();
            }

            return bRes;
        }
    }
}
