using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Source : Form
    {
        private void UpdateLabels(object sender, EventArgs e)
        {
            // The checkbox takes precedence, so the list selection is ignored while it is ticked.
            if (NkScbSn76C.Checked)
            {
                dqYcBZ8GcZ.Text = "KwAvAC8ALwAvACsA";
                bLecy89Xg0.Text = "LQAvAC8ALwAvAC8A";
                TurcEXFHZF.Text = "LwAvAC8ALwAvACsA";
            }
            else
            {
                // Any index other than 0 or 1, such as -1 when nothing is selected, leaves this
                // label's text unchanged while the other two labels are still reset.
                if (v8DcW4Rckk.SelectedIndex == 0)
                {
                    dqYcBZ8GcZ.Text = "KgAuACoAKgAqACoA";
                }
                else if (v8DcW4Rckk.SelectedIndex == 1)
                {
                    dqYcBZ8GcZ.Text = "KwAvAC8ALwAvACsA";
                }

                bLecy89Xg0.Text = "KgAuACoAKgAqACoA";
                TurcEXFHZF.Text = "LwAvAC8ALwAv";
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only dispose managed objects when disposing is true.
            if (disposing && (POYcdka1XE != null))
            {
                POYcdka1XE.Dispose();
            }

            // Runs on every path.
            base.Dispose(disposing);
        }

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://www.example.com/");
        }
    }
}
