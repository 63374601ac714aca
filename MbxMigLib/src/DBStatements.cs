namespace MbxMigLib
{
    /// <summary>
    /// SQL of SQLite.BatchesAndSettings. The callers fill the statements with string.Format and pass every text
    /// value through EscapeSqlValue first, so text placeholders stand inside quotes ('{0}') and
    /// numbers stand bare ({1}). Batches are rows of BatchTable; the per-mailbox move settings are
    /// columns of tbl_migrationData (read back by SQLite.MoveQueries); a batch belongs to a domain through
    /// the mailbox rows of BatchList that carry its id.
    /// </summary>
    internal static class DBStatements
    {
        // Per-mailbox and per-batch move settings ({0} = value, {1} = mailbox or batch name).
        public const string szRenameMoveparamsColumnTemp = "UPDATE tbl_migrationData SET moveParmId = '{0}' WHERE mailboxName = '{1}';";
        public const string szRenameBatchMoveParamsColumnTemp = "UPDATE tbl_migrationData SET batchParmId = '{0}' WHERE batchName = '{1}';";
        public const string szRenameMailboxTargetDatabaseColunmTemp = "UPDATE tbl_migrationData SET targetDatabase = '{0}' WHERE mailboxName = '{1}';";
        public const string szRenameBatchTargetDatabaseColumnTemp = "UPDATE tbl_migrationData SET targetDatabase = '{0}' WHERE batchName = '{1}';";

        // Schedule resets: the run date of the rows goes back to unset. The batch form is called
        // with ({0} = target database, {1} = batch name).
        public const string szResetSchedule = "UPDATE tbl_migrationData SET runDate = NULL WHERE mailboxName = '{0}';";
        public const string szResetSchedulebyBatchId = "UPDATE tbl_migrationData SET runDate = NULL WHERE batchName = '{1}';";
        public const string szResetScheduleByID = "UPDATE tbl_migrationData SET runDate = NULL WHERE id = {0};";

        // {0} = batch name.
        public const string szGetMailboxesByGroup = "SELECT mailboxName FROM tbl_migrationData WHERE batchName = '{0}' ORDER BY id;";

        // Move options are rows of tbl_Lookups of type MoveOption ({0} = name).
        public const string szGetMoveOptionIdByName = "SELECT szLookupShort FROM tbl_Lookups WHERE szType = 'MoveOption' AND szLongName = '{0}';";
        public const string szGetCountofMigratedByMoveOption = "SELECT COUNT(*) FROM BatchList WHERE isComplete = 1 AND batchId IN (SELECT id FROM BatchTable WHERE move_option_id = (SELECT szLookupShort FROM tbl_Lookups WHERE szType = 'MoveOption' AND szLongName = '{0}'));";

        // Batch names are stored lower case, as every lookup lower-cases the name ({0} = UTC
        // stamp MMdd-HHmmss).
        public const string szBatchNameFormat = "batch-{0}";
        public const string szBatchNameTemp = "Batch = {0}";

        // {0} = name, {1} = move option id, {2} = endpoint id, {3} = target database,
        // {4} = move parameters, {5} = mailbox count.
        public const string szCreateBatch = "INSERT INTO BatchTable (batch_name, move_option_id, endpoint_id, target_database, move_parameters, totalcnt, status, syncedcnt, finalizedcnt, failedcnt) VALUES ('{0}', {1}, {2}, '{3}', '{4}', {5}, 'New', 0, 0, 0);";
        public const string szGetLastInsertRowId = "SELECT last_insert_rowid();";

        // Column aliases of szGetAllBatches, read back by the same names.
        public const string szAliasBatchId = "BatchId";
        public const string szAliasBatchName = "BatchName";
        public const string szAliasBatchStatus = "BatchStatus";
        public const string szAliasEndpoint = "Endpoint";
        public const string szAliasTotalMailboxCount = "TotalMailboxCount";
        public const string szAliasSynced = "Synced";
        public const string szAliasFinalized = "Finalized";
        public const string szAliasFailed = "Failed";

        // {0} = domain name.
        public const string szGetBatchCountByDomain = "SELECT COUNT(*) FROM BatchTable WHERE id IN (SELECT batchId FROM BatchList WHERE domainName = '{0}');";
        public const string szGetAllBatches = "SELECT id AS " + szAliasBatchId + ", batch_name AS " + szAliasBatchName + ", status AS " + szAliasBatchStatus + ", endpoint_id AS " + szAliasEndpoint + ", totalcnt AS " + szAliasTotalMailboxCount + ", syncedcnt AS " + szAliasSynced + ", finalizedcnt AS " + szAliasFinalized + ", failedcnt AS " + szAliasFailed + " FROM BatchTable WHERE id IN (SELECT batchId FROM BatchList WHERE domainName = '{0}') ORDER BY id;";
    }
}
