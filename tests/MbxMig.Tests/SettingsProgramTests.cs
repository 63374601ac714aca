using System.Linq;
using System.Windows.Forms;
using MbxMigConf;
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
    }
}
