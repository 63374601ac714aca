/*
 * Tests the SQLite store, the file logger and CryptoHelper directly, with no service or forms.
 * Store.Create returns a new database file seeded with the SQL statements it is given, and SQLite
 * opens that file with a log level and log folder. The logging test writes to its own temporary
 * file and deletes it after reading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MbxMigLib;
using Xunit;

namespace MbxMig.Tests
{
    public class LibraryTests
    {
        [Fact]
        public void Store_KeepsAcceptedDomainsMailboxJobsAndBatches()
        {
            // The MoveOption lookup's short value '3' is what a batch created with the long name
            // "standard" must later store as its move_option_id.
            string file = Store.Create("INSERT INTO tbl_AcceptedDomains(szAcceptedDomain, szRootOU) VALUES ('example.test', 'OU=Sales,DC=example,DC=test')",
                "INSERT INTO tbl_Lookups(szType, szLongName, szLookupShort) VALUES ('MoveOption', 'standard', '3')");
            SQLite store = new SQLite(file, "ERROR", Path.GetTempPath());

            AcceptedDomainItem domain = Assert.Single(store.GetAllAcceptedDomains());
            Assert.Equal("example.test", domain.AcceptedDomain);
            Assert.Equal("OU=Sales,DC=example,DC=test", domain.RootOU);

            // A mailbox's first job is created on first read, then kept with its status and tag.
            JobItem job = store.GetMailboxJob("Anna@example.test", "example.test");
            Assert.Equal(MailboxJob.CheckMailboxExistenceOnSource, job.CurrentJob);
            Assert.Equal(_JobStatus.NotRunning, job.JobStatus);
            // The arguments after the domain are the new status, a detail text, and the tag that
            // GetMailboxJobTagDetail returns.
            Assert.True(store.UpdateMailboxJob("anna@example.test", "example.test", _JobStatus.Running, "checking", "OU=Sales"));
            job = store.GetMailboxJob("anna@example.test", "example.test");
            Assert.Equal(_JobStatus.Running, job.JobStatus);
            Assert.Equal("OU=Sales", store.GetMailboxJobTagDetail("anna@example.test", "example.test"));

            // CreateBatch returns the new batch's id, which is positive.
            int firstBatch = store.CreateBatch("example.test", "standard", 1, "DB01");
            Assert.True(firstBatch > 0);
            // The second batch gets the next id, so ids are handed out in sequence.
            Assert.Equal(firstBatch + 1, store.CreateBatch("example.test", "standard", 2, "DB02"));
            // A batch keeps the id of its move option.
            Assert.Equal(3L, MoveDialogTests.Scalar(file, "SELECT move_option_id FROM BatchTable WHERE id = " + firstBatch));
            store.Close();
        }

        [Fact]
        public void Store_ListsMigrationRowsAndKeepsTheirMoveSettings()
        {
            // The seeded row has mailboxState 3 and targetDatabase DB01. The asserts below read
            // the state as Queued and see DB02 in place of DB01.
            SQLite store = new SQLite(Store.Create(
                "INSERT INTO tbl_migrationData(id, domainName, mailboxName, samAccountName, displayName, mailboxState, systemStatus, batchId, batchName, targetDatabase) " +
                "VALUES (1, 'example.test', 'anna@example.test', 'anna', 'Anna', 3, 1, 7, 'batch-1', 'DB01')"), "ERROR", Path.GetTempPath());

            // The row is addressed with different case from the seeded name, as in the test above,
            // and the update still succeeds.
            Assert.True(store.SetMailboxMoveParameters("Anna@example.test", "example.test", "{\"BadItemLimit\":\"10\"}"));
            Assert.True(store.SetMailboxMoveDatabase("anna@example.test", "example.test", "DB02"));

            int total = 0, prepared = 0, inProgress = 0, queued = 0, completed = 0;
            List<MailboxItem> mailboxes = new List<MailboxItem>();
            // With an empty mailbox name and 0, the domain's only row is listed. The counters are
            // passed by ref and filled as well.
            Assert.True(store.GetAllMoveMailboxes("example.test", "", 0, ref total, ref prepared, ref inProgress, ref queued, ref completed, ref mailboxes));
            MailboxItem mailbox = Assert.Single(mailboxes);
            Assert.Equal("anna@example.test", mailbox.Mailbox);
            Assert.Equal("anna", mailbox.SAMaccountName);
            Assert.Equal("example.test", mailbox.AcceptedDomain);
            Assert.Equal(_MoveStatus.Queued, mailbox.MoveStatus);
            Assert.Equal(7, mailbox.BatchId);
            // SetMailboxMoveDatabase replaced the seeded DB01, and MailboxDatabase reports the
            // replacement.
            Assert.Equal("DB02", mailbox.MailboxDatabase);
            // The JSON text is stored and returned unchanged.
            Assert.Equal("{\"BadItemLimit\":\"10\"}", store.GetMoveParameters("anna@example.test", "example.test"));
            store.Close();
        }

        [Fact]
        public void Logging_WritesTheHeaderAndFiltersByLevel()
        {
            // The Guid makes the file name unique, so the header check below starts from a file
            // that does not exist yet.
            string file = Path.Combine(Path.GetTempPath(), "mbxmig-log-" + Guid.NewGuid().ToString("N") + ".log");
            Logging errorsOnly = new Logging(file, Logging.logType.Error);
            errorsOnly.Log(Logging.actType.DatabaseOps, "AddMailbox", "anna@example.test", Logging.resType.Error, "locked");
            // At the Error level this success entry is dropped, which is why only three lines are
            // expected.
            errorsOnly.Log(Logging.actType.DatabaseOps, "AddMailbox", "bob@example.test", Logging.resType.Success);
            errorsOnly.Close();

            // A second logger appends to the same file without repeating the header.
            Logging complete = new Logging(file, Logging.logType.Complete);
            complete.Log(Logging.actType.LicensingOps, "CheckLicenseKey", "carl@example.test", Logging.resType.Success);
            complete.Close();

            string[] lines = File.ReadAllLines(file);
            File.Delete(file);
            // The three lines are the header, anna's error, and carl's success from the Complete
            // logger; bob's entry is absent.
            Assert.Equal(3, lines.Length);
            Assert.Equal(Strings.logHeader, lines[0]);
            Assert.Contains("anna@example.test", lines[1]);
            // The message passed last ends the line.
            Assert.EndsWith("locked", lines[1]);
            Assert.Contains("carl@example.test", lines[2]);
        }

        [Fact]
        public void CryptoHelper_DecryptsOnlyWithTheKeyItWasEncryptedWith()
        {
            // The key is the admin's user name, as the service tests also use when they store
            // passwords.
            string encrypted = CryptoHelper.Encrypt("P@ssw0rd", "admin@example.test");

            Assert.NotEqual("P@ssw0rd", encrypted);
            Assert.Equal("P@ssw0rd", CryptoHelper.Decrypt(encrypted, "admin@example.test"));
            // ThrowsAny accepts any exception type, so the test does not depend on which error a
            // wrong key produces.
            Assert.ThrowsAny<Exception>(() => CryptoHelper.Decrypt(encrypted, "other@example.test"));
        }
    }
}
