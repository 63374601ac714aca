/*
 * Drives the WinForms settings program without showing it. Menu items and controls are reached
 * through their private fields by reflection, text is typed into boxes, and clicks are raised with
 * PerformClick. Results are read from HKLM under SyncJob.APPREG, from JSON organisation files
 * named by MBXMIG_EXCHANGE_DIR, or from the controls themselves. Forms that a menu opens stay in
 * Application.OpenForms after Parent is disposed, so most tests end with CloseAll. Modal dialogs
 * block the click that opens them, so File > New is handled by WinForms timers whose ticks run
 * inside the dialog's own message loop.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MbxMigConf;
using MbxMigLib;
using MbxMigService;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Xunit;

namespace MbxMig.Tests
{
    public class SettingsProgramTests
    {
        [Fact]
        public void Parent_OpensWithItsMenus_AndReportsTheSettingsItCannotLoad()
        {
            using (Parent parent = new Parent())
            {
                // These are the three top-level menu captions, with & marking each access key.
                Assert.Equal(new[] { "&File", "&Migration", "&Help" }, parent.MainMenuStrip.Items.Cast<ToolStripItem>().Select(item => item.Text));
                // The settings key is named by a hidden string, so the load fails and says so.
                Assert.Contains(parent.Controls.OfType<Label>(), label => label.Text == "[#1422]");
            }
        }

        /// <summary>
        /// The field is found by name among the non-public instance fields. If the name is wrong,
        /// GetField returns null and the cast line throws.
        /// </summary>
        private static void Type(Form form, string field, string text)
        {
            ((TextBox)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text = text;
        }

        [Fact]
        public void Source_SavesTheSettingsTheServiceReads()
        {
            Registry.LocalMachine.DeleteSubKeyTree(SyncJob.APPREG, false);
            // The form starts from empty settings, so everything saved comes from the text typed
            // below.
            using (Source source = new Source(new RegistryValues()))
            {
                Type(source, "txtSourceDomain", "example.test");
                Type(source, "txtDomainController", "dc01.example.test");
                Type(source, "txtSourceServer", "dc01");
                Type(source, "txtSourceUserName", "admin@example.test");
                // The text typed into VhlcxeqDDa comes back as both saved passwords below.
                Type(source, "VhlcxeqDDa", "S3cret");
                Type(source, "txtExchangeServer", "mail.example.test");
                ((CheckBox)typeof(Source).GetField("chkSameExchangeCredentials", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source)).Checked = true;

                // What the connection worker runs once the form's input is valid.
                typeof(Source).GetMethod("SaveConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(source, new object[] { 0 });
            }

            // With chkSameExchangeCredentials checked, the domain controller's admin password is
            // saved as the same encrypted value, decrypted with the same user name.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SyncJob.APPREG))
            {
                Assert.Equal("mail.example.test", key.GetValue("SourceExchange"));
                Assert.Equal("admin@example.test", key.GetValue("SourceExchangeAdmin"));
                // The password is stored encrypted with the admin user name as its key, so it is
                // decrypted with that name here.
                Assert.Equal("S3cret", CryptoHelper.Decrypt((string)key.GetValue("SourceExchangeAdminPwd"), "admin@example.test"));
                Assert.Equal("S3cret", CryptoHelper.Decrypt((string)key.GetValue("SourceDCadminPwd"), "admin@example.test"));
                Assert.Equal("example.test", key.GetValue("SourceDomain"));
            }
        }
        private static T Field<T>(object owner, string name)
        {
            // The value is cast to T, so asking for the wrong type throws an InvalidCastException.
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Click(Parent parent, string menuItem)
        {
            // PerformClick raises the item's Click handler without the menu being shown.
            Field<ToolStripMenuItem>(parent, menuItem).PerformClick();
        }

        // Parent's own settings come from a key named by a hidden string; a test gives them here.
        private static RegistryValues Settings(Parent parent)
        {
            // The object Parent keeps is returned, and the tests set its members to change what
            // Parent uses.
            return Field<RegistryValues>(parent, "registryValues");
        }

        private static void CloseAll()
        {
            // ToList copies the collection first, because disposing a form removes it from
            // OpenForms while the loop would still be enumerating it.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Dispose();
        }

        // The string literals a method loads (ldstr).
        private static IEnumerable<string> Strings(string method)
        {
            MethodInfo info = typeof(Parent).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance);
            // The loop scans the raw body of a method on Parent.
            byte[] il = info.GetMethodBody().GetILAsByteArray();
            // Stopping at i + 4 < length keeps both the opcode byte and the token's last byte in
            // range. The four bytes after the opcode are read as a little-endian token and
            // resolved in the method's module.
            for (int i = 0; i + 4 < il.Length; i++)
                if (il[i] == 0x72 && il[i + 4] == 0x70)
                    yield return info.Module.ResolveString(BitConverter.ToInt32(il, i + 1));
        }

        [Fact]
        public void Target_FromFileSettings_SavesTheSettingsTheServiceReads()
        {
            // The key is removed first so the asserts see only what SaveTargetSettings writes.
            Registry.LocalMachine.DeleteSubKeyTree(SyncJob.APPREG, false);
            using (Parent parent = new Parent())
            {
                // The menu creates the Target form and stores it in targetForm, where the next
                // line finds it.
                Click(parent, "mnuFileSettings");
                Target target = Field<Target>(parent, "targetForm");
                Type(target, "txtTargetServer", "dc02");
                Type(target, "txtTargetAdminUser", "admin@target.test");
                Type(target, "txtTargetAdminPassword", "T4rget");
                Type(target, "txtTargetHostName", "dc02.target.test");
                Type(target, "txtTargetDomain", "target.test");
                Type(target, "txtTargetExchangeServer", "mail.target.test");
                Field<CheckBox>(target, "chkTargetSameCredentials").Checked = true;

                // What the connection worker runs once the form's input is valid.
                typeof(Target).GetMethod("SaveTargetSettings", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { 0 });
            }
            // The forms the menu opened are disposed only after Parent, since they outlive it in
            // OpenForms.
            CloseAll();

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SyncJob.APPREG))
            {
                // These four values are the ones the service loads for the target, and
                // TargetExchangeAdminPwd is encrypted under TargetExchangeAdmin.
                Assert.Equal("mail.target.test", key.GetValue("TargetExchange"));
                Assert.Equal("admin@target.test", key.GetValue("TargetExchangeAdmin"));
                Assert.Equal("T4rget", CryptoHelper.Decrypt((string)key.GetValue("TargetExchangeAdminPwd"), "admin@target.test"));
                Assert.Equal("target.test", key.GetValue("TargetDomain"));
            }
        }

        [Fact]
        public void MigrationStartAndStop_NameTheService_AndEndInTheirCatch()
        {
            using (Parent parent = new Parent())
            {
                // Mono's ServiceController throws; each handler's catch leaves the captions that start it.
                Click(parent, "mnuMigrationStart");
                // The stop is clicked right after the start, and both end in their catch blocks,
                // which set the captions checked next.
                Click(parent, "mnuMigrationStop");
                // After the failed start and stop, the start item reads "Start" and the stop item
                // reads "Run".
                Assert.Equal("Start", Field<ToolStripMenuItem>(parent, "mnuMigrationStart").Text);
                Assert.Equal("Run", Field<ToolStripMenuItem>(parent, "mnuMigrationStop").Text);
            }
            // Each of these three methods of Parent loads Service1's ServiceName as a literal, so
            // all three address the service that Service1 defines.
            foreach (string handler in new[] { "Start", "startServiceToolStripMenuItem_Click", "RefreshView" })
                Assert.Contains(new Service1().ServiceName, Strings(handler));
        }

        // An on-premises target (0) and a cloud one (1), which takes fewer parameters.
        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void FileGroups_MigratesTwoCheckedGroupsWithTheirMembersIntoTheTarget(int targetServerType)
        {
            // The Guid-named folder keeps each theory case's target.json apart from the other's.
            string exchange = Path.Combine(Path.GetTempPath(), "mbxmig-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(exchange);
            // The properties Get-ADGroup's reader takes by hidden-string name stand under those markers.
            File.WriteAllText(Path.Combine(exchange, "target.json"), @"{
  ""Credential"": { ""UserName"": ""admin"", ""Password"": ""S3cret"" },
  ""ADGroup"": [
    { ""[#5232]"": ""Sales"", ""[#5698]"": ""sales"", ""[#5730]"": ""example.test/Users/alice"", ""[#4700]"": ""sales@example.test"", ""[#5752]"": true, ""[#5824]"": ""Universal,all"", ""[#5274]"": ""CN=Sales,OU=School"" },
    { ""[#5232]"": ""Staff"", ""[#5698]"": ""staff"", ""[#5730]"": ""example.test/Users/bob"", ""[#4700]"": ""staff@example.test"", ""[#5752]"": false, ""[#5824]"": ""Global,sec"", ""[#5274]"": ""CN=Staff,OU=School"" } ],
  ""ADGroupMember"": [ { ""[#4382]"": ""CN=Sales,OU=School"", ""Name"": ""alice"" }, { ""[#4382]"": ""CN=Sales,OU=School"", ""Name"": ""carol"" }, { ""[#4382]"": ""CN=Staff,OU=School"", ""Name"": ""bob"" } ],
  ""User"": [ { ""Name"": ""alice"" }, { ""Name"": ""bob"" }, { ""Name"": ""carol"" } ],
  ""Group"": [], ""DistributionGroup"": [] }");
            // The environment variable is set before Parent is created, so its Exchange calls read
            // this folder.
            Environment.SetEnvironmentVariable("MBXMIG_EXCHANGE_DIR", exchange);
            using (Parent parent = new Parent())
            {
                RegistryValues settings = Settings(parent);
                // The accepted domain's root OU, "OU=School", is the OU that both groups'
                // distinguished names share.
                settings.InstallationPath = Store.Create("INSERT INTO tbl_AcceptedDomains VALUES ('example.test', 'OU=School')");
                settings.TargetExchange = "target";
                settings.TargetExchangeAdmin = "admin";
                settings.TargetExchangeAdminPwd = "S3cret";
                // The same two groups must arrive whichever target type the theory passes.
                settings.TargetServerType = targetServerType;

                // The menu creates the groups form and stores it in form10.
                Click(parent, "mnuFileGroups");
                Form10 groups = Field<Form10>(parent, "form10");
                // The source is chosen by index 1; the next test shows the tree when no source is
                // chosen.
                Field<ComboBox>(groups, "cbSource").SelectedIndex = 1;
                // Checking each branch's first child marks Sales and Staff to be pushed.
                foreach (TreeNode branch in Field<TreeView>(groups, "tvwSchoolClasses").Nodes)
                    branch.Nodes[0].Checked = true;
                Field<Button>(groups, "btnPushGroups").PerformClick();
            }
            CloseAll();

            JObject target = JObject.Parse(File.ReadAllText(Path.Combine(exchange, "target.json")));
            // Members are gathered by group distinguished name from ADGroupMember: alice and carol
            // are under Sales and bob is under Staff. The target then holds "Sales: alice carol"
            // and "Staff: bob", in that order.
            Assert.Equal(new[] { "Sales: alice carol", "Staff: bob" }, target["DistributionGroup"].Select(g => g["Name"] + ": " + string.Join(" ", g["Members"])));
        }

        // With no source domain chosen, a checked "(empty)" entry migrates nothing.
        [Fact]
        public void FileGroups_WithNoSourceChosen_MigratesNothing()
        {
            using (Parent parent = new Parent())
            {
                // Only the store is set here; with no source chosen, the Exchange settings are not
                // needed.
                Settings(parent).InstallationPath = Store.Create("INSERT INTO tbl_AcceptedDomains VALUES ('example.test', 'OU=School')");
                Click(parent, "mnuFileGroups");
                Form10 groups = Field<Form10>(parent, "form10");
                foreach (TreeNode branch in Field<TreeView>(groups, "tvwSchoolClasses").Nodes)
                    branch.Nodes[0].Checked = true;
                Field<Button>(groups, "btnPushGroups").PerformClick();
                // The checked entry is still the "(empty)" placeholder after the push.
                Assert.Equal("(empty)", Field<TreeView>(groups, "tvwSchoolClasses").Nodes[0].Nodes[0].Text);
            }
            CloseAll();
        }

        [Fact]
        public void HelpViewLog_ListsTheLogFolderByLevel_AndSavesAChangedLevel()
        {
            string logs = Path.Combine(Path.GetTempPath(), "mbxmig-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(logs);
            // Three files give the filter something to exclude; only the one whose name carries
            // the ERROR level should be listed.
            foreach (string name in new[] { "sync.ERROR.log", "sync.DEBUG.log", "sync.log" })
                File.WriteAllText(Path.Combine(logs, name), "");
            using (Parent parent = new Parent())
            {
                // The viewer takes the level as the index of its box.
                Settings(parent).LogType = "1";
                // The viewer lists this folder, so the three files above are what it finds.
                Settings(parent).LogPath = logs;
                Click(parent, "mnuHelpLog");
                Form viewer = Field<MbxMigConf.Logging>(parent, "loggingForm");
                // Index 1 of the filter box keeps only sync.ERROR.log.
                Field<ComboBox>(viewer, "comboLogFilter").SelectedIndex = 1;
                Assert.Equal(new[] { "sync.ERROR.log" }, Field<ListView>(viewer, "listView1").Items.Cast<ListViewItem>().Select(item => item.Text));

                // Changing the log-type box saves the new index, which the assert below reads back
                // as the integer 2.
                Field<ComboBox>(viewer, "comboLogType").SelectedIndex = 2;
            }
            CloseAll();
            // The check runs after every form is disposed, so it sees what was saved to the
            // registry.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SyncJob.APPREG))
                Assert.Equal(2, key.GetValue("LogType"));
        }

        [Fact]
        public void HelpAbout_WithAKey_ReportsTheRefusal()
        {
            using (Parent parent = new Parent())
            {
                Click(parent, "mnuHelpAbout");
                About about = Field<About>(parent, "aboutForm");
                // The key text is typed into ValKey; the test expects it to be refused.
                Type(about, "ValKey", "ABCDE-12345-FGHIJ");
                Field<Button>(about, "updateKeyButton").PerformClick();
                // The menu opens About for the tray, so the answer is the tray icon's balloon.
                Assert.Contains(Application.OpenForms.Cast<Form>(), form => form.Text.Contains("not licensed"));
                // The icon that shows the balloon is not in Parent's components: closed here while the
                // display is open, not by its finalizer.
                Field<NotifyIcon>(parent, "notifyIcon").Dispose();
            }
            // Disposing the remaining forms also removes the balloon's form found above.
            CloseAll();
        }

        [Fact]
        public void FileNew_TheAddDomainDialogRefusesAnEmptyDomain()
        {
            Form box = null;
            bool refused = false;
            // These are WinForms timers, because the file imports System.Windows.Forms. Their
            // ticks run on this thread inside the modal dialog's message loop, while Click below
            // is still blocked.
            Timer press = new Timer { Interval = 100 }, answer = new Timer { Interval = 100 };
            // press waits until Form2 is open, then stops itself and starts answer so that the
            // next step can close the message box.
            press.Tick += (sender, e) =>
            {
                Form2 dialog = Application.OpenForms.OfType<Form2>().FirstOrDefault();
                if (dialog == null) return;
                press.Stop();
                answer.Start();
                // With the domain left empty, OK shows a modal message box. This call returns only
                // after answer has closed it, so box is set before the next line reads it.
                Field<Button>(dialog, "btnOk").PerformClick();
                // The dialog refused only if the message box appeared and the dialog's result is
                // still None.
                refused = box != null && dialog.DialogResult == DialogResult.None;
                // Closing the dialog ends its modal loop, so the Click below returns.
                dialog.Close();
            };
            // Closes the message box OK shows over the dialog.
            answer.Tick += (sender, e) =>
            {
                // The message box is taken to be any open form other than Form2 whose caption is
                // "Add domain".
                box = Application.OpenForms.Cast<Form>().FirstOrDefault(form => !(form is Form2) && form.Text == "Add domain");
                if (box == null) return;
                answer.Stop();
                box.Close();
            };
            using (Parent parent = new Parent())
            {
                press.Start();
                // This call blocks until the dialog is closed by press's handler.
                Click(parent, "mnuFileNew");
            }
            CloseAll();
            // refused is read after everything has closed, because the timers set it while Click
            // was blocked.
            Assert.True(refused);
        }
    

        // File > New with an on-premises target (TargetServerType 0): the domain is looked up on the
        // target's Exchange; a held domain goes on to the store write, whose SQL is a hidden string.
        [Theory]
        [InlineData("contoso.com", "Unable to save the configuration for this domain.")]
        [InlineData("fabrikam.com", "Unable to prepare the migration for this domain.")]
        public void FileNew_ChecksTheDomainOnTheOnPremisesTarget(string domain, string status)
        {
            string exchange = Path.Combine(Path.GetTempPath(), "mbxmig-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(exchange);
            // The target holds one accepted domain: contoso.com is found there and fabrikam.com is
            // not, which decides which status the theory expects.
            File.WriteAllText(Path.Combine(exchange, "target.json"), @"{
  ""Credential"": { ""UserName"": ""admin"", ""Password"": ""S3cret"" },
  ""AcceptedDomain"": [ { ""Name"": ""contoso.com"", ""DomainName"": ""contoso.com"" } ] }");
            Environment.SetEnvironmentVariable("MBXMIG_EXCHANGE_DIR", exchange);
            Timer press = new Timer { Interval = 100 };
            press.Tick += (sender, e) =>
            {
                Form2 dialog = Application.OpenForms.OfType<Form2>().FirstOrDefault();
                if (dialog == null) return;
                press.Stop();
                // press fills both boxes before clicking OK, so the input passes the empty-domain
                // check that FileNew_TheAddDomainDialogRefusesAnEmptyDomain covers.
                Type(dialog, "txtDomain", domain);
                Type(dialog, "txtSecond", "OU=School");
                Field<Button>(dialog, "btnOk").PerformClick();
            };
            using (Parent parent = new Parent())
            {
                RegistryValues settings = Settings(parent);
                // The store is created with no rows.
                settings.InstallationPath = Store.Create();
                settings.TargetExchange = "target";
                settings.TargetExchangeAdmin = "admin";
                settings.TargetExchangeAdminPwd = "S3cret";
                press.Start();
                // Click returns once the dialog has closed after OK, so the status label is
                // already set when it is read.
                Click(parent, "mnuFileNew");
                // A held domain gets as far as the store write and reports that it could not save.
                // A domain missing from the target reports that it could not prepare the
                // migration.
                Assert.Equal(status, Field<Label>(parent, "lblInfo").Text);
            }
            CloseAll();
        }
    }
}
