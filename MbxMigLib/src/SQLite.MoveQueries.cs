/*
 * Reads mailbox migration rows from migratorDB.tbl_migrationData over the shared connection,
 * returning them as filtered MailboxItem lists, as per-state counts, or as single-column lookups
 * by mailbox or batch name. Every public method follows one pattern: clear lastError, call
 * LogStatus, run parameterized commands, log success or exception through LogObj when it is set,
 * then call CloseLogger. Errors are caught, not rethrown; they set lastError and give false, zero
 * or an empty string, so callers must check both. Mailbox, batch and domain names are lowercased
 * before binding, so matches depend on stored values matching the lowercased input.
 */
using System;
using System.Data.SQLite;
using System.Collections.Generic;

namespace MbxMigLib
{
    public partial class SQLite
    {
        /// <summary>
        /// Counts the domain's rows, optionally limited to one batch, and if any exist reads them
        /// all, building a MailboxItem per row. Each row adds to the state counters, and only rows
        /// passing the state and name filters are appended to mailboxList. The four state counters
        /// are incremented, never reset, and mailboxList is never cleared, so callers must pass
        /// zeroed counters and an empty list to get results for this call alone. Returns true on
        /// success even when no rows match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetAllMoveMailboxes(
            string szDomainName, 
            string seachByMbx, 
            int searchByMove, 
            ref int totalCount, 
            ref int totalPrepared, 
            ref int totalInProgress, 
            ref int totalQueued, 
            ref int totalCompleted, 
            ref List<MailboxItem> mailboxList, 
            string batchName = ""
            )
        {
            Boolean blRetVal = false;
            string szTempUser;
            string szTempQuery;
            // The {0}{1} slots receive either two empty strings or the fixed text "AND batchName"
            // and " = @batchName"; only that constant text is spliced into the SQL, and every user
            // value is bound as a parameter.
            string szQuery = "SELECT * FROM migratorDB.tbl_migrationData WHERE domainName = @domainName {0}{1} ORDER BY id;";
            string szMailboxCountQuery = "SELECT COUNT(*) FROM migratorDB.tbl_migrationData WHERE domainName = @domainName {0}{1};";
            SQLiteCommand moSQLiteCmd;
            SQLiteDataReader SQLiteDataRdr;

            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                szTempUser = string.Empty;
                szTempQuery = string.Empty;

                // "All" or an empty batchName means no batch filter. The comparison is
                // case-sensitive, so "all" filters on a batch literally named "all".
                if(batchName != "" && batchName != "All")
                {
                    szTempQuery = "AND batchName";
                    szTempUser = " = @batchName";
                }

                // Get total from mailboxes in DB
                moSQLiteCmd = new SQLiteCommand(string.Format(szMailboxCountQuery, szTempQuery.ToString(), szTempUser.ToString()), connection);
                moSQLiteCmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());
                // szTempUser is non-empty exactly when the batch clause was inserted, so
                // @batchName is bound only when the SQL refers to it.
                if (szTempUser != string.Empty)
                {
                    moSQLiteCmd.Parameters.AddWithValue("@batchName", batchName.ToLower());
                }
                // COUNT(*) comes back as a 64-bit value and is narrowed with Convert.ToInt32.
                totalCount = Convert.ToInt32(moSQLiteCmd.ExecuteScalar());

                // Dispose the command
                moSQLiteCmd.Dispose();

                // The preliminary count only decides whether to run the full query. totalCount is
                // then reset and recounted row by row, so its final value is the number of rows
                // actually read. With zero rows the list and the state counters are left untouched
                // and the method still returns true.
                if (totalCount > 0) 
                {
                    totalCount = 0;

                    moSQLiteCmd = new SQLiteCommand(string.Format(szQuery, szTempQuery.ToString(), szTempUser.ToString()), connection);
                    moSQLiteCmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());
                    if (szTempUser != string.Empty)
                    {
                        moSQLiteCmd.Parameters.AddWithValue("@batchName", batchName.ToLower());
                    }

                    SQLiteDataRdr = moSQLiteCmd.ExecuteReader();

