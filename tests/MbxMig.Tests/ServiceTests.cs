using System;
using System.IO;
using System.Linq;
using MbxMigLib;
using MbxMigService;
using Microsoft.Win32;
using Xunit;

namespace MbxMig.Tests
{
    /// <summary>
    /// DoSync as the service's timer runs it, with HKLM and the event log kept in the folders that
    /// tests/run.sh names (MONO_REGISTRY_PATH, MONO_EVENTLOG_TYPE).
    /// </summary>
    public class ServiceTests
    {
        private static string[] EventLogFiles()
        {
            string dir = Path.Combine(Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE").Substring("local:".Length), "EffluxMigratorLogs");
            return Directory.Exists(dir) ? Directory.GetFiles(dir) : new string[0];
        }

        private static string[] NewEventLogEntries(string[] before)
        {
            return EventLogFiles().Except(before).Select(File.ReadAllText).ToArray();
        }

        [Fact]
        public void DoSync_LoadsTheSettings_ThenStopsAtTheLicenceRefusal()
        {
            string database = Store.Create(
                "INSERT INTO tbl_AcceptedDomains(szAcceptedDomain, szRootOU) VALUES ('example.test', 'OU=Sales,DC=example,DC=test')",
                "INSERT INTO tbl_AcceptedDomains(szAcceptedDomain, szRootOU) VALUES ('example.org', 'OU=Staff,DC=example,DC=org')");
            Registry.LocalMachine.DeleteSubKeyTree(SyncJob.APPREG, false);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SyncJob.APPREG))
            {
                foreach (string name in new[] { "ReleaseDate", "GUID", "LogType", "SourceDC", "SourceExchange", "SourceHostName", "SourceDomain", "TargetDC", "TargetExchange", "TargetPES", "TargetADMTexe", "TargetDomain" })
                    key.SetValue(name, "");
                foreach (string name in new[] { "SourceDCadmin", "SourceExchangeAdmin", "TargetDCadmin", "TargetExchangeAdmin" })
                {
                    key.SetValue(name, name + "@example.test");
                    key.SetValue(name + "Pwd", CryptoHelper.Encrypt("Pwd-" + name, name + "@example.test"));
                }
                key.SetValue("SourceCredentialsSame", 0);
                key.SetValue("TargetCredentialsSame", 0);
                key.SetValue("LogPath", Path.GetTempPath());
                key.SetValue("InstallationPath", database);
            }
            string[] before = EventLogFiles();

            new SyncJob().DoSync(null);

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SyncJob.APPREG))
            {
                Assert.True(Guid.TryParse((string)key.GetValue("GUID"), out _));
                Assert.Equal(0, key.GetValue("ULVer"));
            }
            Assert.Contains(NewEventLogEntries(before), entry => entry.Contains("Soft lock synchronization"));
        }

        [Fact]
        public void DoSync_WithoutSettings_WritesTheLoadFailure()
        {
            Registry.LocalMachine.DeleteSubKeyTree(SyncJob.APPREG, false);
            string[] before = EventLogFiles();

            new SyncJob().DoSync(null);

            Assert.Contains(NewEventLogEntries(before), entry => entry.Contains("[#170]"));
        }
    }
}
