/*
 * Shows an About dialog with license status, license key, migration user count and total mailbox
 * count, and lets the user submit a typed license key or refresh an activated one. The constructor
 * builds the controls, stores the registry values and the parent form, then calls Logic, which
 * reads the licensing object and the SQLite store to fill the labels. The key button's click
 * handler picks its path from the caption Logic last wrote, calls the licensing object, runs Logic
 * again on success, and reports results through the parent form's NotifyMe. Any exception in Logic
 * is reported the same way and resets the fields to the trial texts.
 */
using MbxMigLib;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;

namespace MbxMigConf
{
    public class About : Form
    {
        /// <summary>
        /// The instance created here is replaced by the constructor argument before Logic reads it.
        /// </summary>
        private RegistryValues regVal = new RegistryValues();
        public const string APPREG = @"SOFTWARE\EffluxMigrator";
        private Parent parentForm;
        private bool bTray;
        private System.ComponentModel.IContainer components;
        private Label migUsersInfo;
        private Label totMigMailLabel;
        private Label migUsersLabel;
        private Label totMigMailInfo;
        private TextBox ValKey;
        private Label licenseKeyLabel;
        private Button updateKeyButton;
        private Label licenseStatusLabel;
        private Label licenseStatusInfo;
        private Label aboutInfo;
        private PictureBox aboutPicture;

        public About(RegistryValues regVal, Parent parentForm, bool bTray)
        {
            InitializeComponent();
            // The negated argument is stored and passed as-is to every NotifyMe call.
            this.bTray = !bTray;
            this.parentForm = parentForm;
            this.regVal = regVal;
            // Logic reads regVal and parentForm and writes to the controls, so it must run after
            // InitializeComponent and after both assignments.
            Logic();
        }

        /// <summary>
        /// This fills every license and mailbox field from the licensing COM object and the SQLite
        /// store.
        /// </summary>
        private void Logic()
        {
            bool complete = true;
            bool hasLocalActivation = false;
            int daysRemaining = 0;
            int migrationUsers = 0;
            // Logic also runs again after a successful update or refresh, so the editable state
            // and button caption are reset here before the activated branch can change them.
            ValKey.ReadOnly = false;
            updateKeyButton.Text = "Update";
            try
            {
                // A new licensing object is created on each call, and every flag below is read
                // from it through Convert.ToBoolean.
                ElvoTra.Licensing lic = new ElvoTra.Licensing();
                // On a failed key check this returns early, so the info labels keep their designer
                // placeholder text and the key box stays editable with "Update".
                if (!Convert.ToBoolean(lic.CheckLicenseKey(regVal.GUID)))
                {
                    return;
                }
                bool isTrial = Convert.ToBoolean(lic.IsDemoLicense);
                // Here complete means the demo has expired, and it picks the red "TRIAL LICENSE"
                // branch below.
                complete = Convert.ToBoolean(lic.IsDemoExpired);
                daysRemaining = lic.DemoExpiredRemainingDays;
                hasLocalActivation = Convert.ToBoolean(lic.IsLocallyActivated);
                // When migration is not enabled the user count stays 0, and 0 is what the label
                // shows.
                if (Convert.ToBoolean(lic.IsMigrationEnabled))
                {
                    migrationUsers = lic.MigrationUsers;
                }
                // Only a trial license shows the placeholder key instead of the stored one.
                if (isTrial)
                {
                    ValKey.Text = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
                    if (complete)
                    {
                        migUsersInfo.Text = "TRIAL LICENSE";
                        licenseStatusInfo.Text = "Trial/Demo";
                        licenseStatusInfo.ForeColor = System.Drawing.Color.Red;
                    }
                    else
                    {
                        migUsersInfo.Text = migrationUsers.ToString();
                        // For example, a trial that has not expired with 12 days left shows
                        // "Trial/Demo: 12 days remaining" in green.
                        licenseStatusInfo.Text = string.Concat("Trial/Demo: ", daysRemaining.ToString(), " days remaining");
                        licenseStatusInfo.ForeColor = System.Drawing.Color.Green;
                    }
                }
                else
                {
                    // A non-trial license reads its key by the registry GUID and always shows the
                    // migration user count, 0 when migration is disabled.
                    ValKey.Text = lic.GetLicenseKey(regVal.GUID);
                    migUsersInfo.Text = migrationUsers.ToString();
                    // Only an activated non-trial license locks the key box and switches the
                    // caption to "Copy", which UpdateKeyConfig reads to choose the refresh path.
                    if (hasLocalActivation)
                    {
                        updateKeyButton.Text = "Copy";
                        licenseStatusInfo.Text = "Activated";
                        licenseStatusInfo.ForeColor = System.Drawing.Color.Green;
                        ValKey.ReadOnly = true;
                    }
                    else
                    {
                        licenseStatusInfo.Text = "Not activated";
                        licenseStatusInfo.ForeColor = System.Drawing.Color.Red;
                    }
                }
                // The mailbox count is read only after the license checks pass, so a database
                // error also falls into the catch and shows the trial texts.
                MbxMigLib.SQLite db = new MbxMigLib.SQLite(regVal.InstallationPath, regVal.LogType, regVal.LogPath);
                totMigMailInfo.Text = db.GetTotalMailboxCount().ToString();
                db.Close();
            }
            catch (System.Exception ex)
            {
                // The error message is shown first; then the key, user and status fields take the
                // trial texts, while the mailbox label keeps whatever it held before.
                parentForm.NotifyMe(ex.Message, true, bTray, "About");
                ValKey.Text = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
                migUsersInfo.Text = "TRIAL LICENSE";
                licenseStatusInfo.Text = "Trial/Demo";
                licenseStatusInfo.ForeColor = System.Drawing.Color.Red;
            }
        }

