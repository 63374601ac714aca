/*
 * Edits one entry's ignored items as free text: the constructor shows the name and the current
 * text. OK copies the box into toBeIgnored and returns OK, while Cancel or Escape returns Cancel
 * and leaves the field unchanged.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    /// <summary>Editor of the items to be ignored for one entry of the domain list.</summary>
    public class Form8 : Form
    {
        /// <summary>The edited text; set only when the dialog closes with OK.</summary>
        public string toBeIgnored;


        private IContainer components;
        private Label lblName;
        private Label lblNameVal;
        private TextBox txtToBeIgnored;
        private Button btnOk;
        private Button btnCancel;

        public Form8(string name, RegistryValues regValues, string ignored)
        {
            InitializeComponent();
            lblNameVal.Text = name;
            txtToBeIgnored.Text = ignored;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // Set before Close so the caller can read it after ShowDialog returns; line breaks
            // typed in the multiline box are kept.
            toBeIgnored = txtToBeIgnored.Text;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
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
            this.lblName = new Label();
            this.lblNameVal = new Label();
            this.txtToBeIgnored = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblName.AutoSize = true;
            this.lblName.Location = new Point(12, 12);
            this.lblName.Text = "Name:";
            this.lblNameVal.AutoSize = true;
            this.lblNameVal.Location = new Point(80, 12);
            this.txtToBeIgnored.Multiline = true;
            this.txtToBeIgnored.ScrollBars = ScrollBars.Vertical;
            this.txtToBeIgnored.Location = new Point(12, 36);
            this.txtToBeIgnored.Size = new Size(360, 150);
            this.btnOk.Location = new Point(216, 194);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel.Location = new Point(297, 194);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(384, 229);
            this.Controls.Add(this.lblName);
            this.Controls.Add(this.lblNameVal);
            this.Controls.Add(this.txtToBeIgnored);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form8";
            this.Text = "Items to be ignored";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
