/*
 * Each test builds a new SQLite store, two JSON organisation files and the registry key
 * Form1.APPREG, shows Parent and clicks File > Open to get its one Form1 child, then drives that
 * form's private controls and handlers through reflection. Modal dialogs the handlers raise are
 * closed by a Windows Forms timer, which still ticks while ShowDialog runs its own message loop,
 * so a test can look at a dialog and end it. Results are checked by reading the JSON files back or
 * by querying the store with MoveDialogTests.Scalar. The static paths below are set by Open and
 * are only valid inside its test callback or after it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Timer = System.Windows.Forms.Timer;
using MbxMigConf;
using MbxMigLib;
using Microsoft.Win32;
using Xunit;

namespace MbxMig.Tests
{
    /// <summary>
    /// The migration manager (Form1) as Parent's File > Open makes it, on the settings the README
    /// lists, a store made from the schema and an Exchange stand-in file for the target server.
    /// </summary>
    public class MigrationManagerTests
    {
        /// <summary>
        /// Stored as both the mailbox's moveParmId and the batch's batchParmId; EditPlan expects
        /// the BadItemLimit of 7 to reach Form7.
        /// </summary>
        private const string Plan = "{\"BadItemLimit\":\"7\",\"LargeItemLimit\":\"3\",\"ArchiveDatabase\":\"\"}";

        /// <summary>
        /// exchangeFile is the target organisation named after TargetExchange, sourceFile the one
        /// named after SourceExchange, and store the SQLite file that is also written as
        /// InstallationPath.
        /// </summary>
        private static string exchangeFile, sourceFile, store;

        // Parent shown, File > Open clicked, the test run on the migration manager; the manager
        // closes before Parent. setting adds to the settings.
        private static void Open(Action<Form1> test, Action<RegistryKey> setting = null)
        {
            // Seeds one accepted domain with one batch, batch1, in Syncing, holding the single
            // mailbox ann. It also adds ann's migration row with Plan as both parameter sets, one
            // mounted database DB01, and the domain marked as updated.
            store = Store.Create(
                "INSERT INTO tbl_AcceptedDomains(szAcceptedDomain, szRootOU) VALUES ('example.test', 'OU=Sales,DC=example,DC=test')",
                "INSERT INTO BatchTable(id, batch_name, status, endpoint_id, totalcnt, syncedcnt, finalizedcnt, failedcnt) VALUES (1, 'batch1', 'Syncing', 0, 1, 0, 0, 0)",
                "INSERT INTO BatchList(id, emailAddress, batchId, domainName) VALUES (1, 'ann@example.test', 1, 'example.test')",
                "INSERT INTO tbl_migrationData(id, domainName, mailboxName, mailboxState, systemStatus, batchId, batchName, targetDatabase, moveParmId, batchParmId, moveStatusDetail) " +
                "VALUES (1, 'example.test', 'ann@example.test', 0, 0, 1, 'batch1', '', '" + Plan + "', '" + Plan + "', '')",
                "INSERT INTO tblMailboxDatabases(szMailboxDatabase, szDatabaseSize, bIsMounted) VALUES ('DB01', '10 GB', 1)",
                "INSERT INTO DomainUpdateStatus(domain_name, has_updated) VALUES ('example.test', 1)");
            // A new directory for each Open, named with a GUID, so no test sees files that another
            // test changed.
            string exchange = Path.Combine(Path.GetTempPath(), "mbxmig-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(exchange);
            // The name is the TargetExchange value set further down plus ".json"; batch1 starts as
            // Syncing, and the StopBatch tests look for it becoming Stopped.
            exchangeFile = Path.Combine(exchange, "ex01.example.test.json");
            // The user name and password here are the ones written to the registry for every admin
            // below.
            File.WriteAllText(exchangeFile, "{\"Credential\": {\"UserName\": \"admin@example.test\", \"Password\": \"S3cret\"}, " +
                                            "\"MigrationBatch\": [{\"Identity\": \"batch1\", \"Status\": \"Syncing\"}], " +
                                            "\"User\": [], \"MailUser\": [], \"MailboxDatabase\": [], \"MoveRequest\": []}");
            // The loop below sets SourceExchange to "SourceExchange.example.test", which gives
            // this file name. Ann's Suspended move request is what the cut-over test expects to
            // become InProgress, and the group Movers is what Account Setup adds her to.
            sourceFile = Path.Combine(exchange, "SourceExchange.example.test.json");
            File.WriteAllText(sourceFile, "{\"Credential\": {\"UserName\": \"admin@example.test\", \"Password\": \"S3cret\"}, " +
                                          "\"Mailbox\": [{\"Identity\": \"ann\", \"UserPrincipalName\": \"ann@example.test\"}], \"MailboxPermission\": [], " +
                                          "\"MoveRequest\": [{\"Identity\": \"ann@example.test\", \"Status\": \"Suspended\"}], " +
                                          "\"DistributionGroup\": [{\"Name\": \"Movers\"}]}");
            // Process-wide, so it also reaches code that runs on the move dialog's worker thread.
            Environment.SetEnvironmentVariable("MBXMIG_EXCHANGE_DIR", exchange);

            // Passing false means a missing key is not an error; removing the tree first leaves
            // only the values written below.
            Registry.LocalMachine.DeleteSubKeyTree(Form1.APPREG, false);
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(Form1.APPREG))
            {
                // Each value becomes its own name plus ".example.test", for example SourceDC
                // becomes "SourceDC.example.test".
                foreach (string name in new[] { "License", "GUID", "LogType", "SourceDC", "SourceExchange", "SourceHostName", "SourceDomain", "SourceSMTP",
                                                 "TargetDC", "TargetPES", "TargetADMTexe", "TargetHostName", "TargetSMTP" })
                    key.SetValue(name, name + ".example.test");
                foreach (string name in new[] { "SourceDCadmin", "SourceExchangeAdmin", "TargetDCadmin", "TargetExchangeAdmin" })
                {
                    key.SetValue(name, "admin@example.test");
                    // The stored password is what CryptoHelper.Encrypt gives for this password and
                    // user name, not the plain text.
                    key.SetValue(name + "Pwd", CryptoHelper.Encrypt("S3cret", "admin@example.test"));
                }
                foreach (string name in new[] { "SourceCredentialsSame", "MigrateSID", "TargetCredentialsSame" })
                    key.SetValue(name, 0);
                key.SetValue("TargetExchange", "ex01.example.test");
                key.SetValue("TargetDomain", "example.test");
                key.SetValue("LogPath", Path.GetTempPath());
                key.SetValue("Path", Path.GetTempPath());
                // InstallationPath points at the store file itself, not at a directory.
                key.SetValue("InstallationPath", store);
                // Runs last and while the key is still open, so a test can add values or overwrite
                // any value above.
                setting?.Invoke(key);
            }

            Parent parent = new Parent();
            parent.Show();
            ((ToolStripMenuItem)Field(parent, "mnuFileOpen")).PerformClick();
            // Single throws unless exactly one Form1 child was opened.
            Form1 form = parent.MdiChildren.OfType<Form1>().Single();
            try
            {
                test(form);
            }
            finally
            {
                form.Close();
                parent.Dispose();
            }
        }

        private static object Field(object form, string name)
        {
            // Finds only private instance fields declared on the object's runtime type; a wrong
            // name gives null from GetField and then a NullReferenceException.
            return form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static ListView List(Form1 form, string name)
        {
            return (ListView)Field(form, name);
        }

        // Closes each dialog the form opens, as a user would, after handing it to look.
        private static Timer Dismiss(Action<Form> look)
        {
            // A Windows Forms timer ticks on the UI thread, so it runs while a handler is blocked
            // inside ShowDialog; disposing the timer stops it.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                // Copied with ToList because closing a dialog changes Application.OpenForms; Modal
                // skips Parent and Form1, which are not shown modally.
                foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(form => form.Modal).ToList())
                {
                    // look runs before Close so it can still read or fill the dialog's controls.
                    look(dialog);
                    dialog.Close();
                }
            };
            timer.Start();
            return timer;
        }

        // The domain chosen, the batch list's refresh, the batch row chosen and Modify.
        private static void ShowBatch(Form1 form)
        {
            ((ComboBox)Field(form, "domainComboBox")).SelectedIndex = 1;
            ((ContextMenu)Field(form, "batchContextMenu")).MenuItems[0].PerformClick();
            // Items["batch1"] looks the row up by its item key, so this needs the batch row to be
            // keyed by its batch name; a missing key gives null and throws.
            List(form, "migrationBatchListView").Items["batch1"].Selected = true;
            ((Button)Field(form, "button1")).PerformClick();
        }

        // Opens Form7 through open, types each box's text into it and saves it as its button does;
        // returns the dialogs seen, with any error the save raised.
        private static System.Collections.Generic.List<string> SaveInForm7(Action open, params string[] boxAndText)
        {
            // The dialogs seen, in order; an exception from the save is added after the Form7
            // entry.
            var seen = new System.Collections.Generic.List<string>();
            using (Dismiss(dialog =>
            {
                seen.Add(dialog.GetType().Name);
                // A message box or other dialog is only recorded by its type name, so an error box
                // shows up as an extra entry.
                if (!(dialog is Form7)) return;
                // boxAndText holds pairs: a field name at each even index and its text at the next
                // index.
                for (int i = 0; i < boxAndText.Length; i += 2)
                    ((TextBox)Field(dialog, boxAndText[i])).Text = boxAndText[i + 1];
                try
                {
                    // Calling the private handler through reflection wraps anything it throws in a
                    // TargetInvocationException, which is caught below.
                    typeof(Form7).GetMethod("btnStart_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
                }
                catch (TargetInvocationException e)
                {
                    seen.Add(e.InnerException.Message);
                }
            }))
                open();
            return seen;
        }

        [Fact]
        public void FileOpen_ShowsTheStoresDomains()
        {
            Open(form =>
            {
                // "All Domains" comes first, then the store's single accepted domain; ShowBatch
                // relies on this when it picks index 1.
                Assert.Equal(new[] { "All Domains", "example.test" }, ((ComboBox)Field(form, "domainComboBox")).Items.Cast<object>().Select(item => item.ToString()));
            });
        }

        [Fact]
        public void BatchRefresh_ListsTheBatches_AndTheBatchsMailboxesByName()
        {
            Open(form =>
            {
                ShowBatch(form);

                // Column 1 holds the name; a "Default batch" row is listed before the stored
                // batch1.
                Assert.Equal(new[] { "Default batch", "batch1" }, List(form, "migrationBatchListView").Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text));
                Assert.Equal(new[] { "ann@example.test" }, List(form, "mailboxListView").Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text));
            });
        }

        [Fact]
        public void StopBatch_StopsTheBatchOnTheTarget()
        {
            Open(form =>
            {
                ShowBatch(form);

                // The no-op callback only closes whatever confirmation or message box the stop
                // raises, so the handler can return.
                using (Dismiss(dialog => { }))
                    typeof(Form1).GetMethod("StopBatchLink_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });

                // Matches the text of the rewritten file, including the space after the colon.
                Assert.Contains("\"Status\": \"Stopped\"", File.ReadAllText(exchangeFile));
            });
        }

        [Fact]
        public void StopBatch_ABatchTheTargetLacks_IsReportedAsAFailure()
        {
            Open(form =>
            {
                ShowBatch(form);
                // Done after ShowBatch, so the form still lists batch1 while the target file only
                // has batch2.
                File.WriteAllText(exchangeFile, File.ReadAllText(exchangeFile).Replace("\"batch1\"", "\"batch2\""));
                bool reported = false;

                // Any modal dialog counts as the report.
                using (Dismiss(dialog => reported = true))
                    typeof(Form1).GetMethod("StopBatchLink_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });

                Assert.True(reported);
            });
        }

        // A job with no status whose moves are all completed may take more mailboxes; the
        // refresh that selects its stored database keeps the job's mailboxes listed.
        [Fact]
        public void BatchDetails_AJobWhoseMovesAreAllCompleted_OffersToAddMailboxes()
        {
            Open(form =>
            {
                // Clears the batch's status and marks ann's row with mailboxState 4 and database
                // DB01, which has a mounted row in tblMailboxDatabases.
                MoveDialogTests.Scalar(store, "UPDATE BatchTable SET status = ''");
                MoveDialogTests.Scalar(store, "UPDATE tbl_migrationData SET mailboxState = 4, targetDatabase = 'DB01'");
                ShowBatch(form);

                Assert.True(((LinkLabel)Field(form, "addMailboxesLinkLabel")).Enabled);
                Assert.Equal(new[] { "ann@example.test" }, List(form, "mailboxListView").Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text));
            });
        }

        // Edit profile opens the job's plan whether or not a mailbox row has the focus; its Save
        // keeps a stored target database that is not mounted.
        [Fact]
        public void EditProfile_WithNoMailboxFocused_SavesTheJobsPlan_KeepingAnUnmountedTarget()
        {
            Open(form =>
            {
                // DB09 has no row in tblMailboxDatabases, so it cannot be chosen from the mounted
                // list.
                MoveDialogTests.Scalar(store, "UPDATE tbl_migrationData SET targetDatabase = 'DB09'");
                ShowBatch(form);
                var seen = SaveInForm7(() => typeof(Form1).GetMethod("editProfileLink_LinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null }),
                    "tboxAutoRetryCount", "2", "tboxMaxMigrations", "5", "tboxIncrementalSyncs", "1");

                // Only Form7 was seen, so the save neither threw nor raised a message box.
                Assert.Equal(new[] { "Form7" }, seen);
                // The batch's plan now carries MaxMigrations, written without spaces.
                Assert.Contains("\"MaxMigrations\":\"5\"", (string)MoveDialogTests.Scalar(store, "SELECT batchParmId FROM tbl_migrationData WHERE id = 1"));
                Assert.Equal("DB09", MoveDialogTests.Scalar(store, "SELECT targetDatabase FROM tbl_migrationData WHERE id = 1"));
            });
        }

        private static MenuItem MailboxMenu(Form1 form, int item)
        {
            // The index depends on the order of the context menu's items: 7 is used as cut-over
            // and 10 as edit plan.
            return ((ContextMenu)Field(form, "mailboxContextMenu")).MenuItems[item];
        }

        [Fact]
        public void EditPlan_FromTheMailboxMenu_OpensForm7OnTheMailboxsStoredPlan()
        {
            Open(form =>
            {
                ShowBatch(form);
                List(form, "mailboxListView").Items[0].Selected = true;
                string badItemLimit = null;

                // If a different dialog appears, its title is recorded instead, so a failed
                // assertion shows which dialog came up.
                using (Dismiss(dialog => badItemLimit = dialog is Form7 ? ((TextBox)Field(dialog, "tboxBadItemLimit")).Text : dialog.Text))
                    MailboxMenu(form, 10).PerformClick();

                // The 7 comes from Plan's BadItemLimit.
                Assert.Equal("7", badItemLimit);
            });
        }

        // Edit item on a mailbox with no stored move settings: Save stores the settings chosen.
        [Fact]
        public void EditItem_OnAMailboxWithNoStoredSettings_SavesItsMoveSettings()
        {
            Open(form =>
            {
                MoveDialogTests.Scalar(store, "UPDATE tbl_migrationData SET moveParmId = ''");
                ShowBatch(form);
                List(form, "mailboxListView").Items[0].Selected = true;
                // A new MenuItem with the text "Edit item" is passed as the sender, in place of a
                // real menu item.
                var seen = SaveInForm7(() => typeof(Form1).GetMethod("TaskMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new MenuItem("Edit item"), EventArgs.Empty }),
                    "tboxBadItemLimit", "9", "tboxLargeItemLimit", "4");

                Assert.Equal(new[] { "Form7" }, seen);
                Assert.Contains("\"BadItemLimit\":\"9\"", (string)MoveDialogTests.Scalar(store, "SELECT moveParmId FROM tbl_migrationData WHERE id = 1"));
            });
        }

        // The store records the cut-over through SQL behind a hidden string; holding that status
        // already, it answers at once and the window reloads the batch's mailboxes.
        [Fact]
        public void CutOver_FromTheMailboxMenu_ResumesTheMoveRequest_AndReloadsTheMailboxes()
        {
            Open(form =>
            {
                ShowBatch(form);
                ListViewItem shown = List(form, "mailboxListView").Items[0];
                shown.Selected = true;
                // Inserted after the row is selected and before the click; move_staus is the
                // column name as written in the store.
                MoveDialogTests.Scalar(store, "INSERT INTO MailboxStatus(mailbox, move_staus) VALUES ('ann@example.test', 'ToCutOver')");

                // No Dismiss timer runs here, so any modal dialog from this path would block the
                // test.
                MailboxMenu(form, 7).PerformClick();

                Assert.Contains("\"Status\": \"InProgress\"", File.ReadAllText(sourceFile));
                // A different ListViewItem object shows that the list was rebuilt.
                Assert.NotSame(shown, List(form, "mailboxListView").Items[0]);
            });
        }

        // Account Setup opens the move dialog on the settings Form1 loaded: for a cloud target,
        // MigrationGroup switches on the step that adds the source mailbox to that group.
        [Fact]
        public void AccountSetup_WithMigrationGroupInTheRegistry_AddsTheMovedMailboxToThatGroup()
        {
            Open(form =>
            {
                ((ComboBox)Field(form, "domainComboBox")).SelectedIndex = 1;
                // A stored root OU is read back as the domain's JSON detail and ends the program.
                MoveDialogTests.Scalar(store, "UPDATE tbl_AcceptedDomains SET szRootOU = ''");
                // Polls until Account Setup has opened Form3.
                Timer start = new Timer { Interval = 100 };
                start.Tick += (sender, e) =>
                {
                    Form3 dialog = Application.OpenForms.OfType<Form3>().FirstOrDefault();
                    if (dialog == null) return;
                    // Stopped before the move starts, because DoEvents below would otherwise
                    // deliver more ticks into this same handler.
                    start.Stop();
                    ((TextBox)Field(dialog, "txtMailbox")).Text = "ann";
                    ((CheckBox)Field(dialog, "chkPrepareOption")).Checked = false;
                    typeof(Form3).GetMethod("btnStart_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { dialog, EventArgs.Empty });
                    // Runs the message loop while waiting for the move's worker thread to finish.
                    for (Thread worker = (Thread)Field(dialog, "moveThread"); worker.IsAlive; Thread.Sleep(20))
                        Application.DoEvents();
                    // Closing the dialog lets the SetupMenuItem_Click call below return.
                    dialog.Close();
                };
                start.Start();
                // Blocks until Form3 is closed by the timer above.
                typeof(Form1).GetMethod("SetupMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new MenuItem("Account Setup"), EventArgs.Empty });
            }, key => { key.SetValue("MigrationGroup", "Movers"); key.SetValue("TargetServerType", 1); });

            // Checked after Open returns; carriage returns are removed so the match does not
            // depend on line endings, and the indentation is that of the rewritten file.
            Assert.Contains("\"Members\": [\n        \"ann\"", File.ReadAllText(sourceFile).Replace("\r", ""));
        }
    }
}