        /// <summary>
        /// Click handler for the key button, which either refreshes an activated key or registers
        /// the typed key, then reloads the display on success.
        /// </summary>
        private void UpdateKeyConfig(object sender, EventArgs e)
        {
            // Both license calls below can block, so the wait cursor covers them until the reset
            // at the end of the method.
            Cursor.Current = Cursors.WaitCursor;
            // The branch is chosen by the caption Logic set, so "Copy" means the license was
            // locally activated and the click refreshes the key instead of submitting the text
            // box.
            if (updateKeyButton.Text.ToUpper() == "COPY")
            {
                try
                {
                    ElvoTra.Licensing lic = new ElvoTra.Licensing();
                    if (Convert.ToBoolean(lic.RefreshLicenseKey(regVal.GUID)))
                    {
                        // Logic runs before the success notice, so the form already shows the
                        // refreshed key and status when the message appears.
                        Logic();
                        parentForm.NotifyMe("Updated successfully!!", false, bTray, "About");
                    }
                    else
                    {
                        // A false result is reported with the licensing object's own ErrorReason
                        // text, flagged as an error.
                        parentForm.NotifyMe(lic.ErrorReason, true, bTray, "About");
                    }
                }
                catch (Exception)
                {
                    // The exception's details are dropped and only this fixed message is shown.
                    parentForm.NotifyMe("Error generating license", true, bTray, "About");
                }
            }
            else
            {
                string LicenseReference = ValKey.Text;
                // Only an empty box is rejected here. Whitespace or the placeholder text is passed
                // on to SetLicenseKey.
                if (LicenseReference == "")
                {
                    MessageBox.Show("There is no license key to update.", "Check program operation", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                // The machine name and IPv4 address form a label that goes to SetLicenseKey
                // together with the typed key.
                string CloneMachineName = Environment.MachineName;
                string CloneIPAddress = "";
                // Only IPv4 addresses are kept and the last one wins. With none, the label sent
                // below ends in "()", for example "HOST ()".
                foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()).Where(address => address.AddressFamily == AddressFamily.InterNetwork))
                {
                    CloneIPAddress = ip.ToString();
                }
                try
                {
                    ElvoTra.Licensing lic = new ElvoTra.Licensing();
                    if (Convert.ToBoolean(lic.SetLicenseKey(regVal.GUID, string.Format("{0} ({1})", CloneMachineName, CloneIPAddress), LicenseReference, "")))
                    {
                        Logic();
                        parentForm.NotifyMe("The license key data has been updated!!", false, bTray, "About");
                    }
                    else
                    {
                        parentForm.NotifyMe(lic.ErrorReason, true, bTray, "About");
                    }
                }
                catch (Exception)
                {
                    parentForm.NotifyMe("Error generating license", true, bTray, "About");
                }
            }
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// The designer container is disposed only on an explicit dispose, and the base class
        /// handles the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region InitializeComponent
        /// <summary>
        /// ValKey starts read-only with the placeholder key, but Logic clears ReadOnly on every
        /// run, so the designer state only lasts until the constructor finishes. The button's Click
        /// is wired to UpdateKeyConfig here.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
            this.migUsersInfo = new System.Windows.Forms.Label();
            this.totMigMailLabel = new System.Windows.Forms.Label();
            this.migUsersLabel = new System.Windows.Forms.Label();
            this.totMigMailInfo = new System.Windows.Forms.Label();
            this.ValKey = new System.Windows.Forms.TextBox();
            this.licenseKeyLabel = new System.Windows.Forms.Label();
            this.updateKeyButton = new System.Windows.Forms.Button();
            this.licenseStatusLabel = new System.Windows.Forms.Label();
            this.licenseStatusInfo = new System.Windows.Forms.Label();
            this.aboutInfo = new System.Windows.Forms.Label();
            this.aboutPicture = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.aboutPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // migUsersInfo
            // 
            this.migUsersInfo.AutoSize = true;
            this.migUsersInfo.Location = new System.Drawing.Point(554, 96);
            this.migUsersInfo.Name = "migUsersInfo";
            this.migUsersInfo.Size = new System.Drawing.Size(84, 13);
            this.migUsersInfo.TabIndex = 0;
            this.migUsersInfo.Text = "label2";
            // 
            // totMigMailLabel
            // 
            this.totMigMailLabel.AutoSize = true;
            this.totMigMailLabel.Location = new System.Drawing.Point(434, 120);
            this.totMigMailLabel.Name = "totMigMailLabel";
            this.totMigMailLabel.Size = new System.Drawing.Size(87, 13);
            this.totMigMailLabel.TabIndex = 0;
            this.totMigMailLabel.Text = "Total mailboxes:";
            // 
            // migUsersLabel
            // 
            this.migUsersLabel.AutoSize = true;
            this.migUsersLabel.Location = new System.Drawing.Point(434, 96);
            this.migUsersLabel.Name = "migUsersLabel";
            this.migUsersLabel.Size = new System.Drawing.Size(80, 13);
            this.migUsersLabel.TabIndex = 0;
            this.migUsersLabel.Text = "Migration users:";
            // 
            // totMigMailInfo
            // 
            this.totMigMailInfo.AutoSize = true;
            this.totMigMailInfo.Location = new System.Drawing.Point(554, 120);
            this.totMigMailInfo.Name = "totMigMailInfo";
            this.totMigMailInfo.Size = new System.Drawing.Size(89, 13);
            this.totMigMailInfo.TabIndex = 0;
            this.totMigMailInfo.Text = "label5";
            // 
            // ValKey
            // 
            this.ValKey.Location = new System.Drawing.Point(437, 42);
            this.ValKey.Name = "ValKey";
            this.ValKey.ReadOnly = true;
            this.ValKey.Size = new System.Drawing.Size(202, 20);
            this.ValKey.TabIndex = 1;
            this.ValKey.Text = "XXXXX-XXXXX-XXXXX-XXXXX-XXXXX";
            // 
            // licenseKeyLabel
            // 
            this.licenseKeyLabel.AutoSize = true;
            this.licenseKeyLabel.Location = new System.Drawing.Point(434, 21);
            this.licenseKeyLabel.Name = "licenseKeyLabel";
            this.licenseKeyLabel.Size = new System.Drawing.Size(71, 13);
            this.licenseKeyLabel.TabIndex = 0;
            this.licenseKeyLabel.Text = "License key:";
            // 
            // updateKeyButton
            // 
            this.updateKeyButton.Location = new System.Drawing.Point(645, 41);
            this.updateKeyButton.Name = "updateKeyButton";
            this.updateKeyButton.Size = new System.Drawing.Size(126, 23);
            this.updateKeyButton.TabIndex = 2;
            this.updateKeyButton.Text = "Update";
            this.updateKeyButton.UseVisualStyleBackColor = true;
            this.updateKeyButton.Click += new System.EventHandler(this.UpdateKeyConfig);
            // 
            // licenseStatusLabel
            // 
            this.licenseStatusLabel.AutoSize = true;
            this.licenseStatusLabel.Location = new System.Drawing.Point(434, 72);
            this.licenseStatusLabel.Name = "licenseStatusLabel";
            this.licenseStatusLabel.Size = new System.Drawing.Size(83, 13);
            this.licenseStatusLabel.TabIndex = 0;
            this.licenseStatusLabel.Text = "License status:";
            // 
            // licenseStatusInfo
            // 
            this.licenseStatusInfo.AutoSize = true;
            this.licenseStatusInfo.Location = new System.Drawing.Point(554, 72);
            this.licenseStatusInfo.Name = "licenseStatusInfo";
            this.licenseStatusInfo.Size = new System.Drawing.Size(71, 13);
            this.licenseStatusInfo.TabIndex = 0;
            this.licenseStatusInfo.Text = "label3";
            // 
            // aboutInfo
            // 
            this.aboutInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            this.aboutInfo.Location = new System.Drawing.Point(21, 21);
            this.aboutInfo.Name = "aboutInfo";
            this.aboutInfo.Size = new System.Drawing.Size(402, 378);
            this.aboutInfo.TabIndex = 0;
            this.aboutInfo.Text = resources.GetString("aboutInfo.Text");
            // 
            // aboutPicture
            // 
            this.aboutPicture.Image = global::MbxMigConf.Properties.Resources.AboutImage;
            this.aboutPicture.Location = new System.Drawing.Point(429, 108);
            this.aboutPicture.Name = "aboutPicture";
            this.aboutPicture.Size = new System.Drawing.Size(342, 333);
            this.aboutPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.aboutPicture.TabIndex = 43;
            this.aboutPicture.TabStop = false;
            // 
            // About
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(790, 400);
            this.Controls.Add(this.migUsersInfo);
            this.Controls.Add(this.totMigMailLabel);
            this.Controls.Add(this.migUsersLabel);
            this.Controls.Add(this.totMigMailInfo);
            this.Controls.Add(this.ValKey);
            this.Controls.Add(this.licenseKeyLabel);
            this.Controls.Add(this.updateKeyButton);
            this.Controls.Add(this.licenseStatusLabel);
            this.Controls.Add(this.licenseStatusInfo);
            this.Controls.Add(this.aboutInfo);
            this.Controls.Add(this.aboutPicture);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "About";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "About";
            ((System.ComponentModel.ISupportInitialize)(this.aboutPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
