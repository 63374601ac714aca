/*
 * Runs SyncJob.DoSync and Service1 against the HKLM key SyncJob.APPREG, which each test writes or
 * removes first. Results are observed as new files in the event-log folder: a test lists the files
 * before it acts and afterwards reads only the files added. DoSync runs are counted by the
 * "[#170]" marker that a run without settings writes. The last test drives, by hand, the library
 * calls behind the licence check against JSON organisation files and a seeded store.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using MbxMigLib;
using MbxMigService;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MbxMig.Tests
{
    /// <summary>
    /// The service as its host drives it and DoSync as its timer runs it, with HKLM and the event
    /// log kept in the folders that tests/run.sh names (MONO_REGISTRY_PATH, MONO_EVENTLOG_TYPE).
    /// </summary>
    public class ServiceTests
    {
        private static string[] EventLogFiles()
        {
            // The variable's value begins with "local:" followed by a folder. Stripping the prefix
            // and adding the log's subfolder gives the folder that holds one file per entry.
            string dir = Path.Combine(Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length), "EffluxMigratorLogs");
            // Before the first entry is written the folder may not exist, and an empty list is
            // returned then.
            return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
        }

        private static string[] NewEventLogEntries(string[] before)
        {
            // Except compares paths, so only files added since the snapshot count. Their text is
            // what the asserts search.
            return EventLogFiles().Except(before).Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public void DoSync_LoadsTheSettings_ThenStopsAtTheLicenceRefusal()
        {
            string database = Store.Create(
                "INSERT INTO tbl_AcceptedDomains(szAcceptedDomain, szRootOU) VALUES ('example.test', 'OU=Sales,DC=example,DC=test')",
                "INSERT INTO tbl_AcceptedDomains(szAcceptedDomain, szRootOU) VALUES ('example.org', 'OU=Staff,DC=example,DC=org')");
            // Passing false makes the delete a no-op when the key is missing, so each test starts
            // without leftover settings.
            Registry.LocalMachine.DeleteSubKeyTree(SyncJob.APPREG, false);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SyncJob.APPREG))
            {
                // GUID is written empty here; the assert below expects DoSync to replace it with a
                // parsable one.
                foreach (string name in new[] { "ReleaseDate", "GUID", "LogType", "SourceDC", "SourceExchange", "SourceHostName", "SourceDomain", "TargetDC", "TargetExchange", "TargetPES", "TargetADMTexe", "TargetDomain" })
                    key.SetValue(name, "");
                foreach (string name in new[] { "SourceDCadmin", "SourceExchangeAdmin", "TargetDCadmin", "TargetExchangeAdmin" })
                {
                    key.SetValue(name, name + "@example.test");
                    // Each password is encrypted with its own admin name as the key, the pairing
                    // that CryptoHelper.Decrypt needs.
                    key.SetValue(name + "Pwd", CryptoHelper.Encrypt("Pwd-" + name, name + "@example.test"));
                }
                key.SetValue("SourceCredentialsSame", 0);
                key.SetValue("TargetCredentialsSame", 0);
                key.SetValue("LogPath", Path.GetTempPath());
                // InstallationPath holds the database file from Store.Create, which lists the two
                // accepted domains.
                key.SetValue("InstallationPath", database);
                key.SetValue("SourceSMTP", "example.org");
            }
            string[] before = EventLogFiles();
            SyncJob syncJob = new SyncJob();

            // DoSync is called directly with a null state, as a timer callback would call it, and
            // it runs once on this thread.
            syncJob.DoSync(null);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SyncJob.APPREG))
            {
                // A run that loads the settings writes a fresh GUID and sets ULVer to 0 before the
                // refusal entry is logged.
                Assert.True(Guid.TryParse((string)key.GetValue("GUID"), out _));
                Assert.Equal(0, key.GetValue("ULVer"));
            }
            // The refusal entry ends this run, so no later step is reached.
            Assert.Contains(NewEventLogEntries(before), entry => entry.Contains("Soft lock synchronization"));
        }

        [Fact]
        public void DoSync_WithoutSettings_WritesTheLoadFailure()
        {
            Registry.LocalMachine.DeleteSubKeyTree(SyncJob.APPREG, false);
            string[] before = EventLogFiles();

            new SyncJob().DoSync(null);

            // With the key removed, the load fails and writes an entry carrying the "[#170]"
            // marker.
            Assert.Contains(NewEventLogEntries(before), entry => entry.Contains("[#170]"));
        }

        // What mono-service does: OnStart when it starts the service, OnPause on USR1 and
        // OnContinue on USR2 when the service can pause and continue, OnStop on TERM when it can stop.
        private static void Host(Service1 service, string handler, bool allowed, params object[] args)
        {
            // The handlers are non-public, so they are found by reflection. When the service's
            // flag refuses the action, nothing is called, just as a host would ignore the signal.
            if (allowed)
                typeof(Service1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, args);
        }

        [Fact]
        public void Service_RunsTheSyncOnItsTimer_UntilPaused_AgainWhenContinued_NotAfterStop()
        {
            // Without settings each run writes the load failure, so those entries count the runs.
            Registry.LocalMachine.DeleteSubKeyTree(SyncJob.APPREG, false);
            // These values are written under the parent key before Service1 is created, so every
            // run of this test sees the same zeros.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Efflux"))
            {
                key.SetValue("SyncPriority", 0);
                key.SetValue("SyncTime", 0);
            }
            string[] before = EventLogFiles();
            // The count is taken afresh on each call, over entries newer than the snapshot.
            Func<int> runs = () => NewEventLogEntries(before).Count(entry => entry.Contains("[#170]"));

            using (Service1 service = new Service1())
            {
                // The string array is wrapped in an object array so that Invoke passes it as
                // OnStart's single argument.
                Host(service, "OnStart", true, new object[] { new string[0] });
                Thread.Sleep(1800);
                // Within 1.8 s of starting, one run has written its entry.
                Assert.Equal(1, runs());
                Host(service, "OnPause", service.CanPauseAndContinue);
                Thread.Sleep(2800);
                // After OnPause one more run still happens within 2.8 s, so pausing does not
                // cancel the run already set.
                Assert.Equal(2, runs());
                Host(service, "OnContinue", service.CanPauseAndContinue);
                Thread.Sleep(1800);
                // OnContinue schedules runs again, and a third appears.
                Assert.Equal(3, runs());
                // Stopped while paused, the run that pausing leaves is not made.
                Host(service, "OnPause", service.CanPauseAndContinue);
                // Here OnStop follows a pause at once, and the count below shows that the run left
                // by pausing never happens.
                Host(service, "OnStop", service.CanStop);
                Thread.Sleep(1800);
                Assert.Equal(3, runs());
            }
        }

        /// <summary>
        /// When an organisation is given, it is written first. The file is always read back, so the
        /// same helper both writes and reads.
        /// </summary>
        private static JObject Organisation(string exchange, string server, JObject organisation = null)
        {
            string file = Path.Combine(exchange, server + ".json");
            if (organisation != null)
                File.WriteAllText(file, organisation.ToString());
            return JObject.Parse(File.ReadAllText(file));
        }

        private static JObject Recipient(string alias, string ou)
        {
            // Identity is a distinguished name that contains the OU, and OrganizationalUnit
            // repeats the OU. Filtering by OU can therefore keep anna and bob ("Sales") and drop
            // dora ("Staff").
            return new JObject { ["Identity"] = "CN=" + alias + ",OU=" + ou + ",DC=example,DC=test", ["DisplayName"] = alias, ["Alias"] = alias, ["PrimarySmtpAddress"] = alias + "@example.test", ["OrganizationalUnit"] = ou };
        }

        [Fact]
        public void SyncSteps_ImportTheDomainsMoveRequests_AndMailEnableUsersOnTheTarget()
        {
            // The steps behind the licence check, through the library members DoSync calls.
            string exchange = Path.Combine(Path.GetTempPath(), "mbxmig-exchange-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(exchange);
            Environment.SetEnvironmentVariable("MBXMIG_EXCHANGE_DIR", exchange);
            // carl exists as a mail user only on the source; the target's MailUser array starts
            // empty.
            Organisation(exchange, "source.example.test", new JObject
            {
                ["Credential"] = new JObject { ["UserName"] = "admin@source.example.test", ["Password"] = "SourcePwd1" },
                ["MailUser"] = new JArray(Recipient("carl", "Sales"))
            });
            Organisation(exchange, "target.example.test", new JObject
            {
                ["Credential"] = new JObject { ["UserName"] = "admin@target.example.test", ["Password"] = "TargetPwd1" },
                ["MailUser"] = new JArray(),
                ["MoveRequest"] = new JArray(Recipient("anna", "Sales"), Recipient("bob", "Sales"), Recipient("dora", "Staff"))
            });
            RegistryValues settings = new RegistryValues
            {
                SourceExchange = "source.example.test", SourceExchangeAdmin = "admin@source.example.test", SourceExchangeAdminPwd = "SourcePwd1",
                TargetExchange = "target.example.test", TargetExchangeAdmin = "admin@target.example.test", TargetExchangeAdminPwd = "TargetPwd1",
                LogType = "ERROR", LogPath = Path.GetTempPath()
            };
            // The store already holds anna with mailboxState 4. The filter below therefore drops
            // her and keeps only bob.
            SQLite store = new SQLite(Store.Create("INSERT INTO tbl_migrationData(id, domainName, mailboxName, mailboxState, systemStatus, batchId) VALUES (1, 'example.test', 'anna@example.test', 4, 1, 1)"), "ERROR", Path.GetTempPath());

            // 1. The move requests of the domain's root OU on the target, less those the store holds.
            List<MailboxItem> mailboxes = new List<MailboxItem>();
            // The Sales filter returns anna and bob from the target's three move requests.
            Assert.True(new MbxMigOperations(settings).GetAllMoveMailboxes(settings.TargetExchange, settings.TargetExchangeAdmin, settings.TargetExchangeAdminPwd, "example.test", "Sales", ref mailboxes, false));
            // Each address is looked up in the store with state 4: anna has a row and is dropped,
            // while bob has none and is kept, giving just bob.
            Assert.Equal(new[] { "bob@example.test" }, mailboxes.Select(m => m.Mailbox).Where(mailbox =>
            {
                int total = 0, prepared = 0, inProgress = 0, queued = 0, completed = 0;
                List<MailboxItem> recorded = new List<MailboxItem>();
                store.GetAllMoveMailboxes("example.test", mailbox, 4, ref total, ref prepared, ref inProgress, ref queued, ref completed, ref recorded, "");
                return recorded.Count == 0;
            }));
            // The store is closed before the mail-user steps, which do not use it.
            store.Close();

            // 3. A mailbox's mail-user steps on the pass's target object, its first connection.
            MbxMigOperations target = new MbxMigOperations(settings);
            // carl is not a mail user on the target yet, even though the source lists him.
            Assert.False(target.MailUserExists("example.test", "carl@example.test", false, false));
            // Enabling carl writes a new MailUser entry into the target's file.
            Assert.True(target.EnableMailUser("example.test", "carl@example.test"));
            // The target now has exactly one mail user, with carl's address.
            Assert.Equal("carl@example.test", (string)Assert.Single(Organisation(exchange, "target.example.test")["MailUser"])["PrimarySmtpAddress"]);
            // The source file is left with its single original entry.
            Assert.Single(Organisation(exchange, "source.example.test")["MailUser"]);
            Directory.Delete(exchange, true);
        }
    }
}