                    while (SQLiteDataRdr.Read()) 
                    {
                        // These columns are converted without a guard. A missing column, or a
                        // DBNull in the integer columns, throws and sends control to the outer
                        // catch, leaving mailboxList holding the rows added before the failure.
                        MailboxItem mailboxItem = new MailboxItem
                        {
                            Mailbox = Convert.ToString(SQLiteDataRdr["mailboxName"]),
                            SAMaccountName = Convert.ToString(SQLiteDataRdr["samAccountName"]),
                            DisplayName = Convert.ToString(SQLiteDataRdr["displayName"]),
                            AcceptedDomain = Convert.ToString(SQLiteDataRdr["domainName"]),
                            MoveStatus = (_MoveStatus)Convert.ToInt32(SQLiteDataRdr["mailboxState"]),
                            SystemStatus = (_SystemStatus)Convert.ToInt32(SQLiteDataRdr["systemStatus"]), 
                            MailboxDatabase = Convert.ToString(SQLiteDataRdr["targetDatabase"]),
                            BatchId = Convert.ToInt32(SQLiteDataRdr["batchId"]), 
                            MoveParameters = Convert.ToString(SQLiteDataRdr["moveParmId"]),
                            MoveStatusDetail = Convert.ToString(SQLiteDataRdr["moveStatusDetail"]),
                        };

                        // jobStatus, runDate and event each get their own try block. A missing
                        // column or an unconvertible value then falls back to NotRunning or an
                        // empty string instead of failing the whole read.
                        try
                        {
                            mailboxItem.JobStatus = (_JobStatus)Convert.ToInt32(SQLiteDataRdr["jobStatus"]);
                        }
                        catch(Exception)
                        {
                            mailboxItem.JobStatus = _JobStatus.NotRunning;
                        }

                        try 
                        {
                            // JobStatusDetail is filled from the runDate column, not from a
                            // separate status-detail column.
                            mailboxItem.JobStatusDetail = Convert.ToString(SQLiteDataRdr["runDate"]);
                        }
                        catch(Exception)
                        {
                            mailboxItem.JobStatusDetail = "";
                        }

                        try 
                        {
                            mailboxItem.msEvent = Convert.ToString(SQLiteDataRdr["event"]);
                        }
                        catch(Exception)
                        {
                            mailboxItem.msEvent = "";
                        }

                        // Only these four states have their own counter; a row in any other state
                        // is counted only in totalCount.
                        if(mailboxItem.MoveStatus == _MoveStatus.Prepared) 
                        {
                            totalPrepared = totalPrepared + 1;
                        } 
                        else if(mailboxItem.MoveStatus == _MoveStatus.InProgress) 
                        {
                            totalInProgress = totalInProgress + 1;
                        } 
                        else if(mailboxItem.MoveStatus == _MoveStatus.Queued) 
                        {
                            totalQueued = totalQueued + 1;
                        } 
                        else if(mailboxItem.MoveStatus == _MoveStatus.Completed) 
                        {
                            totalCompleted = totalCompleted + 1;
                        }

                        // totalCount counts every row read, whatever the filters, so it can exceed
                        // the number of items added. Example: 10 rows, 3 of them Completed,
                        // searchByMove set to Completed's value and seachByMbx empty gives
                        // totalCount 10, totalCompleted 3 and 3 items in the list.
                        totalCount = totalCount + 1;
                        // searchByMove 0 accepts any state; any other value must equal the row's
                        // MoveStatus as an int. A non-empty seachByMbx also requires a
                        // case-insensitive substring match on Mailbox, so "sales" matches
                        // "Sales.Team". A null seachByMbx takes this branch and throws on ToLower,
                        // which the outer catch turns into false.
                        if(seachByMbx == string.Empty) 
                        {
                            // Either everyone or specific type
                            if(searchByMove == 0)
                            {
                                // Everyone
                                mailboxList.Add(mailboxItem);
                            } 
                            else if(searchByMove == (int)mailboxItem.MoveStatus) 
                            {
                                // Specific type
                                mailboxList.Add(mailboxItem);
                            }
                        } 
                        else
                        {
                            // Either all or specific go through filter
                            if (searchByMove == 0 && mailboxItem.Mailbox.ToLower().Contains(seachByMbx.ToLower()))
                            { 
                                // All move types going thru filter
                                mailboxList.Add(mailboxItem);
                            } 
                            else if (searchByMove == (int)mailboxItem.MoveStatus && mailboxItem.Mailbox.ToLower().Contains(seachByMbx.ToLower())) 
                            {
                                // Specific move type going through filter
                                mailboxList.Add(mailboxItem);
                            }
                        }
                    }

                    // Close the reader
                    SQLiteDataRdr.Close();
                    moSQLiteCmd.Dispose();

