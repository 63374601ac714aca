/*
 * Part of the Source form: sets the note labels for the server, user name and password fields from
 * the MFA checkbox and the selected server type, releases the form's components on disposal, and
 * opens a web page from a link label.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Source : Form
    {
        private void UpdateLabels(object sender, EventArgs e)
        {
            if (chkMfa.Checked)
            {
                lblServerNote.Text = "KwAvAC8ALwAvACsA";
                lblUserNameNote.Text = "LQAvAC8ALwAvAC8A";
                lblPasswordNote.Text = "LwAvAC8ALwAvACsA";
            }
            else
            {
                // Without MFA, only indexes 0 and 1 change the server note; any other index,
                // including -1 when nothing is selected, keeps the previous text.
                if (cmbSourceServerType.SelectedIndex == 0)
                {
                    lblServerNote.Text = "KgAuACoAKgAqACoA";
                }
                else if (cmbSourceServerType.SelectedIndex == 1)
                {
                    lblServerNote.Text = "KwAvAC8ALwAvACsA";
                }

                lblUserNameNote.Text = "KgAuACoAKgAqACoA";
                lblPasswordNote.Text = "LwAvAC8ALwAv";
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The components are released only when disposing is true, because during finalization
            // they may already be collected.
            if (disposing && (formComponents != null))
            {
                formComponents.Dispose();
            }

            // The base call still runs either way, so the form releases its own resources.
            base.Dispose(disposing);
        }

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Process.Start("https://www.example.com/");
        }
    }
}
