using System;
using System.Threading;
using System.Windows.Forms;
using MbxMigLib;
using Newtonsoft.Json;

namespace MbxMigConf
{
    public partial class Form1 : Form
    {

        private void simpleButton5_Click(int e)
        {
            string upn;

            Cursor.Current = Cursors.WaitCursor;

            // Assumes one user is selected; column 1 holds the UPN used as the record key together
            // with the selected domain.
            upn = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;

            using (SQLite mySqliteDB = new MbxMigLib.SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath))
            {

                if (mySqliteDB.DeleteMailbox(upn, DX3Xp2fehh.SelectedItem.ToString()))
                {
                    // The status filter is passed as empty when the selected entry is the
                    // pending-deleted one, so the refresh is not narrowed to it.
                    this.UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
                }
            }

            Cursor.Current = Cursors.Default;

        }

        private void simpleButton3_Click(int e)
        {
            string upn;

            upn = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;

            Form7 editPlan = new Form7(a1qX5elFMq, DX3Xp2fehh.SelectedItem.ToString(), upn, "", false, false);

            editPlan.set_license_override( false);
            editPlan.StartPosition = FormStartPosition.CenterParent;

            // The plan label refreshes only when the dialog closes with OK; cancelling leaves it
            // as it was.
            if (editPlan.ShowDialog() == DialogResult.OK)
            {
                this.UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
            }
        }

        private void populateExistingUser(int migrationStatus, bool forceMove = false)
            {

            string upn;
            string emailAdress;
            MbxMigOperations mbxMigOperations;
            bool canMove = false;

            Cursor.Current = Cursors.WaitCursor;

            upn = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;
            emailAdress = E15XwKIfAF.SelectedItems[0].SubItems[6].Text;

            MoveParameters moveParameters;

            int p;
            string domain;
            string userStatus;
            string ssn;

            // The address column may carry a prefix such as "SMTP: user@x"; everything from two
            // characters past the colon is kept, so the prefix must be followed by exactly one
            // space.
            p = emailAdress.IndexOf(':');

            if (p != -1)
            {
                emailAdress = emailAdress.Substring(p + 2);
            }

            mbxMigOperations = new MbxMigLib.MbxMigOperations(a1qX5elFMq);

            canMove = true;

            // Target-domain validation runs only for an on-premises target with both source
            // controller and source domain set; otherwise canMove stays true and the move goes
            // ahead unchecked.
            if (a1qX5elFMq.SourceDC != "" && a1qX5elFMq.SourceDomain != "" && a1qX5elFMq.TargetServerType == 0)
            {
                using (SQLite mySqliteDB = new MbxMigLib.SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath))
                {
                    userStatus = mySqliteDB.GetSAMaccountName(upn, DX3Xp2fehh.SelectedItem.ToString());
                }

                ssn = "";

                // The stored account name is preferred; the source directory is queried only when
                // the database holds nothing for this user.
                if (userStatus == "")
                {
                    mbxMigOperations.GetUserSystemStatusByUPN(upn, DX3Xp2fehh.SelectedItem.ToString(), ref userStatus, ref ssn);
                }

                domain = "";

                // Accepted domains are matched case-insensitively against the selected domain and
                // the first match wins; with no match the domain passed on stays empty.
                for (int i = 0; i < a1qX5elFMq.AcceptedDomains.Count; i++)
                {
                    if (a1qX5elFMq.AcceptedDomains[i].AcceptedDomain.ToLower() == DX3Xp2fehh.SelectedItem.ToString().ToLower())
                    {
                        domain = a1qX5elFMq.AcceptedDomains[i].TargetDomain;
                        break;
                    }
                }

                canMove = mbxMigOperations.CheckIfTargetDomainValid(userStatus, DX3Xp2fehh.SelectedItem.ToString(), domain, a1qX5elFMq.SourceDC, a1qX5elFMq.SourceDomain);
            }


