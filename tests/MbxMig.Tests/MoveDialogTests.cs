/*
 * For each test, xUnit creates a new instance of this class. The constructor writes a source and a
 * target organisation as JSON into a new directory, points MBXMIG_EXCHANGE_DIR at it, fills a
 * settings object with both servers and their admins, and creates a store. Dispose deletes the
 * directory and the store. Tests build Form3 or MbxMigOperations directly on those settings, call
 * private handlers through reflection, and check the JSON files or the store afterwards. Scalar is
 * internal because MigrationManagerTests also uses it.
 */
using System;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MbxMigConf;
using MbxMigLib;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MbxMig.Tests
{
    /// <summary>
    /// The move dialog (Form3) as the migration manager's RunMigration and RunDirectorySetup
    /// create it, against the Exchange stand-in (a source and a target organisation) and a new store.
    /// </summary>
    public class MoveDialogTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each test instance's files apart.
        /// </summary>
        private readonly string exchangeDir = Path.Combine(Path.GetTempPath(), "mbxmig-move-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Shared by every Form3 and MbxMigOperations a test creates; tests change TargetServerType
        /// or MigrationGroup on it before use.
        /// </summary>
        private readonly RegistryValues settings = new RegistryValues();

        public MoveDialogTests()
        {
            Directory.CreateDirectory(exchangeDir);
            Environment.SetEnvironmentVariable("MBXMIG_EXCHANGE_DIR", exchangeDir);
            // The source holds anna and bob, each with one explicit, non-inherited FullAccess
            // permission.
            Write("source.example.test", new JObject
            {
                ["Credential"] = new JObject { ["UserName"] = "admin@example.test", ["Password"] = "SourcePwd1" },
                ["Mailbox"] = new JArray(Recipient("anna"), Recipient("bob")),
                ["MailboxPermission"] = new JArray(Permission("anna"), Permission("bob"))
            });
            // DB01 is mounted and DB02 is not. Anna already has a User and a MailUser in the
            // target and bob has neither, which is why their move steps differ.
            Write("target.example.test", new JObject
            {
                ["Credential"] = new JObject { ["UserName"] = "admin@target.example.test", ["Password"] = "TargetPwd1" },
                ["MailboxDatabase"] = new JArray(
                    new JObject { ["Name"] = "DB01", ["DatabaseSize"] = "120 GB (128,849,018,880 bytes)", ["Mounted"] = true },
                    new JObject { ["Name"] = "DB02", ["DatabaseSize"] = "2 GB (2,147,483,648 bytes)", ["Mounted"] = false }),
                ["User"] = new JArray(Recipient("anna")),
                ["MailUser"] = new JArray(Recipient("anna")),
                ["MoveRequest"] = new JArray()
            });
            // These user names and passwords match the Credential blocks written above.
            settings.SourceExchange = "source.example.test";
            settings.SourceExchangeAdmin = "admin@example.test";
            settings.SourceExchangeAdminPwd = "SourcePwd1";
            settings.TargetExchange = "target.example.test";
            settings.TargetExchangeAdmin = "admin@target.example.test";
            settings.TargetExchangeAdminPwd = "TargetPwd1";
            // Store.Create returns the store's path; the MoveStatus row with id 4 is what the
            // cloud move test later finds as moveStatus = 4.
            settings.InstallationPath = Store.Create("INSERT INTO MoveStatus (id, status) VALUES (4, 'Started')");
        }

        public void Dispose()
        {
            Directory.Delete(exchangeDir, true);
            File.Delete(settings.InstallationPath);
        }

        private static JObject Recipient(string alias) =>
            new JObject { ["Identity"] = alias, ["Name"] = alias, ["Alias"] = alias, ["UserPrincipalName"] = alias + "@example.test" };

        private static JObject Permission(string alias) =>
            new JObject { ["Identity"] = alias, ["User"] = "EXAMPLE\\carl", ["AccessRights"] = "FullAccess", ["IsInherited"] = false };

        /// <summary>
        /// Read and Write both name the file after the server plus ".json", the same naming as the
        /// TargetExchange and SourceExchange values.
        /// </summary>
        private void Write(string server, JObject organisation) => File.WriteAllText(Path.Combine(exchangeDir, server + ".json"), organisation.ToString());

        private JObject Read(string server) => JObject.Parse(File.ReadAllText(Path.Combine(exchangeDir, server + ".json")));

        // As Form1.DomainListAndSetup creates it: the selected domain, the Exchange host, access token and tenant.
        private Form3 Open(bool directorySetup) => new Form3(settings, "example.test", "example.test", "", "", directorySetup);

        /// <summary>
        /// Throws InvalidCastException when the field has another type, and NullReferenceException
        /// when no such private field exists.
        /// </summary>
        private static T Field<T>(Form3 form, string name) => (T)typeof(Form3).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        /// <summary>
        /// Passes the form itself as the sender, with empty event arguments.
        /// </summary>
        private static void Call(Form3 form, string name) =>
            typeof(Form3).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, EventArgs.Empty });

        /// <summary>
        /// Opens a new connection for each call and returns the first column of the first row, or
        /// null when there is none; tests also use it for UPDATE, INSERT and DROP statements, where
        /// the result is ignored.
        /// </summary>
        internal static object Scalar(string store, string sql)
        {
            using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + store + ";Version=3;"))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(sql, connection))
                    return command.ExecuteScalar();
            }
        }

        [Fact]
        public void Form3_ListsTheTargetsMountedDatabases_AndTheSourceMailboxesFound()
        {
            using (Form3 form = Open(false))
            {
                ComboBox databases = Field<ComboBox>(form, "cmbTargetDatabase");
                Assert.True(databases.Enabled);
                // DB02 is left out because it is not mounted, and only the part of DB01's size
                // before the bracketed byte count is shown.
                Assert.Equal(new[] { "DB01 (120 GB)" }, databases.Items.Cast<ComboBoxItem>().Select(item => item.Text));

                Field<TextBox>(form, "txtMailbox").Text = "bob";
                Call(form, "LoadMailboxesButton_Click");
                // The search for "bob" lists that mailbox by its user principal name.
                Assert.Equal(new[] { "bob@example.test" }, Field<ListBox>(form, "lstFoundMailboxes").Items.Cast<object>().Select(item => item.ToString()));
            }
        }

        // Starts the move of one mailbox (prepare only) and waits for its worker; returns the form's
        // step list as "step: status" lines.
        private string[] Move(string mailbox)
        {
            using (Form3 form = Open(false))
            {
                form.Show();
                Field<TextBox>(form, "txtMailbox").Text = mailbox;
                // Prepare is on and start move is off, so the worker only prepares the mailbox.
                Field<CheckBox>(form, "chkPrepareOption").Checked = true;
                Field<CheckBox>(form, "chkStartMoveOption").Checked = false;
                Call(form, "btnStart_Click");
                // Runs the message loop until the worker thread ends, then reads the steps it left
                // in the list.
                for (Thread worker = Field<Thread>(form, "moveThread"); worker.IsAlive; Thread.Sleep(20))
                    Application.DoEvents();
                // Column 1 holds the step name and column 2 its status.
                return Field<ListView>(form, "lvMoveSteps").Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text + ": " + item.SubItems[2].Text).ToArray();
            }
        }

        [Fact]
        public void MoveToCloud_RunsItsStepsOnBothOrganisations_UpToTheirIntendedEnds()
        {
            // TargetServerType 1 is the cloud target.
            settings.TargetServerType = 1;
            // Anna is moved before bob, each with a new Form3, against the same files and store.
            string[] anna = Move("anna"), bob = Move("bob");

            JObject source = Read("source.example.test"), target = Read("target.example.test");
            // Checking mailbox removes the explicit permissions of both.
            Assert.Empty((JArray)source["MailboxPermission"]);
            // anna still had a recipient in the target: it is removed. Her move request is made
            // after the sign-in to the cloud directory; the store holds no domain detail, so the
            // address steps are skipped; the move is stored as started.
            Assert.Equal(new[] { "Checking mailbox: DONE", "Checking target recipient: DONE", "Removing target recipient: DONE", "Fix access: DONE", "Prepare data for move: DONE" }, anna);
            Assert.Empty((JArray)target["MailUser"]);
            // Exactly one move request exists in the target, and it is anna's.
            Assert.Equal("anna", (string)Assert.Single(target["MoveRequest"])["Identity"]);
            Assert.Equal("anna", Scalar(settings.InstallationPath, "SELECT emailAddress FROM BatchList WHERE moveStatus = 4 AND domainName = 'example.test'"));
            // bob had none, so his source user is to be marked as moved: that is written through the
            // directory, and there is no directory server here.
            Assert.Equal(new[] { "Checking mailbox: DONE", "Checking target recipient: DONE", "Fix access: DONE", "Prepare data for move: ERROR" }, bob);
        }

        [Fact]
        public void DirectorySetup_StoresTheBatchAndItsMailboxes()
        {
            using (Form3 form = Open(true))
            {
                FillBatch(form);
                Call(form, "okButton_Click");
                // A store that accepts the batch gives OK.
                Assert.Equal(DialogResult.OK, form.DialogResult);
            }
            // The batch name Wave1 is found inside BatchTable's move_parameters, joined to the
            // batch's listed mailbox.
            Assert.Equal("anna@example.test", Scalar(settings.InstallationPath, "SELECT emailAddress FROM BatchList JOIN BatchTable ON BatchTable.id = BatchList.batchId WHERE move_parameters LIKE '%Wave1%'"));
        }

        // A batch the store cannot take is reported, and the dialog stays open.
        [Fact]
        public void DirectorySetup_ABatchTheStoreRefuses_IsReported()
        {
            // Without BatchTable, storing the batch fails.
            Scalar(settings.InstallationPath, "DROP TABLE BatchTable");
            bool told = false;
            // Polls for any modal box, records that one appeared, and closes it so okButton_Click
            // can return.
            System.Windows.Forms.Timer answer = new System.Windows.Forms.Timer { Interval = 100 };
            answer.Tick += (sender, e) =>
            {
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal);
                if (box == null) return;
                told = true;
                box.Close();
            };
            using (Form3 form = Open(true))
            {
                FillBatch(form);
                answer.Start();
                Call(form, "okButton_Click");
                // Stopped before the assertions, so the timer cannot touch a later test's dialogs.
                answer.Dispose();
                Assert.NotEqual(DialogResult.OK, form.DialogResult);
            }
            Assert.True(told);
        }

        private static void FillBatch(Form3 form)
        {
            Field<TextBox>(form, "txtMailbox").Text = "anna";
            Call(form, "LoadMailboxesButton_Click");
            // Chooses the mailbox found for "anna" as the batch's member.
            Call(form, "MailboxList_ItemChosen");
            // Wave1 goes into the batch name box and "10" into each of the other boxes.
            foreach (string box in new[] { "txtTargetDatabaseOrBatchName", "txtArchiveDatabase", "txtBatchArchiveDatabase", "txtBatchBadItemLimit", "txtBatchLargeItemLimit" })
                Field<TextBox>(form, box).Text = box == "txtTargetDatabaseOrBatchName" ? "Wave1" : "10";
        }
    

        // The single-command steps report a PowerShell error as a failure; a multivalued change
        // keeps the values it does not name.
        [Fact]
        public void ExchangeSteps_ReportErrors_AndAddAnAddressBesideTheOthers()
        {
            JObject source = Read("source.example.test");
            // The source now holds only the group Staff, so adding anna to Movers fails.
            source["DistributionGroup"] = new JArray(new JObject { ["Name"] = "Staff" });
            Write("source.example.test", source);
            MbxMigOperations operations = new MbxMigOperations(settings);
            settings.MigrationGroup = "Movers";
            Assert.False(operations.AddToMigrationGroup("anna", "example.test", ""));
            // The error text names the missing group.
            Assert.Contains("Movers", operations.GetError());

            JObject target = Read("target.example.test");
            // Gives anna an existing uppercase SMTP: address, which marks the primary address.
            target["MailUser"][0]["EmailAddresses"] = new JArray("SMTP:anna@example.test");
            Write("target.example.test", target);
            // Created again after the target file was rewritten.
            operations = new MbxMigOperations(settings);
            Assert.True(operations.AddSmtpAddress("example.test", "anna", "example.org"));
            // The new address is added in lowercase, after the existing primary one, and the
            // existing primary is kept.
            Assert.Equal(new[] { "SMTP:anna@example.test", "smtp:anna@example.org" }, Read("target.example.test")["MailUser"][0]["EmailAddresses"].Select(a => (string)a));
        }

        // Form1.UserCommands's automatic move (MigrationEngine 1) with CheckLicenses: only a licensed target user is moved.
        [Fact]
        public void MoveAutomatic_WithCheckLicenses_MovesOnlyALicensedTargetUser()
        {
            MbxMigOperations operations = new MbxMigOperations(settings);
            // The final true is CheckLicenses; anna's target User has no SKUAssigned, so nothing
            // is moved and no move request is made.
            Assert.False(operations.moveAutomatic("anna", "example.test", "anna", "target.example.test", "", "target.example.test", new MoveParameters(), false, false, true));
            Assert.Empty(Read("target.example.test")["MoveRequest"]);

            JObject target = Read("target.example.test");
            // Marking the target user as licensed lets the same call succeed.
            target["User"][0]["SKUAssigned"] = true;
            Write("target.example.test", target);
            Assert.True(operations.moveAutomatic("anna", "example.test", "anna", "target.example.test", "", "target.example.test", new MoveParameters(), false, false, true));
            Assert.Equal("anna", (string)Assert.Single(Read("target.example.test")["MoveRequest"])["Identity"]);
        }
    }
}
