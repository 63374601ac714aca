using System;
using System.Runtime.CompilerServices;
using System.Data.SQLite;

namespace MbxMigLib
{
    public partial class SQLite
    {
        // Check if domain update required
        [MethodImpl(MethodImplOptions.NoInlining)]    // Disables inlining for this method
        public bool IsUpdated(string szDomainName)
        {
            // Returns false when the domain has no row, since ExecuteScalar then gives null and
            // Convert.ToBoolean turns null into false. Any exception also leaves it false, with
            // the message kept in lastError.
            bool res = false;
            // Cleared first so a message from an earlier call is not reported for this one.
            lastError = "";
            LogStatus(szDomainName);
            try
            {
                res = false;
                SQLiteCommand sqlcmd = new SQLiteCommand(" SELECT has_updated FROM DomainUpdateStatus WHERE domain_name = @domain", connection);
                // Names are lower-cased before lookup, so matches only work against rows stored in
                // lower case.
                sqlcmd.Parameters.AddWithValue("@domain", szDomainName.ToLower());
                res = Convert.ToBoolean(sqlcmd.ExecuteScalar());
                sqlcmd.Dispose();

                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", "Updated status for domain has_updated = " + ((res) ? "True" : "False"), Logging.resType.Success);

                // Runs after the flag has been read, so the value returned is the one from before
                // this statement.
                SQLiteCommand statusCmd = new SQLiteCommand(string.Format(GetString(29600), EscapeSqlText(szDomainName.ToLower())), connection);
                statusCmd.ExecuteScalar();
                statusCmd.Dispose();
            }
            catch (Exception se)
            {
                lastError = se.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", "", Logging.resType.Exception, lastError);
            }

            // Called on both the success and the exception path.
            if (LogObj != null) LogObj.Close();
            return res;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]    // Disables inlining for this method
        public bool UpdateMailbox(string szMailbox, string szDomainName, string szSAMaccount, string szDisplayName, _MoveStatus moveStatus, _SystemStatus systemStatus, string moveStatusDetail = "")
        {
            bool res = false;
            bool updateMade = false;
            int cntTotalMBX = 0, cntNewUsers = 0;
            string mve_stus_det = "";

            lastError = String.Empty;
            LogStatus(szDomainName);

            try
            {

                string MBXsql = @"SELECT 
                                mailbox,
                                sam_account_name,
                                display_name,
                                move_staus,
                                move_status_detail,
                                system_status
                              FROM MailboxStatus WHERE mailbox = @mailbox";
                SQLiteCommand sqlMBXCmd = new SQLiteCommand(MBXsql, connection);
                sqlMBXCmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());

                SQLiteDataReader dr = sqlMBXCmd.ExecuteReader();
                // The result of Read is ignored. When no row matches, reading a column throws, and
                // the catch turns that into a false return with lastError set.
                dr.Read();

                updateMade = false;
                // Comparisons ignore case, and the first differing field is enough to mark a
                // change, so later fields are not checked.
                if (Convert.ToString(dr["move_staus"]).ToLower() != Convert.ToString(moveStatus).ToLower()) updateMade = true;
                else if (Convert.ToString(dr["move_status_detail"]).ToLower() != moveStatusDetail.ToLower()) updateMade = true;
                else if (Convert.ToString(dr["system_status"]).ToLower() != Convert.ToString(systemStatus).ToLower()) updateMade = true;
                else if (Convert.ToString(dr["sam_account_name"]).ToLower() != szSAMaccount.ToLower()) updateMade = true;
                else if (Convert.ToString(dr["display_name"]).ToLower() != szDisplayName.ToLower()) updateMade = true;

                // The reader is disposed before the next commands run on the same connection.
                dr.Dispose();
                sqlMBXCmd.Dispose();

                if (updateMade)
                {
                    string domainQry = "SELECT COUNT(1) FROM MailboxStatus WHERE move_staus = @status";
                    SQLiteCommand scnt = new SQLiteCommand(domainQry, connection);
                    scnt.Parameters.AddWithValue("@status", moveStatus.ToString());
                    // This count is taken before the row is written. If the status changed, this
                    // mailbox is not counted; if only another field changed, it already holds this
                    // status and is counted. With 4 other mailboxes at the new status, that gives
                    // 4 or 5.
                    cntTotalMBX = Convert.ToInt32(scnt.ExecuteScalar());
                    scnt.Dispose();

                    SQLiteCommand scmd = new SQLiteCommand(string.Format(GetString(30914), systemStatus), connection);
                    cntNewUsers = Convert.ToInt32(scmd.ExecuteScalar());
                    scmd.Dispose();

                    // A null or empty detail, or one that matches the resource string compared
                    // here, stores an empty detail instead of a formatted one. The null check must
                    // stay before ToLower.
                    if (moveStatusDetail == null || moveStatusDetail.ToLower() == GetString(31108) || moveStatusDetail == "") mve_stus_det = "";
                    else mve_stus_det = string.Format(GetString(31052), moveStatusDetail);

                    string mbxSQL;
                    // The statement is picked by which of the SAM account and display name are
                    // empty, and an empty one is left out of the arguments. Only "" counts as
                    // empty here; null is not.
                    if (szSAMaccount == "" && szDisplayName == "")
                        mbxSQL = string.Format(GetString(31120), cntTotalMBX, cntNewUsers, EscapeSqlText(mve_stus_det), EscapeSqlText(szMailbox.ToLower()));
                    else if (szSAMaccount == "")
                        mbxSQL = string.Format(GetString(31342), EscapeSqlText(szDisplayName), cntTotalMBX, cntNewUsers, EscapeSqlText(mve_stus_det), EscapeSqlText(szMailbox.ToLower()));
                    else if (szDisplayName == "")
                        mbxSQL = string.Format(GetString(31606), EscapeSqlText(szSAMaccount), cntTotalMBX, cntNewUsers, EscapeSqlText(mve_stus_det), EscapeSqlText(szMailbox.ToLower()));
                    else
                        mbxSQL = string.Format(GetString(31876), EscapeSqlText(szSAMaccount), EscapeSqlText(szDisplayName), cntTotalMBX, cntNewUsers, EscapeSqlText(mve_stus_det), EscapeSqlText(szMailbox.ToLower()));

                    SQLiteCommand dcmd = new SQLiteCommand(mbxSQL, connection);
                    dcmd.ExecuteNonQuery();
                    dcmd.Dispose();

                    if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", "INSERT/UPDATE Mailbox" + szMailbox + "|" + szSAMaccount + "|" + szDisplayName + "|" + moveStatus.ToString() + "|" + systemStatus.ToString(), Logging.resType.Success);

                    // The domain change flag is set only after the mailbox write succeeds. If that
                    // write throws, the flag is left as it was.
                    string domainSQL = "UPDATE DomainUpdateStatus SET has_updated = 1 WHERE domain_name = @domain";
                    SQLiteCommand domainCmd = new SQLiteCommand(domainSQL, connection);
                    domainCmd.Parameters.AddWithValue("@domain", szDomainName.ToLower());
                    domainCmd.ExecuteNonQuery();
                    domainCmd.Dispose();
                }

                // True also when nothing differed and no write was made. False only comes from an
                // exception.
                res = true;
            }
            catch (Exception se)
            {
                lastError = se.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", "Mbx_" + szMailbox, Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();

            return res;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]    // Disables inlining for this method
        public bool UpdateBatch(string szBatchName, string szStatus, int totalCount, int syncedCount, int finalizedCount, int failedCount)
        {
            bool res = false;

            lastError = String.Empty;
            LogStatus(GetString(3292));

            try
            {
                string szSQLSelect = "SELECT status,totalcnt,syncedcnt,finalizedcnt,failedcnt FROM BatchTable WHERE batch_name = @batch";
                SQLiteCommand sqlSelectCmd = new SQLiteCommand(szSQLSelect, connection);
                sqlSelectCmd.Parameters.AddWithValue("@batch", szBatchName.ToLower());
                SQLiteDataReader sqlBdR = sqlSelectCmd.ExecuteReader();
                // With no row for the batch, reading a column throws and the method returns false
                // without updating.
                sqlBdR.Read();

                bool updateMade = false;
                // The status is compared without case, while the four counters must match exactly.
                if (Convert.ToString(sqlBdR["status"]).ToLower()!=Convert.ToString(szStatus).ToLower()) updateMade = true;
                else if (Convert.ToInt32(sqlBdR["totalcnt"]) != Convert.ToInt32(totalCount)) updateMade = true;
                else if (Convert.ToInt32(sqlBdR["syncedcnt"]) != Convert.ToInt32(syncedCount)) updateMade = true;
                else if (Convert.ToInt32(sqlBdR["finalizedcnt"]) != Convert.ToInt32(finalizedCount)) updateMade = true;
                else if (Convert.ToInt32(sqlBdR["failedcnt"]) != Convert.ToInt32(failedCount)) updateMade = true;

                sqlBdR.Dispose();
                sqlSelectCmd.Dispose();

                if (updateMade)
                {
                    // The counters are ints, so they are joined into the SQL text directly. Status
                    // and batch name go in as parameters.
                    string szSql = @"UPDATE BatchTable SET status = @status,
                                                totalcnt = " + totalCount + @",
                                                syncedcnt = " + syncedCount + @",
                                                finalizedcnt = " + finalizedCount + @",
                                                failedcnt = " + failedCount + @"                                            
                                                WHERE batch_name = @batch";
                    SQLiteCommand scmd = new SQLiteCommand(szSql, connection);
                    // The status is stored as given, without lower-casing, but it is still
                    // compared without case.
                    scmd.Parameters.AddWithValue("@status", szStatus);
                    scmd.Parameters.AddWithValue("@batch", szBatchName.ToLower());
                    scmd.ExecuteNonQuery();
                    scmd.Dispose();

                    if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", "Batch " + szBatchName + " table updated", Logging.resType.Success);

                    // Runs only after the batch row was written. The batch name is lower-cased and
                    // quoted here to match the parameter above.
                    SQLiteCommand bcmd = new SQLiteCommand(string.Format(GetString(33372), EscapeSqlText(szBatchName.ToLower())), connection);
                    bcmd.ExecuteScalar();
                    bcmd.Dispose();
                }
                res = true;
            }
            catch (Exception se)
            {
                lastError = se.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", "Batch " + szBatchName + " table updated", Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();
                        
            return res;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]    // Disables inlining for this method
        public bool UpdateMailbox(string szMailbox, string szDomainName, _MoveStatus moveStatus)
        {
            bool res = false;
            int mbxCount;

            lastError = String.Empty;
            LogStatus(szDomainName);

            try
            {
                string MBXsql = "SELECT move_staus FROM MailboxStatus WHERE mailbox = @mailbox";
                SQLiteCommand sqlMBXCmd = new SQLiteCommand(MBXsql, connection);
                sqlMBXCmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());

                SQLiteDataReader dr = sqlMBXCmd.ExecuteReader();
                dr.Read();

                bool updateMade = false;
                // Only the move status is compared; the detail, system status and names are not
                // touched by this overload.
                if (Convert.ToString(dr["move_staus"]).ToLower() != Convert.ToString(moveStatus).ToLower()) updateMade = true; 


                dr.Dispose();
                sqlMBXCmd.Dispose();            
                
                if (updateMade)
                {
                    string domainQry = "SELECT COUNT(1) FROM MailboxStatus WHERE move_staus = @status";
                    SQLiteCommand scmd = new SQLiteCommand(domainQry, connection);
                    scmd.Parameters.AddWithValue("@status", moveStatus.ToString());
                    // Same count as in the longer overload. Because the status changed, this
                    // mailbox is not yet included in it.
                    mbxCount = Convert.ToInt32(scmd.ExecuteScalar());
                    scmd.Dispose();

                    // Only the count and the mailbox name are passed, so any other columns are
                    // left to the resource statement.
                    string mbxSQL = string.Format(GetString(34214), mbxCount, EscapeSqlText(szMailbox.ToLower()));
                    SQLiteCommand mcmd = new SQLiteCommand(mbxSQL, connection);
                    mcmd.ExecuteNonQuery();
                    mcmd.Dispose();

                    if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", ("Updated row for mailbox " + szMailbox + " status to " + moveStatus.ToString()) , Logging.resType.Success);

                    string domainSQL = @"UPDATE DomainUpdateStatus SET has_updated = 1 WHERE domain_name = @domain";
                    SQLiteCommand dCmd = new SQLiteCommand(domainSQL, connection);
                    dCmd.Parameters.AddWithValue("@domain", szDomainName.ToLower());
                    dCmd.ExecuteNonQuery();
                    dCmd.Dispose();

                    res = true;
                }
                else
                {

                    res = true;
                }
                
               
            }
            catch (Exception se)
            {
                lastError = se.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", "Mbx_" + szMailbox, Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();

            return res;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]    // Disables inlining for this method
        public bool MoveMailbox(string szMailbox, string szDomainName)
        {
            bool res = false;

            lastError = String.Empty;
            LogStatus(szDomainName);

            try
            {
                // Removes the mailbox row. When no row matches, nothing is deleted and the method
                // still returns true.
                SQLiteCommand sqlcmd = new SQLiteCommand(@"DELETE FROM MailboxStatus WHERE mailbox = @mailbox", connection);
                sqlcmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                sqlcmd.ExecuteNonQuery();
                sqlcmd.Dispose();

                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", "Mbx_" + szMailbox, Logging.resType.Success);

                res = true;
            }
            catch (Exception se)
            {
                lastError = se.Message;
                // The log entry has the same text as the success one, so only the result type and
                // lastError tell them apart.
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "", "Mbx_" + szMailbox, Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();
            return res;
        }

#if DUP_REMOVED
        private static string EscapeSqlText(string value)
        {
            // Doubles single quotes so a value placed inside a quoted literal of formatted SQL
            // stays one literal; O'Neil becomes O''Neil. Null passes through as null.
            return value == null ? null : value.Replace("'", "''");
        }
#endif


    }
}