            if (canMove)
            {
                using (SQLite mySqliteDB = new MbxMigLib.SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath))
                {
                    moveParameters = JsonConvert.DeserializeObject<MoveParameters>(mySqliteDB.GetMoveParameters(upn, DX3Xp2fehh.SelectedItem.ToString()));

                    bool moved = false;

                    // Engine 0 goes through approval and engine 1 moves automatically; any other
                    // engine value leaves moved false and shows the last error.
                    if (a1qX5elFMq.MigrationEngine == 0)
                    {
                        // For an on-premises target the default target domain is used; for other
                        // targets the selected domain itself is the target.
                        moved = mbxMigOperations.moveApproved(upn, DX3Xp2fehh.SelectedItem.ToString(), emailAdress,
                            a1qX5elFMq.TargetServerType == 0 ? a1qX5elFMq.TargetDomain : DX3Xp2fehh.SelectedItem.ToString(),
                            a1qX5elFMq.ExchangeAuthentication, a1qX5elFMq.TargetExchange, moveParameters, forceMove, a1qX5elFMq.TargetServerType != 0);
                    }
                    else if (a1qX5elFMq.MigrationEngine == 1)
                    {
                        moved = mbxMigOperations.moveAutomatic(upn, DX3Xp2fehh.SelectedItem.ToString(), emailAdress,
                            a1qX5elFMq.TargetServerType == 0 ? a1qX5elFMq.TargetDomain : DX3Xp2fehh.SelectedItem.ToString(),
                            a1qX5elFMq.ExchangeAuthentication, a1qX5elFMq.TargetExchange, moveParameters, forceMove, true, Convert.ToBoolean(a1qX5elFMq.CheckLicenses));
                    }

                    if (moved)
                    {
                        if (mySqliteDB.UpdateMailbox(upn, DX3Xp2fehh.SelectedItem.ToString(), _MoveStatus.Pending))
                        {
                            this.UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
                        }
                    }
                    else
                    {
                        // A forced move reports its outcome as information under the viewer header
                        // rather than as an error, since the caller asked to push past checks.
                        MessageBox.Show(mbxMigOperations.GetError(), forceMove ? Properties.Resources.ViwerHeader : Application.ProductName, MessageBoxButtons.OK, forceMove ? MessageBoxIcon.Information : MessageBoxIcon.Hand);
                    }
                }
            }

            // Reached on every path, including when canMove is false, so the operations object is
            // always released here.
            mbxMigOperations.Dispose();

            Cursor.Current = Cursors.Default;

        }

        private void cmdDelNewUsers(int e)
        {
            string upn;
            string error;

            MbxMigOperations mbxMigOperations;

            Cursor.Current = Cursors.WaitCursor;

            upn = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;

            // Nothing is deleted unless the user confirms; declining only resets the cursor.
            if (MessageBox.Show(string.Format(Properties.Resources.UG2JX_IrD, upn), Properties.Resources.SecurityAndCompliance, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                if (a1qX5elFMq.TargetServerType == 0)
                {
                    mbxMigOperations = new MbxMigLib.MbxMigOperations(a1qX5elFMq.TargetExchange, a1qX5elFMq.TargetExchangeAdmin, a1qX5elFMq.TargetExchangeAdminPwd, a1qX5elFMq.LogType, a1qX5elFMq.LogPath);

                    error = string.Empty;

                    // The legacy DN filled in here is passed to DeleteX500FromSourceMailbox below,
                    // even when the deletion itself failed.
                    if (mbxMigOperations.DeleteUser(upn, DX3Xp2fehh.SelectedItem.ToString(), ref error))
                    {
                        using (SQLite mySqliteDB = new MbxMigLib.SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath))
                        {
                            if (mySqliteDB.DeleteMailbox(upn, DX3Xp2fehh.SelectedItem.ToString()))
                            {
                                this.UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(mbxMigOperations.GetError(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }

                    mbxMigOperations.Dispose();

                    // With engine 0 the deletion is finished whether or not DeleteUser succeeded,
                    // using a fresh operations object built from the full settings rather than the
                    // Exchange credentials.
                    if (a1qX5elFMq.MigrationEngine == 0)
                    {
                        mbxMigOperations = new MbxMigLib.MbxMigOperations(a1qX5elFMq);

                        mbxMigOperations.DeleteX500FromSourceMailbox(upn, DX3Xp2fehh.SelectedItem.ToString(), error);

                        mbxMigOperations.Dispose();
                    }
                }
                else if (a1qX5elFMq.TargetServerType == 1)
                {
                    mbxMigOperations = new MbxMigLib.MbxMigOperations(a1qX5elFMq);

                    if (mbxMigOperations.RemoveUser(upn, DX3Xp2fehh.SelectedItem.ToString()))
                    {
                        using (SQLite mySqliteDB = new MbxMigLib.SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath))
                        {
                            if (mySqliteDB.DeleteMailbox(upn, DX3Xp2fehh.SelectedItem.ToString()))
                            {
                                this.UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(mbxMigOperations.GetError(), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }

                    mbxMigOperations.Dispose();
                }
            }

            Cursor.Current = Cursors.Default;

            return;
        }

        /// <summary>
        /// Pumps pending UI messages once before blocking, so the form repaints before the sleep;
        /// messages arriving during the sleep wait until it ends.
        /// </summary>
        private void waitWithEvents(int milliseconds)
        {
            Application.DoEvents();
            Thread.Sleep(milliseconds);
        }

        private void btnLogUserConguration_Click(int e)
        {
            string upn;
            AcceptedDomainDetailItem acceptedDomain;

            Cursor.Current = Cursors.WaitCursor;

            upn = E15XwKIfAF.SelectedItems[0].SubItems[1].Text;

            using (SQLite mySqliteDB = new MbxMigLib.SQLite(a1qX5elFMq.InstallationPath, a1qX5elFMq.LogType, a1qX5elFMq.LogPath))
            {


               // The stored domain details decide which logs run; a null result skips both logs
               // and the status refresh.
               acceptedDomain = JsonConvert.DeserializeObject<AcceptedDomainDetailItem>(mySqliteDB.GetAcceptedDomainDetail(DX3Xp2fehh.SelectedItem.ToString()));
            }


            if (acceptedDomain != null)
            {
                MbxMigOperations mbxMigOperations = new MbxMigLib.MbxMigOperations(a1qX5elFMq);



                // The source log passes the global update-addresses setting, while the cloud log
                // below always passes false for it.
                if (acceptedDomain.Source != string.Empty)
                    mbxMigOperations.LogTargetUpdate(DX3Xp2fehh.SelectedItem.ToString(), upn, acceptedDomain.Source, true, Convert.ToBoolean(a1qX5elFMq.UpdateTargetAddresses));

                // Half a second separates the source log from the cloud log.
                waitWithEvents(500);

                if (acceptedDomain.SourceCloud != string.Empty)
                    mbxMigOperations.LogUpdateQueueCloud(DX3Xp2fehh.SelectedItem.ToString(), upn, acceptedDomain.SourceCloud, true, false);

                this.UpdateMigrationJobs(vnXXypCUte.Text, BGnXEtsjxX.SelectedIndex, NX5XHVHSHd.SelectedItems[0].SubItems[1].Text == Properties.Resources.PendingDeleted ? "" : NX5XHVHSHd.SelectedItems[0].SubItems[1].Text);

                mbxMigOperations.Dispose();
            }

            Cursor.Current = Cursors.Default;
        }
    }
}
