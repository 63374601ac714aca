using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MbxMigConf;
using MbxMigLib;
using MbxMigService;
using Microsoft.Win32;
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
                Assert.Equal(new[] { "&File", "&Migration", "&Help" }, parent.MainMenuStrip.Items.Cast<ToolStripItem>().Select(item => item.Text));
                // The settings key is named by a hidden string, so the load fails and says so.
                Assert.Contains(parent.Controls.OfType<Label>(), label => label.Text == "[#1422]");
            }
        }

        private static void Type(Form form, string field, string text)
        {
            ((TextBox)form.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text = text;
        }

        [Fact]
        public void Source_SavesTheSettingsTheServiceReads()
        {
            Registry.LocalMachine.DeleteSubKeyTree(SyncJob.APPREG, false);
            using (Source source = new Source(new RegistryValues()))
            {
                Type(source, "gIZcaAuAm0", "example.test");
                Type(source, "kK6cna6F1K", "dc01.example.test");
                Type(source, "Q5hc1dKtdU", "dc01");
                Type(source, "yuAcKdoKfd", "admin@example.test");
                Type(source, "VhlcxeqDDa", "S3cret");
                Type(source, "V2qctPOd1e", "mail.example.test");
                ((CheckBox)typeof(Source).GetField("TwicGJPWFL", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(source)).Checked = true;

                // What the connection worker runs once the form's input is valid.
                typeof(Source).GetMethod("SaveConfig", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(source, new object[] { 0 });
            }

            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SyncJob.APPREG))
            {
                Assert.Equal("mail.example.test", key.GetValue("SourceExchange"));
                Assert.Equal("admin@example.test", key.GetValue("SourceExchangeAdmin"));
                Assert.Equal("S3cret", CryptoHelper.Decrypt((string)key.GetValue("SourceExchangeAdminPwd"), "admin@example.test"));
                Assert.Equal("S3cret", CryptoHelper.Decrypt((string)key.GetValue("SourceDCadminPwd"), "admin@example.test"));
                Assert.Equal("example.test", key.GetValue("SourceDomain"));
            }
        }
    }
}