                    // The success entry is written only when rows existed; the zero-row path
                    // returns true without logging.
                    if (LogObj != null)
                    {
                        LogObj.Log(Logging.actType.DatabaseOps, "GetAllMoveMailboxes", "", Logging.resType.Success);
                    }
                }
                blRetVal = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetAllMoveMailboxes", "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                // Runs on both the success and failure paths, pairing with the LogStatus call at
                // the start of the method.
                CloseLogger(LogObj);
            }

            return blRetVal;
        }

        /// <summary>
        /// Produces the same per-state counts as GetAllMoveMailboxes for a whole domain, with no
        /// batch filter and no MailboxItem list. Every row is read, but only mailboxState is used.
        /// The four state counters accumulate onto the values passed in, while totalCount is
        /// overwritten.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool GetAllMailboxCounts(string szDomainName, ref int totalCount, ref int totalPrepared, ref int totalInProgress, ref int totalQueued, ref int totalCompleted) 
        {
            Boolean blRetVal = false;

            string szQuery = "SELECT * FROM migratorDB.tbl_migrationData WHERE domainName = @domainName ORDER BY id;";
            string szMailboxCountQuery = "SELECT COUNT(*) FROM migratorDB.tbl_migrationData WHERE domainName = @domainName;";
            SQLiteCommand moSQLiteCmd;
            SQLiteDataReader SQLiteDataRdr;

            lastError = string.Empty;
            LogStatus(szDomainName);

            try 
            {
                // Get total from mailboxes in DB
                moSQLiteCmd = new SQLiteCommand(szMailboxCountQuery, connection);
                moSQLiteCmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());
                totalCount = Convert.ToInt32(moSQLiteCmd.ExecuteScalar());

                // Dispose the command
                moSQLiteCmd.Dispose();

                // If the count is zero the row scan is skipped, the state counters keep their
                // incoming values, and true is returned.
                if (totalCount > 0)
                {
                    totalCount = 0;

                    // Move data count of all mailboxes by specific state of mailbox
                    moSQLiteCmd = new SQLiteCommand(szQuery, connection);
                    moSQLiteCmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());

                    SQLiteDataRdr = moSQLiteCmd.ExecuteReader();
                    
                    while(SQLiteDataRdr.Read()) 
                    {
                        // A DBNull or non-numeric mailboxState throws here and aborts the scan
                        // through the outer catch, leaving the counters partly incremented.
                        _MoveStatus state = (_MoveStatus)Convert.ToInt32(SQLiteDataRdr["mailboxState"]);

                        totalCount = totalCount + 1;

                        if(state == _MoveStatus.Prepared) 
                        {
                            totalPrepared = totalPrepared + 1;
                            // Each continue just skips the remaining comparisons; a row in a state
                            // outside these four adds only to totalCount.
                            continue;
                        } 

                        if(state == _MoveStatus.InProgress) 
                        {
                            totalInProgress = totalInProgress + 1;
                            continue;
                        } 

                        if(state == _MoveStatus.Queued) 
                        {
                            totalQueued = totalQueued + 1;
                            continue;
                        } 
                        
                        if(state == _MoveStatus.Completed) 
                        {
                            totalCompleted = totalCompleted + 1;
                            continue;
                        }
                    }

                    // Close the reader
                    SQLiteDataRdr.Close();
                    moSQLiteCmd.Dispose();

                    if (LogObj != null)
                    {
                        LogObj.Log(Logging.actType.DatabaseOps, "GetAllMailboxCounts", "", Logging.resType.Success);
                    }
                }

                blRetVal = true;
            }
            catch (Exception ex) 
            {
                lastError = ex.Message;

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetAllMailboxCounts", "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return blRetVal;
        }

        /// <summary>
        /// Counts every row in the table across all domains. It returns 0 both for an empty table
        /// and on failure, so lastError is the only way to tell them apart. LogStatus gets the
        /// fixed label "LockDatabase" because there is no domain argument.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int GetTotalMailboxCount() 
        {
            int iRetVal = 0;

            string szQuery = "SELECT COUNT(*) FROM migratorDB.tbl_migrationData;";
            SQLiteCommand moSQLiteCmd;

            lastError = string.Empty;
            LogStatus("LockDatabase");

            try 
            {
                // Move data count of all mailboxes by specific state of mailbox
                moSQLiteCmd = new SQLiteCommand(string.Format(szQuery), connection);
                iRetVal = Convert.ToInt32(moSQLiteCmd.ExecuteScalar());

                // Dispose the command
                moSQLiteCmd.Dispose();

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetTotalMailboxCount", "", Logging.resType.Success);
                }
            }
            catch (Exception ex) 
            {
                lastError = ex.Message;

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetTotalMailboxCount", "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return iRetVal;
        }

        /// <summary>
        /// Returns moveParmId for a mailbox, matching on mailboxName only; szDomainName goes only
        /// to LogStatus. If the same mailbox name exists in several domains, the value comes from
        /// whichever row SQLite returns first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMoveParameters(string szMailbox, string szDomainName)
        {
            string szRetVal = string.Empty;

            string szQuery = "SELECT moveParmId from migratorDB.tbl_migrationData WHERE mailboxName = @mailboxName;";
            SQLiteCommand moSQLiteCmd;

            lastError = string.Empty;
            LogStatus(szDomainName);

            try 
            {
                moSQLiteCmd = new SQLiteCommand(szQuery, connection);
                // A null szMailbox throws on ToLower; the catch records it in lastError and the
                // method returns an empty string.
                moSQLiteCmd.Parameters.AddWithValue("@mailboxName", szMailbox.ToLower());
                // ExecuteScalar yields null when no row matches and DBNull for a null column;
                // Convert.ToString turns both into an empty string, the same value returned on
                // failure.
                szRetVal = Convert.ToString(moSQLiteCmd.ExecuteScalar());

                // Dispose the command
                moSQLiteCmd.Dispose();

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetMoveParameters", "", Logging.resType.Success);
                }
            }
            catch (Exception ex) 
            {
                lastError = ex.Message;

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetMoveParameters", "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return szRetVal;
        }

        ///<summary>Obtains paramaters by batch name</summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetBatchParameters(string szBatchName, string szDomainName)
        {
            // Returns batchParmId from the first row SQLite finds for the lowercased batch name.
            // No ORDER BY is used, so if rows in one batch hold different values the one returned
            // is not fixed. The domain argument only reaches LogStatus, and an empty string means
            // no match, a null value or a failure.
            string szRetVal = string.Empty;

            string szQuery = "SELECT batchParmId from migratorDB.tbl_migrationData WHERE batchName = @batchName;";
            SQLiteCommand moSQLiteCmd;

            lastError = string.Empty;
            LogStatus(szDomainName);

            try 
            {
                moSQLiteCmd = new SQLiteCommand(szQuery, connection);
                moSQLiteCmd.Parameters.AddWithValue("@batchName", szBatchName.ToLower());
                szRetVal = Convert.ToString(moSQLiteCmd.ExecuteScalar());

                // Dispose the command
                moSQLiteCmd.Dispose();

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetBatchParameters", "", Logging.resType.Success);
                }
            }
            catch (Exception ex) 
            {
                lastError = ex.Message;

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetBatchParameters", "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return szRetVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetMailboxMoveDatabase(string szMailbox, string szDomainName)
        {
            // Returns targetDatabase for a mailbox by lowercased mailboxName alone, using the same
            // single-value lookup as GetMoveParameters, including the empty-string result for no
            // row, a null value or an error.
            string szRetVal = string.Empty;

            string szQuery = "SELECT targetDatabase from migratorDB.tbl_migrationData WHERE mailboxName = @mailboxName;";
            SQLiteCommand moSQLiteCmd;

            lastError = string.Empty;
            LogStatus(szDomainName);

            try 
            {
                moSQLiteCmd = new SQLiteCommand(szQuery, connection);
                moSQLiteCmd.Parameters.AddWithValue("@mailboxName", szMailbox.ToLower());
                szRetVal = Convert.ToString(moSQLiteCmd.ExecuteScalar());

                // Dispose the command
                moSQLiteCmd.Dispose();

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetMailboxMoveDatabase", "", Logging.resType.Success);
                }
            }
            catch (Exception ex) 
            {
                lastError = ex.Message;

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetMailboxMoveDatabase", "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return szRetVal;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetBatchTargetDatabase(string szBatchName, string szDomainName)
        {
            // Returns targetDatabase from the first row SQLite finds for the lowercased batch
            // name. No ORDER BY is used, so when a batch's rows differ the row chosen is not
            // fixed. The domain argument is used only for LogStatus, and an empty string covers no
            // match, a null value and failure alike.
            string szRetVal = string.Empty;

            string szQuery = "SELECT targetDatabase from migratorDB.tbl_migrationData WHERE batchName = @batchName;";
            SQLiteCommand moSQLiteCmd;

            lastError = string.Empty;
            LogStatus(szDomainName);

            try 
            {
                moSQLiteCmd = new SQLiteCommand(szQuery, connection);
                moSQLiteCmd.Parameters.AddWithValue("@batchName", szBatchName.ToLower());
                szRetVal = Convert.ToString(moSQLiteCmd.ExecuteScalar());

                // Dispose the command
                moSQLiteCmd.Dispose();

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetBatchTargetDatabase", "", Logging.resType.Success);
                }
            }
            catch (Exception ex) 
            {
                lastError = ex.Message;

                if (LogObj != null)
                {
                    LogObj.Log(Logging.actType.DatabaseOps, "GetBatchTargetDatabase", "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null)
            {
                CloseLogger(LogObj);
            }

            return szRetVal;
        }

    }
}
