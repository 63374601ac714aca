-- Schema of EffluxMigrator.sqlite: the tables and columns that the SQL of the SQLite class
-- (MbxMigLib/src/SQLite*.cs, SQLite.RecordUpdates.cs, DBStatements.cs) reads and writes.
-- Setup: sqlite3 <InstallationPath>/EffluxMigrator.sqlite < EffluxMigrator.sql (safe to run again).
-- SQL held behind hidden-string ids (GetString(n)) is not known, so the tables it would use are
-- not here. tbl_migrationData is read as migratorDB.tbl_migrationData: the SQLite constructor
-- attaches this same file under the name migratorDB.

-- SQLite.cs
CREATE TABLE IF NOT EXISTS BatchList (
    id INTEGER,
    emailAddress TEXT,
    mailboxDatabase TEXT,
    moveStatus INTEGER,
    moveParameters TEXT,
    batchId INTEGER,
    domainName TEXT,
    -- AddMailbox does not set it and GetAcceptedDomainStats counts rows where it is 0.
    isComplete INTEGER DEFAULT 0
);

CREATE TABLE IF NOT EXISTS MoveStatus (
    id INTEGER,
    status TEXT
);

-- SQLite.RecordUpdates.cs
CREATE TABLE IF NOT EXISTS MailboxStatus (
    mailbox TEXT,
    sam_account_name TEXT,
    display_name TEXT,
    move_staus TEXT,
    move_status_detail TEXT,
    system_status TEXT
);

CREATE TABLE IF NOT EXISTS DomainUpdateStatus (
    domain_name TEXT,
    has_updated INTEGER
);

-- SQLite.RecordUpdates.cs (UpdateBatch) and DBStatements (CreateBatch, GetAllBatches); id is the batch id
-- that CreateBatch returns (last_insert_rowid).
CREATE TABLE IF NOT EXISTS BatchTable (
    id INTEGER PRIMARY KEY,
    batch_name TEXT,
    status TEXT,
    totalcnt INTEGER,
    syncedcnt INTEGER,
    finalizedcnt INTEGER,
    failedcnt INTEGER,
    move_option_id INTEGER,
    endpoint_id INTEGER,
    target_database TEXT,
    move_parameters TEXT
);

-- SQLite.Lookups.cs
CREATE TABLE IF NOT EXISTS tblMbxQ (
    szBatch TEXT,
    szMailbox TEXT,
    szResult TEXT,
    szStatus TEXT
);

CREATE TABLE IF NOT EXISTS tbl_BatchHistory (
    szBatch TEXT,
    szMailbox TEXT,
    szResult TEXT,
    szEndpoint TEXT
);

CREATE TABLE IF NOT EXISTS tbl_AcceptedDomains (
    szAcceptedDomain TEXT,
    szRootOU TEXT
);

CREATE TABLE IF NOT EXISTS tblMailboxDatabases (
    szMailboxDatabase TEXT,
    szDatabaseSize TEXT,
    bIsMounted INTEGER
);

CREATE TABLE IF NOT EXISTS tblMailboxJobs (
    szMailbox TEXT,
    uiRetryCount INTEGER,
    -- GetMailboxJob inserts a job without these and reads them back with Enum.Parse; a new job
    -- starts as CheckMailboxExistenceOnSource / NotRunning, as GetMailboxJob returns it.
    szJob TEXT DEFAULT 'CheckMailboxExistenceOnSource',
    szJobStatus TEXT DEFAULT 'NotRunning',
    szTag TEXT,
    szComment TEXT
);

CREATE TABLE IF NOT EXISTS tbl_Mailboxes (
    szMailbox TEXT,
    szSourceForestOU TEXT
);

CREATE TABLE IF NOT EXISTS tbl_Lookups (
    szType TEXT,
    szLongName TEXT,
    szLookupShort TEXT,
    szLookupLong TEXT
);

-- SQLite.MoveQueries.cs and DBStatements (per-mailbox and per-batch move settings)
CREATE TABLE IF NOT EXISTS tbl_migrationData (
    id INTEGER,
    domainName TEXT,
    mailboxName TEXT,
    samAccountName TEXT,
    displayName TEXT,
    mailboxState INTEGER,
    systemStatus INTEGER,
    batchId INTEGER,
    batchName TEXT,
    targetDatabase TEXT,
    moveParmId TEXT,
    batchParmId TEXT,
    moveStatusDetail TEXT,
    jobStatus INTEGER,
    runDate TEXT,
    event TEXT
);

-- Lookup rows the SQL reads by name, with the numbers of the enums in MbxMigLib.cs:
-- AddMailbox reads MoveStatus.id by _MoveStatus name; UpdateMailboxJob reads the _JobStatus
-- number from tbl_Lookups. Each is added only when none is there yet.
INSERT INTO MoveStatus (id, status)
    SELECT column1, column2 FROM (VALUES (1, 'Prepared'), (2, 'InProgress'), (3, 'Queued'), (4, 'Completed'), (5, 'New'), (6, 'Failed'), (7, 'Synced'))
    WHERE NOT EXISTS (SELECT 1 FROM MoveStatus);

INSERT INTO tbl_Lookups (szType, szLongName, szLookupShort, szLookupLong)
    SELECT 'JobStatus', column1, column2, column1 FROM (VALUES ('NotRunning', '1'), ('Running', '2'), ('Success', '3'), ('Failure', '4'))
    WHERE NOT EXISTS (SELECT 1 FROM tbl_Lookups WHERE szType = 'JobStatus');
