/*
 * Runs one mailbox through a staged on-premises move and reports each stage as a row in the status
 * list. It checks that the mailbox exists, looks up the root OU of the accepted domain that
 * matches the account box, and makes sure an existing user is mail-enabled. It then checks
 * permission dependencies against mailboxes already recorded as migrated, and can prepare the
 * mailbox. After adding SMTP addresses it can set remote routing, starts the move and records the
 * result in the SQLite store. moveStatus and the UserExists outcome in result carry forward from
 * stage to stage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace MbxMigConf
{
    public partial class Form3 : Form
    {
        // MailboxItem
        private void nextMailbox()
        {
            // mailbox2Move is a form member, not a local; every later call reads it instead of the
            // text box.
            mailbox2Move = mailboxTextBox.Text;

            // Images.Add appends, so success, error and warning sit at indexes 0, 1 and 2 of the
            // list passed to PopulateStatusList.
            ImageList imagelist = new ImageList();
            imagelist.Images.Add(Properties.Resources.success);
            imagelist.Images.Add(Properties.Resources.error);
            imagelist.Images.Add(Properties.Resources.warning);
            PopulateStatusList(imagelist);

            // Each phase gets a new MbxMigOperations built from the same config, and the previous
            // one is disposed first. Every early return disposes the current instance and calls
            // SetControlsEnabled(true).
            MbxMigLib.MbxMigOperations moperation = new MbxMigLib.MbxMigOperations(config);

            // Each stage adds a row through Exec and then reports through lv1item_update, whose
            // first argument is false on failure and true otherwise.
            Exec(CreateListViewItem(getText(10208)));
            Wait(100);

            // A false result ends the run here, before anything is written to the SQLite store and
            // while moveStatus is still unset.
            bool result = moperation.MailboxExists(mailbox2Move, accountTextBox.Text, true, false, false);

            if (result == false)
            {
                // The row box holds a 1-based number, so 1 is subtracted; for example, row 3 maps
                // to index 2. Convert.ToInt32 throws if the box text is not numeric. GetError()
                // is used as the message when it is non-empty, otherwise the fixed text is shown.
                lv1item_update(false, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.GetError() == "" ? getText(10314) : moperation.GetError());
                moperation.Dispose();
                SetControlsEnabled(true);
                return;
            }

            // moveStatus only advances as stages succeed: Validated here, Prepared after
            // preparation, SMTP or routing, and Started after a successful move. Its last value is
            // the one stored.
            MbxMigLib._MoveStatus moveStatus = MbxMigLib._MoveStatus.Validated;
            lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(10402));
            Wait(500);

            // If no accepted domain matches, domainName stays empty, and that empty value goes on
            // to UserExists, PrepareMailbox and SetRemoteRouting.
            string domainName = "";

            for (int i = 0; i < config.AcceptedDomains.Count; i++)
            {
                // Both sides are lowercased, so a configured "Example.org" matches "example.org"
                // typed in the account box. The break makes the first match win.
                if (config.AcceptedDomains[i].AcceptedDomain.ToLower() == accountTextBox.Text.ToLower())
                {
                    domainName = config.AcceptedDomains[i].RootOU;
                    break;
                }
            }

            moperation.Dispose();
            moperation = new MbxMigLib.MbxMigOperations(config);

            Exec(CreateListViewItem(getText(10472)));
            Wait(100);

            // This overwrites the MailboxExists outcome held in result, which has already been
            // acted on.
            result = moperation.UserExists(mailbox2Move, accountTextBox.Text, domainName, false, false);

            // When the user exists, the code either finds a mail user already present or calls
            // EnableMailUser, and a failure there ends the run. When the user does not exist, only
            // a progress message is written and the run goes on.
            if (result == true)
            {
                lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(10554));
                Wait(500);

                Exec(CreateListViewItem(getText(10634)));
                Wait(100);

                if (moperation.MailUserExists(accountTextBox.Text, mailbox2Move, false, false))
                {
                    lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11168));
                }
                else
                {
                    lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(10738));
                    Wait(500);

                    Exec(CreateListViewItem(getText(10846)));
                    Wait(100);

                    if (moperation.EnableMailUser(accountTextBox.Text, mailbox2Move) == false)
                    {
                        lv1item_update(false, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), getText(10946));
                        moperation.Dispose();
                        SetControlsEnabled(true);
                        return;
                    }

                    lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11066));
                }
            }
            else
            {
                lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11284));
            }

            Wait(500);
            moperation.Dispose();
            moperation = new MbxMigLib.MbxMigOperations(config);

            Exec(CreateListViewItem(getText(11366)));
            Wait(100);

            // All three checks below append to this one list through ref, so their entries
            // accumulate together.
            List<MbxMigLib.MailboxDependencyItem> dependencies = new List<MbxMigLib.MailboxDependencyItem>();
            string sendOnBehalf = string.Empty;

            bool hasSendOnBehalf = moperation.CheckSendOnBehalf(accountTextBox.Text, mailbox2Move, ref dependencies, ref sendOnBehalf, false, false);
            // Send-as is checked against the value CheckSendOnBehalf returned when it returned
            // one; otherwise it is checked against the mailbox itself.
            bool hasSendAs = moperation.CheckSendAs(accountTextBox.Text, sendOnBehalf == string.Empty ? mailbox2Move : sendOnBehalf, ref dependencies, false, false);
            bool hasFullAccess = moperation.CheckFullAccess(accountTextBox.Text, mailbox2Move, ref dependencies, false, false);

            MbxMigLib.SQLite db = new MbxMigLib.SQLite(config.InstallationPath, config.LogType, config.LogPath);
            // The stored value is one comma-separated string: "a, b,c" becomes a, b and c after
            // splitting and trimming. An empty string yields a single empty entry. The Contains
            // check later is exact and case-sensitive.
            List<string> migratedMailboxes = db.GetMigratedMailboxes(accountTextBox.Text).Split(new char[] { ',' }).Select(m => m.Trim()).ToList();
            db.Close();

            moperation.Dispose();
            moperation = new MbxMigLib.MbxMigOperations(config);

            // The dependency list is examined only when at least one check returned true;
            // otherwise a no-dependency message is written and the run continues.
            if (hasSendOnBehalf | hasSendAs | hasFullAccess)
            {
                List<MbxMigLib.MailboxDependencyItem> openDependencies = new List<MbxMigLib.MailboxDependencyItem>();

                foreach (MbxMigLib.MailboxDependencyItem dependency in dependencies)
                {
                    // Dependencies whose mailbox is already in the migrated list are dropped; only
                    // the rest are checked live.
                    if (!migratedMailboxes.Contains(dependency.Mailbox))
                    {
                        openDependencies.Add(dependency);
                    }
                }

                bool allReady = true;

                foreach (MbxMigLib.MailboxDependencyItem dependency in openDependencies)
                {
                    // A remaining dependency counts as ready when MailboxExists finds it, and it
                    // is flagged AlreadyMoved. A single miss clears allReady, but the loop still
                    // checks and flags every entry.
                    if (moperation.MailboxExists(dependency.Mailbox, accountTextBox.Text, false, false, false))
                    {
                        dependency.AlreadyMoved = true;
                    }
                    else
                    {
                        allReady = false;
                    }
                }

                if (allReady == false)
                {
                    // This overload also receives openDependencies, so the failure row carries
                    // every open dependency, both the flagged and the unflagged ones.
                    lv1item_update(false, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), getText(11460), openDependencies);
                    moperation.Dispose();
                    SetControlsEnabled(true);
                    return;
                }

                lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11540));
            }
            else
            {
                lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11642));
            }

            // The pre-migration task runs only when a script is configured. Its return value is
            // not checked, so it cannot stop the run.
            if (config.preMigrationScript != "")
            {
                moperation.RunPreMigrationTask(mailbox2Move, accountTextBox.Text, userPrincipalNameTextBox.Text);
            }

            Wait(500);
            moperation.Dispose();
            moperation = new MbxMigLib.MbxMigOperations(config);

            if (prepareCheckBox.Checked)
            {
                Exec(CreateListViewItem(getText(11710)));
                Wait(100);

                // On failure the message comes from GetError(), which the operations object
                // sets.
                if (moperation.PrepareMailbox(mailbox2Move, accountTextBox.Text, domainName) == false)
                {
                    lv1item_update(false, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.GetError());
                    moperation.Dispose();
                    SetControlsEnabled(true);
                    return;
                }

                moveStatus = MbxMigLib._MoveStatus.Prepared;
                lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11760));
                Wait(500);
            }

            Exec(CreateListViewItem(getText(11820)));
            Wait(100);

            string emails = "";
            string userDN = "";

            // This stage runs whether or not prepare was checked. emails is shown in the success
            // message between two fixed texts, and userDN becomes the first argument of
            // SetRemoteRouting.
            if (moperation.AddSMTP2PreparedMailbox(mailbox2Move, accountTextBox.Text, userPrincipalNameTextBox.Text, ref emails, ref userDN) == false)
            {
                lv1item_update(false, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.GetError());
                moperation.Dispose();
                SetControlsEnabled(true);
                return;
            }

            moveStatus = MbxMigLib._MoveStatus.Prepared;
            lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11876) + emails + getText(11882));

            // Prepare-only mode records the Prepared state, marks the mailbox as moved and ends
            // with SetControlsEnabled(true). The full run ends with SetControlsEnabled(false).
            if (prepareCheckBox.Checked && !continueCheckBox.Checked)
            {
                moperation.Dispose();

                MbxMigLib.SQLite dbPrepared = new MbxMigLib.SQLite(config.InstallationPath, config.LogType, config.LogPath);
                // This writes the same record as the full run, with moveStatus at Prepared because
                // the move itself never starts.
                dbPrepared.AddMailbox(mailbox2Move, accountTextBox.Text, GetTargetDatabaseValue(operatorComboBox.SelectedIndex), moveStatus, Newtonsoft.Json.JsonConvert.SerializeObject(currentWave), 0);
                dbPrepared.Close();

                mailboxMoved = true;
                SetControlsEnabled(true);
                return;
            }

            Wait(2000);

            // At this point result still holds the outcome of UserExists. Target settings
            // are therefore applied only when that domain check returned false and both target
            // credentials are non-empty.
            if (config.RemoteUserName != "" && config.RemotePassword != "" && result == false)
            {
                Exec(CreateListViewItem(getText(11932)));
                Wait(100);

                // The credentials passed here are the two config values just checked as non-empty.
                if (moperation.SetRemoteRouting(userDN, accountTextBox.Text, domainName, config.RemoteUserName, config.RemotePassword) == false)
                {
                    lv1item_update(false, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.GetError());
                    moperation.Dispose();
                    SetControlsEnabled(true);
                    return;
                }

                moveStatus = MbxMigLib._MoveStatus.Prepared;
                lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11984));
                Wait(500);
            }

            moperation.Dispose();
            moperation = new MbxMigLib.MbxMigOperations(config);

            Exec(CreateListViewItem(getText(12048)));
            Wait(100);

            // A false return only writes an error row; it does not return early, so the steps
            // below still run.
            if (moperation.MoveMailbox(mailbox2Move, accountTextBox.Text, GetTargetDatabaseValue(operatorComboBox.SelectedIndex), userPrincipalNameTextBox.Text, targetTextBox.Text, migrationId.ToString(), currentWave, false, false))
            {
                moveStatus = MbxMigLib._MoveStatus.Started;
                lv1item_update(true, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(12132));
            }
            else
            {
                lv1item_update(false, ListViewItem(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.GetError());
            }

            moperation.Dispose();

            // The record is written after either outcome. moveStatus is Started after a successful
            // move and otherwise still Prepared, since the SMTP stage always sets it. currentWave
            // is stored as JSON.
            MbxMigLib.SQLite db3 = new MbxMigLib.SQLite(config.InstallationPath, config.LogType, config.LogPath);
            db3.AddMailbox(mailbox2Move, accountTextBox.Text, GetTargetDatabaseValue(operatorComboBox.SelectedIndex), moveStatus, Newtonsoft.Json.JsonConvert.SerializeObject(currentWave), 0);
            db3.Close();

            mailboxMoved = true;
            // mailboxMoved is set after both success and failure of MoveMailbox.
            SetControlsEnabled(false);
        }
    }
}
