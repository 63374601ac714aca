using System.Drawing;
using System.Windows.Forms;

namespace MbxMigConf
{
    // UI helper used by Form1: sets a control's text, shows it bold while it is highlighted, and
    // sets the tooltip the control shows.
    internal static class Helpers
    {
        internal static void SetText(Control control, string szText, bool bolHighlight, ToolTip toolTip, string szToolTip)
        {
            control.Text = szText;
            control.Font = new Font(control.Font, bolHighlight ? FontStyle.Bold : FontStyle.Regular);
            toolTip.SetToolTip(control, szToolTip);
        }
    }
}
