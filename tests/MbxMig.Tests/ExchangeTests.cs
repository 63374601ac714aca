/*
 * Tests MbxMigOperations against JSON organisation files, one per server name, kept in a temporary
 * folder that MBXMIG_EXCHANGE_DIR points to. The constructor writes a target organisation holding
 * mailbox anna and one Sales move request for bob, and a source organisation holding carl and no
 * move requests. Each holds the credential a connection must present. A test may rewrite a file
 * before its calls and reads a file back to see what a call wrote. xUnit builds a new instance for
 * each test, so every test starts from these same two files, and Dispose removes them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using MbxMigLib;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MbxMig.Tests
{
    /// <summary>
    /// Exchange operations of MbxMigOperations, answered by the Exchange stand-in from an
    /// organisation file that each test writes.
    /// </summary>
    public class ExchangeTests : IDisposable
    {
        /// <summary>
        /// A Guid in "N" format is 32 hex digits with no hyphens, so every instance gets its own
        /// folder and no test sees another's files.
        /// </summary>
        private readonly string exchangeDir = Path.Combine(Path.GetTempPath(), "mbxmig-exchange-" + Guid.NewGuid().ToString("N"));

        public ExchangeTests()
        {
            Directory.CreateDirectory(exchangeDir);
            // This sets the variable for the whole process. Each constructor overwrites it, so the
            // operations built in a test read this instance's folder.
            Environment.SetEnvironmentVariable("MBXMIG_EXCHANGE_DIR", exchangeDir);
            // The Credential's user name and password match what Settings passes by default.
            // Changing TargetExchangeAdminPwd is therefore enough to make only the target
            // connection fail.
            WriteOrganisation("target.example.test", new JObject
            {
                ["Credential"] = new JObject { ["UserName"] = "admin@target.example.test", ["Password"] = "TargetPwd1" },
                ["Mailbox"] = new JArray(Recipient("anna", "anna@target.example.test")),
                ["MoveRequest"] = new JArray(new JObject
                {
                    ["Identity"] = "CN=bob,OU=Sales,DC=example,DC=test",
                    ["DisplayName"] = "Bob",
                    ["Alias"] = "bob",
                    ["PrimarySmtpAddress"] = "bob@example.test",
                    ["OrganizationalUnit"] = "Sales"
                })
            });
            // The empty MoveRequest array lets MoveMailboxEx_CreatesTheMoveRequestOnTheSource
            // assert that there is exactly one request afterwards.
            WriteOrganisation("source.example.test", new JObject
            {
                ["Credential"] = new JObject { ["UserName"] = "admin@source.example.test", ["Password"] = "SourcePwd1" },
                ["Mailbox"] = new JArray(Recipient("carl", "carl@example.test")),
                ["MoveRequest"] = new JArray()
            });
        }

        public void Dispose()
        {
            Directory.Delete(exchangeDir, true);
        }

        /// <summary>
        /// Identity is the bare alias here, unlike the Identity that MoveRequest holds, which is a
        /// distinguished name.
        /// </summary>
        private static JObject Recipient(string alias, string smtp)
        {
            return new JObject { ["Identity"] = alias, ["Name"] = alias, ["Alias"] = alias, ["PrimarySmtpAddress"] = smtp };
        }

        /// <summary>
        /// The file name is the server name plus ".json", which is how a server name passed to the
        /// operations picks its organisation.
        /// </summary>
        private void WriteOrganisation(string server, JObject organisation)
        {
            File.WriteAllText(Path.Combine(exchangeDir, server + ".json"), organisation.ToString());
        }

        private JObject ReadOrganisation(string server)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(exchangeDir, server + ".json")));
        }

        /// <summary>
        /// Only the target password can be varied, so every other credential stays correct in the
        /// failure tests.
        /// </summary>
        private static RegistryValues Settings(string targetPassword = "TargetPwd1")
        {
            return new RegistryValues
            {
                SourceExchange = "source.example.test",
                SourceExchangeAdmin = "admin@source.example.test",
                SourceExchangeAdminPwd = "SourcePwd1",
                TargetExchange = "target.example.test",
                TargetExchangeAdmin = "admin@target.example.test",
                TargetExchangeAdminPwd = targetPassword,
                TargetDC = "dc.target.example.test",
                LogType = "ERROR",
                LogPath = Path.GetTempPath()
            };
        }

        [Fact]
        public void MailboxExists_AnswersFromTheTargetOrganisation()
        {
            // anna is the one entry in the target's Mailbox array, so her address is found and an
            // unknown address is not.
            Assert.True(new MbxMigOperations(Settings()).MailboxExists("anna@target.example.test", "example.test", false));
            Assert.False(new MbxMigOperations(Settings()).MailboxExists("nobody@target.example.test", "example.test", false));
        }

        [Fact]
        public void MailboxExists_WrongCredential_FailsToConnect()
        {
            // With the target password wrong, the connection is refused and MailboxExists returns
            // false rather than throwing.
            MbxMigOperations operations = new MbxMigOperations(Settings("wrong"));

            Assert.False(operations.MailboxExists("anna@target.example.test", "example.test", false));
            // The error kept by the operations object names the server it could not reach.
            Assert.Contains("target.example.test", operations.GetError());
        }

        // The source screen's checks, made as Source.CheckPreRequisites makes them: an endpoint that
        // names its remote server passes; a failed sign-in is reported with its own error.
        [Fact]
        public void SourceChecks_PassAnEndpointWithItsServer_AndReportAFailedSignIn()
        {
            // An endpoint with a RemoteServer is added to the target file before the check, and
            // the check reads it back from there.
            JObject target = ReadOrganisation("target.example.test");
            target["MigrationEndpoint"] = new JArray(new JObject { ["Identity"] = "Hybrid", ["RemoteServer"] = "mail.example.test" });
            WriteOrganisation("target.example.test", target);
            Assert.True(new MbxMigOperations("target.example.test", "admin@target.example.test", "TargetPwd1", "ERROR", Path.GetTempPath()).CheckSourceExchangePreReqMRSProxy());

            // The same server is given with the wrong password, so the call fails at sign-in and
            // not for lack of databases.
            MbxMigOperations operations = new MbxMigOperations("target.example.test", "admin@target.example.test", "wrong", "ERROR", Path.GetTempPath());
            int count = 0;
            List<DatabaseItem> databases = new List<DatabaseItem>();
            Assert.False(operations.GetAllMailboxDatabases(ref count, ref databases));
            Assert.Contains("target.example.test", operations.GetError());
        }

        [Fact]
        public void GetAllMoveMailboxes_ReadsTheMoveRequestsOfTheOrganisationalUnit()
        {
            List<MailboxItem> mailboxes = new List<MailboxItem>();

            // Only bob's request lies in the Sales OU, so exactly one mailbox comes back.
            Assert.True(new MbxMigOperations(Settings()).GetAllMoveMailboxes("target.example.test", "admin@target.example.test", "TargetPwd1", "example.test", "Sales", ref mailboxes));

            // Assert.Single returns the one element, so its fields can be checked.
            MailboxItem mailbox = Assert.Single(mailboxes);
            Assert.Equal("bob@example.test", mailbox.Mailbox);
            // SAMaccountName is taken from the request's Alias, and DisplayName from DisplayName.
            Assert.Equal("bob", mailbox.SAMaccountName);
            Assert.Equal("Bob", mailbox.DisplayName);
        }

        [Fact]
        public void MoveMailboxEx_CreatesTheMoveRequestOnTheSource()
        {
            // Although the target server is passed, the request must appear in the source file.
            // That is why the source organisation starts with an empty MoveRequest array.
            Assert.True(new MbxMigOperations(Settings()).MoveMailboxEx("carl@example.test", "example.test", "DB01", "target.example.test", "gc.example.test", "dc.example.test", null, false, false, false));

            // The request keeps the mailbox address as its Identity and the database name passed
            // in as TargetDatabase.
            JToken request = Assert.Single(ReadOrganisation("source.example.test")["MoveRequest"]);
            Assert.Equal("carl@example.test", (string)request["Identity"]);
            Assert.Equal("DB01", (string)request["TargetDatabase"]);
        }
    }
}
