/*
 * Reads and updates migration state in the SQLite database over the shared connection: the
 * pending-batch queue, batch history, accepted domains, mailbox databases and per-mailbox job rows
 * keyed by mailbox and retry count. Each method clears lastError, calls LogStatus with a domain
 * name or "MasterDBConfig", runs its commands, logs through LogObj when it is set, then closes
 * LogObj. Exceptions are caught and never rethrown, so a failure shows up as lastError plus a
 * default result: an empty string, false or null. Mailbox, batch and domain arguments are
 * lowercased before binding, so stored keys must be lowercase to match. GetMailboxJob creates a
 * mailbox's first job row when none exists, UpdateMailboxJob overwrites the row whose retry count
 * equals the row count, and GetMailboxJobTagDetail reads back the tag of the highest-rowid row.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace MbxMigLib
{
    public partial class SQLite
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetMailboxBatch(String szMailbox, String szDomainName)
        {
            String szBatch;

            szBatch = String.Empty;
            // Cleared on entry so callers can tell "nothing found" (empty result, empty lastError)
            // from a failure (empty result, message set).
            lastError = String.Empty;

            LogStatus(szDomainName);

            try {
                // Only queue rows whose szResult is still NULL are pending. ExecuteScalar returns
                // the first matching szBatch or null, and Convert.ToString turns null into an
                // empty string, so both no match and an exception return String.Empty.
                SQLiteCommand cmd = new SQLiteCommand("SELECT szBatch FROM tblMbxQ " +
                                                      "WHERE szMailbox = @mailbox " +
                                                      "AND szResult IS NULL", connection);
                cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                szBatch = Convert.ToString(cmd.ExecuteScalar());
                cmd.Dispose();
                // Success is logged even when no row matched and the result is empty.
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite Get Mailbox Batch", $"Mailbox = {szMailbox}", Logging.resType.Success);
            }
            catch (Exception ex) {
                lastError = ex.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite Get Mailbox Batch", $"Mailbox = {szMailbox}", Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();

            return szBatch;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean MoveBatch(String szBatchName, String szDomainName, String szEndpoint, String szStatus)
        {
            Boolean b;

            b = false;

            lastError = String.Empty;

            LogStatus(szDomainName);

            try {
                // One command text holds two statements that share @batch. First every queue row
                // of the batch is copied into tbl_BatchHistory, stamped with the given endpoint.
                // Then only the rows whose szStatus equals the given status are deleted from
                // tblMbxQ, so rows with any other status stay queued.
                SQLiteCommand cmd = new SQLiteCommand("INSERT INTO tbl_BatchHistory(szBatch, szMailbox, szResult, szEndpoint) " +
                                                      "SELECT szBatch, szMailbox, szResult, @endpoint FROM tblMbxQ WHERE szBatch = @batch; " +
                                                      "DELETE FROM tblMbxQ WHERE szStatus = @status AND szBatch = @batch", connection);
                cmd.Parameters.AddWithValue("@batch", szBatchName.ToLower());
                cmd.Parameters.AddWithValue("@endpoint", szEndpoint);
                // The status is bound as given, not lowercased, so it must match the stored text
                // exactly.
                cmd.Parameters.AddWithValue("@status", szStatus);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite MoveBatch", $"Batch = {szBatchName}", Logging.resType.Success);
                // Reached only when both statements ran without an exception; matching zero rows
                // still returns true.
                b = true;
            }
            catch (Exception ex) {
                lastError = ex.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite MoveBatch", $"Batch = {szBatchName}", Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();

            return b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<AcceptedDomainItem> GetAllAcceptedDomains()
        {
            List<AcceptedDomainItem> ads = null;

            lastError = String.Empty;

            LogStatus("MasterDBConfig");

            try {
                // The count is taken first so that an empty table returns null rather than an
                // empty list, which means callers must check for null.
                SQLiteCommand getCount = new SQLiteCommand(String.Format("SELECT COUNT(*) FROM tbl_AcceptedDomains"), connection);
                int count = Convert.ToInt32(getCount.ExecuteScalar());
                getCount.Dispose();
                if (count > 0) {
                    // The list is created before reading, so an exception part way through the
                    // reader returns the items added so far instead of null.
                    ads = new List<AcceptedDomainItem>();
                    SQLiteCommand select = new SQLiteCommand(String.Format("SELECT szAcceptedDomain, szRootOU " +
                                                                           "FROM tbl_AcceptedDomains"), connection);
                    SQLiteDataReader reader = select.ExecuteReader();
                    while (reader.Read()) {
                        AcceptedDomainItem s = new AcceptedDomainItem();
                        s.AcceptedDomain = Convert.ToString(reader["szAcceptedDomain"]);
                        s.RootOU = Convert.ToString(reader["szRootOU"]);
                        ads.Add(s);
                    }
                    reader.Close();
                    select.Dispose();
                    // Success is logged only when rows exist; an empty table logs nothing.
                    if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetAllAcceptedDomains", "", Logging.resType.Success);
                }
            }
            catch (Exception ex) {
                lastError = ex.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetAllAcceptedDomains", "", Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();

            return ads;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<DatabaseItem> GetAllMailboxDatabases()
        {
            List<DatabaseItem> dbs = null;

            lastError = String.Empty;

            LogStatus("MasterDBConfig");

            try {
                // Same count-then-read pattern as GetAllAcceptedDomains: an empty table or a
                // failure before the list is created returns null.
                SQLiteCommand getCount = new SQLiteCommand(String.Format("SELECT COUNT(*) FROM tblMailboxDatabases"), connection);
                int count = Convert.ToInt32(getCount.ExecuteScalar());
                getCount.Dispose();
                if (count > 0) {
                    dbs = new List<DatabaseItem>();
                    SQLiteCommand select = new SQLiteCommand(String.Format("SELECT szMailboxDatabase, szDatabaseSize, bIsMounted " +
                                                                           "FROM tblMailboxDatabases"), connection);
                    SQLiteDataReader reader = select.ExecuteReader();
                    while (reader.Read()) {
                        DatabaseItem d = new DatabaseItem();
                        d.MailboxDatabase = Convert.ToString(reader["szMailboxDatabase"]);
                        d.DatabaseSize = Convert.ToString(reader["szDatabaseSize"]);
                        // SQLite returns integer columns as Int64, and Convert.ToBoolean maps
                        // nonzero to true and 0 to false. A NULL comes back as DBNull, which
                        // throws InvalidCastException and lands in the catch.
                        d.IsMounted = Convert.ToBoolean(reader["bIsMounted"]);
                        dbs.Add(d);
                    }
                    reader.Close();
                    select.Dispose();
                    if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetAllMailboxDatabases", "", Logging.resType.Success);
                }
            }
            catch (Exception ex) {
                lastError = ex.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetAllMailboxDatabases", "", Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();

            return dbs;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public JobItem GetMailboxJob(String szMailbox, String szDomainName)
        {
            JobItem ji;
            int i;
            String szOU;

            ji = null;

            lastError = String.Empty;

            LogStatus(szDomainName);

            try {
                /* First find out if we have an existing job */
                SQLiteCommand cmd = new SQLiteCommand("SELECT * FROM tblMailboxJobs " +
                                                      "WHERE szMailbox = @mailbox ORDER BY uiRetryCount;", connection);
                cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                // ExecuteScalar returns null only when no row matches, so this branch runs when
                // the mailbox already has at least one job row.
                if (cmd.ExecuteScalar() != null) {
                    /* Get the OU */
                    cmd = new SQLiteCommand("SELECT szSourceForestOU FROM tbl_Mailboxes " +
                                            "WHERE szMailbox = @mailbox;", connection);
                    cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());

                    // The OU comes from tbl_Mailboxes and is kept only as the tag for a fresh
                    // start item if the job lookup below finds nothing.
                    szOU = Convert.ToString(cmd.ExecuteScalar());
                    /* See if our retry count has been reached */
                    cmd = new SQLiteCommand("SELECT uiRetryCount FROM tblMailboxJobs WHERE szMailbox = @mailbox;", connection);
                    cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                    // Takes whichever uiRetryCount the unordered query returns first; the job
                    // details are then read for exactly that retry count.
                    i = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.Dispose();
                    /* Get the job information */
                    cmd = new SQLiteCommand(String.Format("SELECT szJob,szJobStatus,szTag FROM tblMailboxJobs " +
                                                          "WHERE uiRetryCount = {0} AND szMailbox = @mailbox", i), connection);
                    cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                    SQLiteDataReader r = cmd.ExecuteReader();
                    /* If a record is returned then we have a job */
                    if (r.Read()) {
                        /* create a new job item to return */
                        ji = new JobItem();
                        // Enum.Parse accepts either a member name or a numeric string, so the
                        // integer status written by UpdateMailboxJob parses back to the matching
                        // _JobStatus value. If either parse throws, the catch records the message
                        // and the partly filled item is still returned.
                        ji.CurrentJob = (MailboxJob)Enum.Parse(typeof(MailboxJob), Convert.ToString(r["szJob"]));
                        ji.JobStatus = (_JobStatus)Enum.Parse(typeof(_JobStatus), Convert.ToString(r["szJobStatus"]));
                        ji.TagDetail = Convert.ToString(r["szTag"]);
                    }
                    else {
                        /* else we don't have this job and loops require it so resdy a new job item with a start status */
                        ji = new JobItem();
                        // This fallback writes nothing to the database; it only hands back a
                        // start-state item tagged with the OU.
                        ji.CurrentJob = MailboxJob.CheckMailboxExistenceOnSource;
                        ji.JobStatus = _JobStatus.NotRunning;
                        ji.TagDetail = szOU;
                    }
                    r.Close();
                }
                else {
                    // The OU lookup is bracketed by LogStatus calls: first "MasterDBConfig", the
                    // name also used by the accepted-domain and database listings, then back to
                    // the caller's domain for the job tables.
                    LogStatus("MasterDBConfig");
                    /* Get the OU */
                    cmd = new SQLiteCommand("SELECT szSourceForestOU FROM tbl_Mailboxes " +
                                            "WHERE szMailbox = @mailbox;", connection);
                    cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                    szOU = Convert.ToString(cmd.ExecuteScalar());
                    LogStatus(szDomainName);
                    /* Count the number of existing jobs and place the count +1 into i */
                    cmd = new SQLiteCommand("SELECT count(*) FROM tblMailboxJobs " +
                                            "WHERE szMailbox = @mailbox", connection);
                    cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                    // This branch runs only when the earlier query found no rows, so the count is
                    // 0 and i becomes 1. The first job row therefore gets uiRetryCount 1.
                    i = Convert.ToInt32(cmd.ExecuteScalar()) + 1;
                    /* Add a new job using uiRetryCount = i */
                    cmd = new SQLiteCommand(String.Format("INSERT INTO tblMailboxJobs(szMailbox,uiRetryCount,szTag) " +
                                                          "VALUES(@mailbox,{0},@tag)", i), connection);
                    // The inserted row sets only mailbox, retry count and tag, with the OU as the
                    // tag. szJob and szJobStatus are not given here, while the returned item
                    // starts at CheckMailboxExistenceOnSource with status NotRunning.
                    cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                    cmd.Parameters.AddWithValue("@tag", szOU);
                    cmd.ExecuteNonQuery();
                    /* Create new job item to return */
                    ji = new JobItem();
                    ji.CurrentJob = MailboxJob.CheckMailboxExistenceOnSource;
                    ji.JobStatus = _JobStatus.NotRunning;
                    ji.TagDetail = szOU;
                }
                cmd.Dispose();

                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetMailboxJob", $"Mailbox = {szMailbox}", Logging.resType.Success);
            }
            catch (Exception ex) {
                lastError = ex.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetMailboxJob", "", Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();
            return ji;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Boolean UpdateMailboxJob(String szMailbox, String szDomainName, _JobStatus currentJobStatus, String szJobStatusDetail, String szJobTagDetail = "")
        {
            int i;
            Boolean b;

            b = false;

            lastError = String.Empty;

            LogStatus(szDomainName);

            try {
                /* Count the number of existing jobs and place the count into i */
                SQLiteCommand cmd = new SQLiteCommand("SELECT count(*) FROM tblMailboxJobs " +
                                                      "WHERE szMailbox = @mailbox", connection);
                cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                // The row count stands in for the newest retry number: with rows at retry 1 and 2,
                // i is 2 and the update targets uiRetryCount 2.
                i = Convert.ToInt32(cmd.ExecuteScalar());
                cmd.Dispose();

                // With no job rows the method changes nothing and returns false, so GetMailboxJob
                // must have created the first row.
                if (i > 0) {
                    /* Update the current job status via lookup */
                    cmd = new SQLiteCommand("SELECT szLookupShort FROM tbl_Lookups " +
                                            "WHERE szType = 'JobStatus' AND szLongName = @status", connection);
                    cmd.Parameters.AddWithValue("@status", currentJobStatus.ToString());
                    // The lookup maps the enum name, e.g. "NotRunning", to its short code.
                    // Convert.ToInt32 turns a missing lookup row (null) into 0, so an unmapped
                    // status is written as 0 rather than failing.
                    int currentJobStatusValue = Convert.ToInt32(cmd.ExecuteScalar());
                    cmd.Dispose();

                    // Both numbers are formatted into the SQL as integers; the comment, tag and
                    // mailbox are bound as parameters.
                    cmd = new SQLiteCommand(String.Format("UPDATE tblMailboxJobs " +
                                                          "SET szJobStatus = {0}, szComment = @comment, szTag = @tag " +
                                                          "WHERE szMailbox = @mailbox AND uiRetryCount = {1};", currentJobStatusValue, i), connection);
                    cmd.Parameters.AddWithValue("@comment", szJobStatusDetail);
                    // szJobTagDetail defaults to "", so a call that omits it overwrites the stored
                    // tag with an empty string, and GetMailboxJobTagDetail then returns "".
                    cmd.Parameters.AddWithValue("@tag", szJobTagDetail);
                    cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();

                    if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite UpdateMailboxJob", $"Mailbox = {szMailbox}, Status = {currentJobStatus}", Logging.resType.Success);

                    /* Select the lookup table for the string value for JobStatus */
                    cmd = new SQLiteCommand("SELECT szLookupLong FROM tbl_Lookups " +
                                            "WHERE szType = 'JobStatus' AND szLongName = @domainName", connection);
                    cmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());
                    cmd.ExecuteNonQuery();
                    cmd.Dispose();
                    b = true;
                }
            }
            catch (Exception ex) {
                lastError = ex.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite UpdateMailboxJob", "", Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();
            return b;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetMailboxJobTagDetail(String szMailbox, String szDomainName)
        {
            String strTag = "";

            lastError = String.Empty;

            LogStatus(szDomainName);

            /* Select the tag of the latest job for the mailbox */
            try {

                // The subquery picks the highest rowid among this mailbox's job rows, and the
                // outer query returns that row's tag.
                SQLiteCommand cmd = new SQLiteCommand("SELECT szTag FROM tblMailboxJobs WHERE (rowid IN (SELECT MAX(rowid) FROM tblMailboxJobs WHERE szMailbox = @mailbox GROUP BY szMailbox));", connection);
                cmd.Parameters.AddWithValue("@mailbox", szMailbox.ToLower());
                // With no job rows ExecuteScalar returns null and Convert.ToString gives "", the
                // same value returned when the stored tag is empty.
                strTag = Convert.ToString(cmd.ExecuteScalar());
                cmd.Dispose();

                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetMailboxJobTagDetail", "", Logging.resType.Success);
            }
            catch (Exception ex) {
                lastError = ex.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetMailboxJobTagDetail", "", Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();

            return strTag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetAcceptedDomainDetail(String szDomainName)
        {
            String strRootOU = "";

            lastError = String.Empty;

            LogStatus(szDomainName);

            try {
                // Matches the lowercased domain against tbl_AcceptedDomains; an unknown domain
                // yields an empty string through Convert.ToString, with lastError left empty.
                SQLiteCommand cmd = new SQLiteCommand("SELECT szRootOU FROM tbl_AcceptedDomains " +
                                                      "WHERE szAcceptedDomain = @domainName", connection);
                cmd.Parameters.AddWithValue("@domainName", szDomainName.ToLower());
                strRootOU = Convert.ToString(cmd.ExecuteScalar());
                cmd.Dispose();

                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetAcceptedDomainDetail", "", Logging.resType.Success);
            }
            catch (Exception ex) {
                lastError = ex.Message;
                if (LogObj != null) LogObj.Log(Logging.actType.DatabaseOps, "SQLite GetAcceptedDomainDetail", "", Logging.resType.Exception, lastError);
            }

            if (LogObj != null) LogObj.Close();

            return strRootOU;
        }
    }
}
