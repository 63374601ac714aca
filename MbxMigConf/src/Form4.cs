/*
 * Shows the dependency list handed in as a fixed table: the constructor builds the five columns,
 * then adds one row per item with each flag shown as Yes or No. The Close button and Escape both
 * close the dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    /// <summary>Read-only list of a mailbox's dependencies (Full Access, Send As, Send on Behalf).</summary>
    public class Form4 : Form
    {
        private IContainer components;
        private ListView lsvDependencies;
        private Button btnClose;

        public Form4(List<MailboxDependencyItem> dependencies)
        {
            InitializeComponent();
            // A null list leaves the table empty instead of failing.
            if (dependencies == null)
            {
                return;
            }
            foreach (MailboxDependencyItem item in dependencies)
            {
                // The subitem order must match the column order set in InitializeComponent; for
                // example, AlreadyMoved true with the other flags false gives Mailbox, Yes, No,
                // No, No.
                lsvDependencies.Items.Add(new ListViewItem(new string[] {
                    item.Mailbox,
                    item.AlreadyMoved ? "Yes" : "No",
                    item.FullAccess ? "Yes" : "No",
                    item.SendAs ? "Yes" : "No",
                    item.SendOnBehalf ? "Yes" : "No" }));
            }
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lsvDependencies = new ListView();
            this.btnClose = new Button();
            this.SuspendLayout();
            this.lsvDependencies.Columns.Add("Mailbox", 200);
            this.lsvDependencies.Columns.Add("Already moved", 90);
            this.lsvDependencies.Columns.Add("Full Access", 80);
            this.lsvDependencies.Columns.Add("Send As", 70);
            this.lsvDependencies.Columns.Add("Send on Behalf", 100);
            this.lsvDependencies.FullRowSelect = true;
            this.lsvDependencies.GridLines = true;
            this.lsvDependencies.View = View.Details;
            this.lsvDependencies.Location = new Point(12, 12);
            this.lsvDependencies.Size = new Size(560, 250);
            this.btnClose.Location = new Point(497, 270);
            this.btnClose.Size = new Size(75, 23);
            this.btnClose.Text = "Close";
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.CancelButton = this.btnClose;
            this.ClientSize = new Size(584, 305);
            this.Controls.Add(this.lsvDependencies);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form4";
            this.Text = "Mailbox dependencies";
            this.ResumeLayout(false);
        }
    }
}
