/*
 * Collects one domain's details in a modal dialog whose mode is set by the constructor used:
 * adding a domain (name and root path) or editing an existing domain's usage location and default
 * licence. bolSettings records the mode, and btnOk_Click uses it to choose which public fields to
 * fill from the trimmed text boxes. The constructors set err but still finish, so a caller should
 * check err first. After showing the dialog, the caller reads the fields only when the result is
 * OK; Cancel copies nothing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    /// <summary>
    /// Domain dialog with two uses: adding a domain to migrate (File > New, with the root path of
    /// its accounts) and the per-domain cloud settings (usage location and default licence).
    /// </summary>
    public class Form2 : Form
    {
        /// <summary>Set in the constructor when the dialog cannot be used; errMsg says why.</summary>
        public bool err;
        public string errMsg = "";
        public string acceptedDomain = "";
        public string rootPath = "";
        public string usageLocation = "";
        public string defaultLicense = "";

        /// <summary>
        /// False in add mode and true in settings mode; btnOk_Click branches on it.
        /// </summary>
        private bool bolSettings;

        private IContainer components;
        private Label lblDomain;
        private TextBox txtDomain;
        private Label lblSecond;
        private TextBox txtSecond;
        private Label lblThird;
        private TextBox txtThird;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>Add a domain to migrate.</summary>
        /// <param name="cloudSettings">tenant name, app id, app secret, authentication user and password, configuration folder</param>
        public Form2(string[] cloudSettings, RegistryValues regValues, bool fromCloudSource)
        {
            // Must run first, because the following lines set properties of the controls it
            // creates.
            InitializeComponent();
            bolSettings = false;
            Text = "Add domain";
            lblSecond.Text = "Root path:";
            // Add mode uses only two rows, so the third row is hidden.
            lblThird.Visible = false;
            txtThird.Visible = false;

            // A cloud source has no root path; the tenant and its authentication user and password
            // must be filled in first.
            if (fromCloudSource)
            {
                // With the box disabled and left empty, OK stores "" as rootPath.
                txtSecond.Enabled = false;
                // The checks short-circuit from left to right, so the length test guards the
                // indexing. For example, a 5-element array sets err without reading index 3 or 4.
                if (cloudSettings == null || cloudSettings.Length < 6 || string.IsNullOrEmpty(cloudSettings[0]) || string.IsNullOrEmpty(cloudSettings[3]) || string.IsNullOrEmpty(cloudSettings[4]))
                {
                    err = true;
                    errMsg = "The tenant settings of the cloud source are not filled in.";
                }
            }
        }

        /// <summary>Cloud settings of one accepted domain.</summary>
        public Form2(string domain, RegistryValues regValues, AcceptedDomainDetailItem detail)
        {
            InitializeComponent();
            bolSettings = true;
            Text = "Domain settings";
            // Set here because btnOk_Click does not set acceptedDomain in settings mode.
            acceptedDomain = domain;
            txtDomain.Text = domain;
            txtDomain.ReadOnly = true;
            lblSecond.Text = "Usage location:";
            lblThird.Text = "Default licence:";

            if (string.IsNullOrEmpty(domain))
            {
                err = true;
                errMsg = "No domain is selected.";
            }
            // Without a detail, both boxes start empty, and OK saves "" for each value.
            if (detail != null)
            {
                txtSecond.Text = detail.UsageLocation;
                txtThird.Text = detail.DefaultUserLicense;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            if (!bolSettings)
            {
                // Only the domain is required; a name made only of spaces is rejected because it
                // is trimmed first.
                if (txtDomain.Text.Trim() == "")
                {
                    MessageBox.Show("Enter the domain name.", Text, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                acceptedDomain = txtDomain.Text.Trim();
                rootPath = txtSecond.Text.Trim();
            }
            else
            {
                usageLocation = txtSecond.Text.Trim();
                defaultLicense = txtThird.Text.Trim();
            }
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

        /// <summary>
        /// Lays out three label and text box rows 26 pixels apart. The second and third labels get
        /// their text from the constructors. AcceptButton and CancelButton let Enter and Esc
        /// trigger OK and Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDomain = new Label();
            this.txtDomain = new TextBox();
            this.lblSecond = new Label();
            this.txtSecond = new TextBox();
            this.lblThird = new Label();
            this.txtThird = new TextBox();
            this.btnOk = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            this.lblDomain.AutoSize = true;
            this.lblDomain.Location = new Point(12, 15);
            this.lblDomain.Text = "Domain:";
            this.txtDomain.Location = new Point(110, 12);
            this.txtDomain.Size = new Size(220, 20);
            this.lblSecond.AutoSize = true;
            this.lblSecond.Location = new Point(12, 41);
            this.txtSecond.Location = new Point(110, 38);
            this.txtSecond.Size = new Size(220, 20);
            this.lblThird.AutoSize = true;
            this.lblThird.Location = new Point(12, 67);
            this.txtThird.Location = new Point(110, 64);
            this.txtThird.Size = new Size(220, 20);
            this.btnOk.Location = new Point(174, 96);
            this.btnOk.Size = new Size(75, 23);
            this.btnOk.Text = "OK";
            this.btnOk.Click += new EventHandler(this.btnOk_Click);
            this.btnCancel.Location = new Point(255, 96);
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(344, 131);
            this.Controls.Add(this.lblDomain);
            this.Controls.Add(this.txtDomain);
            this.Controls.Add(this.lblSecond);
            this.Controls.Add(this.txtSecond);
            this.Controls.Add(this.lblThird);
            this.Controls.Add(this.txtThird);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Form2";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
