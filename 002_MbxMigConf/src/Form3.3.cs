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
            // The mailbox name is read once, so later edits to the text box do not affect this
            // run.
            mailbox2Move = mailboxTextBox.Text;

            // Image indexes follow the add order: 0 for success, 1 for error, 2 for warning.
            ImageList imagelist = new ImageList();
            imagelist.Images.Add(Properties.Resources.success);
            imagelist.Images.Add(Properties.Resources.error);
            imagelist.Images.Add(Properties.Resources.warning);
            setStatusImages(imagelist);

            MbxMigLib.MbxMigOperations moperation = new MbxMigLib.MbxMigOperations(config);

            addOutput(timestamped(getText(10208)));
            waitFor(100);

            bool result = moperation.CheckMailbox(mailbox2Move, accountTextBox.Text, true, false, false);

            if (result == false)
            {
                // The row box holds a 1-based number, so 1 is subtracted; for example, row 3 maps
                // to index 2. Convert.ToInt32 throws if the box text is not numeric. mailboxError
                // is used as the message when it is non-empty, otherwise the fixed text is shown.
                changeDataGridView(false, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.mailboxError == "" ? getText(10314) : moperation.mailboxError);
                moperation.Disconnect();
                setMigrationDone(true);
                return;
            }

            MbxMigLib._MoveStatus moveStatus = MbxMigLib._MoveStatus.Validated;
            changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(10402));
            waitFor(500);

            string domainName = "";

            // Takes the first accepted domain whose account matches case-insensitively. If none
            // matches, domainName stays empty and is passed on unchanged.
            for (int i = 0; i < config.AcceptedDomains.Count; i++)
            {
                if (config.AcceptedDomains[i].Account.ToLower() == accountTextBox.Text.ToLower())
                {
                    domainName = config.AcceptedDomains[i].DomainName;
                    break;
                }
            }

            // Each phase disconnects and builds a fresh operations object, so no session state
            // carries over between checks.
            moperation.Disconnect();
            moperation = new MbxMigLib.MbxMigOperations(config);

            addOutput(timestamped(getText(10472)));
            waitFor(100);

            result = moperation.CheckMailboxDomain(mailbox2Move, accountTextBox.Text, domainName, false, false);

            if (result == true)
            {
                changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(10554));
                waitFor(500);

                addOutput(timestamped(getText(10634)));
                waitFor(100);

                if (moperation.CheckTargetMailbox(accountTextBox.Text, mailbox2Move, false, false))
                {
                    changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11168));
                }
                else
                {
                    changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(10738));
                    waitFor(500);

                    addOutput(timestamped(getText(10846)));
                    waitFor(100);

                    if (moperation.PrepareTargetMailbox(accountTextBox.Text, mailbox2Move) == false)
                    {
                        changeDataGridView(false, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), getText(10946));
                        moperation.Disconnect();
                        setMigrationDone(true);
                        return;
                    }

                    changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11066));
                }
            }
            else
            {
                changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11284));
            }

            waitFor(500);
            moperation.Disconnect();
            moperation = new MbxMigLib.MbxMigOperations(config);

            addOutput(timestamped(getText(11366)));
            waitFor(100);

            List<MbxMigLib.MailboxDependencyItem> dependencies = new List<MbxMigLib.MailboxDependencyItem>();
            string sendOnBehalf = string.Empty;

            bool hasSendOnBehalf = moperation.CheckSendOnBehalf(accountTextBox.Text, mailbox2Move, ref dependencies, ref sendOnBehalf, false, false);
            // Send-as is checked against the value CheckSendOnBehalf returned in sendOnBehalf when
            // it is non-empty. Otherwise it is checked against the mailbox being moved.
            bool hasSendAs = moperation.CheckSendAs(accountTextBox.Text, sendOnBehalf == string.Empty ? mailbox2Move : sendOnBehalf, ref dependencies, false, false);
            bool hasFullAccess = moperation.CheckFullAccess(accountTextBox.Text, mailbox2Move, ref dependencies, false, false);

            MbxMigLib.SQLite db = new MbxMigLib.SQLite(config.projectName, config.fqdn, config.configXmlFile);
            // The stored list is comma-separated and each entry is trimmed. An empty result still
            // gives a list with one empty entry. Later lookups are exact, case-sensitive string
            // matches.
            List<string> migratedMailboxes = db.getMigratedMailboxes(accountTextBox.Text).Split(new char[] { ',' }).Select(m => m.Trim()).ToList();
            db.disconnect();

            moperation.Disconnect();
            moperation = new MbxMigLib.MbxMigOperations(config);

            if (hasSendOnBehalf | hasSendAs | hasFullAccess)
            {
                List<MbxMigLib.MailboxDependencyItem> openDependencies = new List<MbxMigLib.MailboxDependencyItem>();

                foreach (MbxMigLib.MailboxDependencyItem dependency in dependencies)
                {
                    // Dependencies whose mailbox is already recorded as migrated are dropped. Only
                    // the remaining ones are checked again.
                    if (!migratedMailboxes.Contains(dependency.Mailbox))
                    {
                        openDependencies.Add(dependency);
                    }
                }

                bool allReady = true;

                // The loop does not stop at the first failure. Every open dependency gets its
                // Ready flag, so the grid can show the complete list with per-item state.
                foreach (MbxMigLib.MailboxDependencyItem dependency in openDependencies)
                {
                    if (moperation.CheckMailbox(dependency.Mailbox, accountTextBox.Text, false, false, false))
                    {
                        dependency.Ready = true;
                    }
                    else
                    {
                        allReady = false;
                    }
                }

                if (allReady == false)
                {
                    changeDataGridViewDependencies(false, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), getText(11460), openDependencies);
                    moperation.Disconnect();
                    setMigrationDone(true);
                    return;
                }

                changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11540));
            }
            else
            {
                changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11642));
            }

            // The pre-migration script runs only after all dependency checks have passed, and only
            // when a script is configured.
            if (config.preMigrationScript != "")
            {
                moperation.RunPreMigrationTask(mailbox2Move, accountTextBox.Text, userPrincipalNameTextBox.Text);
            }

            waitFor(500);
            moperation.Disconnect();
            moperation = new MbxMigLib.MbxMigOperations(config);

            if (prepareCheckBox.Checked)
            {
                addOutput(timestamped(getText(11710)));
                waitFor(100);

                // On failure the message comes from mailboxError, which the operations object
                // sets.
                if (moperation.PrepareMailbox(mailbox2Move, accountTextBox.Text, domainName) == false)
                {
                    changeDataGridView(false, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.mailboxError);
                    moperation.Disconnect();
                    setMigrationDone(true);
                    return;
                }

                moveStatus = MbxMigLib._MoveStatus.Prepared;
                changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11760));
                waitFor(500);
            }

            addOutput(timestamped(getText(11820)));
            waitFor(100);

            string emails = "";
            string userDN = "";

            if (moperation.AddSMTP2PreparedMailbox(mailbox2Move, accountTextBox.Text, userPrincipalNameTextBox.Text, ref emails, ref userDN) == false)
            {
                changeDataGridView(false, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.mailboxError);
                moperation.Disconnect();
                setMigrationDone(true);
                return;
            }

            // Status becomes Prepared here even when the prepare checkbox is unchecked, because
            // SMTP addresses were added to the mailbox.
            moveStatus = MbxMigLib._MoveStatus.Prepared;
            changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11876) + emails + getText(11882));

            // Prepare-only mode records the Prepared state, marks the mailbox as moved and ends
            // with setMigrationDone(true). The full run ends with setMigrationDone(false).
            if (prepareCheckBox.Checked && !continueCheckBox.Checked)
            {
                moperation.Disconnect();

                MbxMigLib.SQLite dbPrepared = new MbxMigLib.SQLite(config.projectName, config.fqdn, config.configXmlFile);
                dbPrepared.writeMailbox2DB(mailbox2Move, accountTextBox.Text, getUserName(operatorComboBox.Text), moveStatus, currentWave.Name, 0);
                dbPrepared.disconnect();

                mailboxMoved = true;
                setMigrationDone(true);
                return;
            }

            // Pauses two seconds before target settings and the move start.
            waitFor(2000);

            // At this point result still holds the outcome of CheckMailboxDomain. Target settings
            // are therefore applied only when that domain check returned false and both target
            // credentials are non-empty.
            if (config.targetUser != "" && config.targetPassword != "" && result == false)
            {
                addOutput(timestamped(getText(11932)));
                waitFor(100);

                if (moperation.ApplyTargetSettings(userDN, accountTextBox.Text, domainName, config.targetUser, config.targetPassword) == false)
                {
                    changeDataGridView(false, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.mailboxError);
                    moperation.Disconnect();
                    setMigrationDone(true);
                    return;
                }

                moveStatus = MbxMigLib._MoveStatus.Prepared;
                changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(11984));
                waitFor(500);
            }

            moperation.Disconnect();
            moperation = new MbxMigLib.MbxMigOperations(config);

            addOutput(timestamped(getText(12048)));
            waitFor(100);

            // If the move does not start, moveStatus keeps the last stage reached (Validated or
            // Prepared). That stage is still written to the database below.
            if (moperation.StartMigration(mailbox2Move, accountTextBox.Text, getUserName(operatorComboBox.Text), userPrincipalNameTextBox.Text, targetTextBox.Text, migrationId.ToString(), currentWave, false, false))
            {
                moveStatus = MbxMigLib._MoveStatus.Started;
                changeDataGridView(true, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(5636), getText(12132));
            }
            else
            {
                changeDataGridView(false, getRowIndex(Convert.ToInt32(rowNumberTextBox.Text) - 1), getText(10296), moperation.mailboxError);
            }

            moperation.Disconnect();

            MbxMigLib.SQLite db3 = new MbxMigLib.SQLite(config.projectName, config.fqdn, config.configXmlFile);
            db3.writeMailbox2DB(mailbox2Move, accountTextBox.Text, getUserName(operatorComboBox.Text), moveStatus, currentWave.Name, 0);
            db3.disconnect();

            mailboxMoved = true;
            setMigrationDone(false);
        }
    }
}
