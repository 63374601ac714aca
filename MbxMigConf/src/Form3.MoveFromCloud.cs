/*
 * Runs a mailbox move step by step, showing each step as a row in lvMoveSteps that is added as
 * pending and then marked ok or error. It checks the mailbox in the chosen target forest and finds
 * or enables the target recipient. It then checks send-on-behalf, send-as and full-access
 * dependencies against mailboxes already recorded as migrated. After that it can prepare the
 * mailbox, adds addresses, copies permissions and attributes, may set remote routing, and finally
 * requests the move. A new MbxMigOperations is created between phases and disposed before each
 * return, and the reached status is saved through SQLite only when the run stops after preparing
 * or after the move request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MbxMigLib;


namespace MbxMigConf
{
	public partial class Form3 : Form
	{
		/// <summary>
		/// Every step follows one pattern: Exec adds a row built by CreateListViewItem, a short
		/// Wait follows, and lv1item_update then marks the last row (Items.Count - 1), so steps
		/// must be added strictly in order with one row pending at a time.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartMoveForeground()
		{
			this.mailbox2Move = this.txtMailbox2Move.Text;
			// The images are added in the order waiting, ok, error, so the ImageList gives them
			// indexes 0, 1 and 2.
			ImageList imageList = new ImageList();
			imageList.Images.Add(Properties.Resources.StepWaiting);
			imageList.Images.Add(Properties.Resources.StepOk);
			imageList.Images.Add(Properties.Resources.StepError);
			this.PopulateStatusList(imageList);
			MbxMigOperations mbxMigOperations = new MbxMigOperations(this.Config);
			this.Exec(this.CreateListViewItem(GetString(10208)));
			this.Wait(100);
			bool success = mbxMigOperations.MailboxExists(this.mailbox2Move, this.cmbTargetForest.Text, true, true, Convert.ToBoolean(this.Config.IgnoreWarnings));
			if (!success)
			{
				// If GetError returns an empty string, a fixed message is shown instead, so the
				// error row never shows a blank reason.
				this.lv1item_update(false, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(10296), mbxMigOperations.GetError() == "" ? GetString(10314) : mbxMigOperations.GetError());
				mbxMigOperations.Dispose();
				this.SetControlsEnabled(true);
				return;
			}
			_MoveStatus status = _MoveStatus.Validated;
			this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(10402));
			this.Wait(500);
			// The first configured accepted domain whose trimmed, lower-cased text equals the
			// lower-cased target forest text wins; for example " Contoso.com " matches
			// "contoso.com" and yields "Contoso.com". If nothing matches, targetDomain stays empty
			// for the later calls.
			string targetDomain = "";
			for (int i = 0; i < this.Config.AcceptedDomains.Count; i++)
			{
				if (this.Config.AcceptedDomains[i].AcceptedDomain.Trim().ToLower() == this.cmbTargetForest.Text.ToLower())
				{
					targetDomain = this.Config.AcceptedDomains[i].AcceptedDomain.Trim();
					break;
				}
			}
			mbxMigOperations.Dispose();
			mbxMigOperations = new MbxMigOperations(this.Config);
			this.Exec(this.CreateListViewItem(GetString(10472)));
			this.Wait(100);
			// From here on success holds only the UserExists result, because nothing below assigns
			// it again.
			success = mbxMigOperations.UserExists(this.mailbox2Move, this.cmbTargetForest.Text, targetDomain, false, false);
			bool targetMissing = false;
			if (success)
			{
				this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(10554));
				this.Wait(500);
				this.Exec(this.CreateListViewItem(GetString(10634)));
				this.Wait(100);
				// When a mail user already exists it is re-enabled with EnableMailUserEx and the
				// row is marked ok without testing a result; otherwise EnableMailUser is tried and
				// a false result stops the run.
				if (mbxMigOperations.MailUserExists(this.cmbTargetForest.Text, this.mailbox2Move, false, false))
				{
					this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(11168));
					this.Wait(500);
					this.Exec(this.CreateListViewItem(GetString(12180)));
					this.Wait(100);
					mbxMigOperations.EnableMailUserEx(this.cmbTargetForest.Text, this.mailbox2Move);
					this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(12284));
				}
				else
				{
					this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(10738));
					this.Wait(500);
					this.Exec(this.CreateListViewItem(GetString(10846)));
					this.Wait(100);
					if (!mbxMigOperations.EnableMailUser(this.cmbTargetForest.Text, this.mailbox2Move))
					{
						this.lv1item_update(false, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(10296), GetString(10946));
						mbxMigOperations.Dispose();
						this.SetControlsEnabled(true);
						return;
					}
					this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(11066));
				}
			}
			else
			{
				// A missing target user is marked ok rather than error, and targetMissing records
				// it so that PrepareMailbox can run later.
				this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(11284));
				targetMissing = true;
			}
			this.Wait(500);
			mbxMigOperations.Dispose();
			mbxMigOperations = new MbxMigOperations(this.Config);
			this.Exec(this.CreateListViewItem(GetString(11366)));
			this.Wait(100);
			List<MailboxDependencyItem> dependencies = new List<MailboxDependencyItem>();
			string sendOnBehalfOwner = string.Empty;
			// Send-on-behalf is checked first because it may fill sendOnBehalfOwner; when it does,
			// the send-as check runs against that owner instead of the moved mailbox. All three
			// checks append to the same dependencies list by ref.
			bool hasSendOnBehalf = mbxMigOperations.CheckSendOnBehalf(this.cmbTargetForest.Text, this.mailbox2Move, ref dependencies, ref sendOnBehalfOwner, true, Convert.ToBoolean(this.Config.IgnoreWarnings));
			bool hasSendAs = mbxMigOperations.CheckSendAs(this.cmbTargetForest.Text, sendOnBehalfOwner == string.Empty ? this.mailbox2Move : sendOnBehalfOwner, ref dependencies, true, Convert.ToBoolean(this.Config.IgnoreWarnings));
			bool hasFullAccess = mbxMigOperations.CheckFullAccess(this.cmbTargetForest.Text, this.mailbox2Move, ref dependencies, true, Convert.ToBoolean(this.Config.IgnoreWarnings));
			object primaryPermissions = mbxMigOperations.GetMailboxPermissions(this.mailbox2Move, this.cmbTargetForest.Text, GetString(12388), true, Convert.ToBoolean(this.Config.IgnoreWarnings));
			// The second permission set may come back null, which is tested before it is applied.
			object secondaryPermissions = mbxMigOperations.GetMailboxPermissions(this.mailbox2Move, this.cmbTargetForest.Text, GetString(12416), true, Convert.ToBoolean(this.Config.IgnoreWarnings));
			SQLite sqlite = new SQLite(this.Config.InstallationPath, this.Config.LogType, this.Config.LogPath);
			// The migrated list arrives as one comma-separated string and is split and trimmed, so
			// "a, b" becomes "a" and "b"; the later Contains test needs an exact, case-sensitive
			// match.
			List<string> migratedMailboxes = sqlite.GetMigratedMailboxes(this.cmbTargetForest.Text).Split(new char[] { ',' }).Select(s => s.Trim()).ToList();
			sqlite.Close();
			mbxMigOperations.Dispose();
			mbxMigOperations = new MbxMigOperations(this.Config);
			if (hasSendOnBehalf | hasSendAs | hasFullAccess)
			{
				// Only dependencies not already recorded as migrated are checked in the target
				// forest; each one found there is flagged AlreadyMoved, and if any is missing the
				// run stops and the pending list is passed to the error row.
				List<MailboxDependencyItem> pendingDependencies = new List<MailboxDependencyItem>();
				foreach (MailboxDependencyItem dependency in dependencies)
				{
					if (!migratedMailboxes.Contains(dependency.Mailbox))
					{
						pendingDependencies.Add(dependency);
					}
				}
				bool allDependenciesFound = true;
				foreach (MailboxDependencyItem dependency in pendingDependencies)
				{
					if (mbxMigOperations.MailboxExists(dependency.Mailbox, this.cmbTargetForest.Text, false, false, false))
					{
						dependency.AlreadyMoved = true;
					}
					else
					{
						allDependenciesFound = false;
					}
				}
				if (!allDependenciesFound)
				{
					this.lv1item_update(false, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(10296), GetString(11460), pendingDependencies);
					mbxMigOperations.Dispose();
					this.SetControlsEnabled(true);
					return;
				}
				this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(11540));
			}
			else
			{
				this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(11642));
			}
			// The move runs only when ForceOrganizationalUnit is set, but the unit used is the one
			// typed in txtOrganizationalUnit.
			if (this.Config.ForceOrganizationalUnit != "")
			{
				mbxMigOperations.MoveToOrganizationalUnit(this.mailbox2Move, this.cmbTargetForest.Text, this.txtOrganizationalUnit.Text);
			}
			this.Wait(500);
			mbxMigOperations.Dispose();
			mbxMigOperations = new MbxMigOperations(this.Config);
			if (this.chkPrepareMailbox.Checked)
			{
				this.Exec(this.CreateListViewItem(GetString(11710)));
				this.Wait(100);
				// PrepareMailbox is called only when the target user was missing; when the user
				// existed, the step is marked ok and status becomes Prepared without calling it.
				if (targetMissing && !mbxMigOperations.PrepareMailbox(this.mailbox2Move, this.cmbTargetForest.Text, targetDomain))
				{
					this.lv1item_update(false, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(10296), mbxMigOperations.GetError());
					mbxMigOperations.Dispose();
					this.SetControlsEnabled(true);
					return;
				}
				status = _MoveStatus.Prepared;
				this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(11760));
				this.Wait(500);
			}
			this.Exec(this.CreateListViewItem(GetString(11820)));
			this.Wait(100);
			string preparedAddress = "";
			string routingAddress = "";
			// Permissions and attributes are applied before prepared is tested, so they are
			// attempted even when adding the address fails. routingAddress is filled here for the
			// remote routing step.
			bool prepared = mbxMigOperations.AddSMTP2PreparedMailbox(this.mailbox2Move, this.cmbTargetForest.Text, this.txtOrganizationalUnit.Text, ref preparedAddress, ref routingAddress);
			mbxMigOperations.SetMailboxPermissions(this.cmbTargetForest.Text, this.mailbox2Move, primaryPermissions, GetString(12388), false, false, false);
			if (secondaryPermissions != null)
			{
				mbxMigOperations.SetMailboxPermissions(this.cmbTargetForest.Text, this.mailbox2Move, secondaryPermissions, GetString(12416), false, false, false);
			}
			mbxMigOperations.CopyMailboxAttributes(this.mailbox2Move, this.cmbTargetForest.Text);
			if (!prepared)
			{
				this.lv1item_update(false, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(10296), mbxMigOperations.GetError());
				mbxMigOperations.Dispose();
				this.SetControlsEnabled(true);
				return;
			}
			status = _MoveStatus.Prepared;
			// The row text is built from two fixed strings with preparedAddress placed between
			// them.
			this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(11876) + preparedAddress + GetString(11882));
			// Prepare-only mode: the mailbox is saved with status Prepared and the run ends with
			// the controls enabled again.
			if (this.chkPrepareMailbox.Checked && !this.chkStartMove.Checked)
			{
				mbxMigOperations.Dispose();
				SQLite preparedDatabase = new SQLite(this.Config.InstallationPath, this.Config.LogType, this.Config.LogPath);
				preparedDatabase.AddMailbox(this.mailbox2Move, this.cmbTargetForest.Text, (string)GetComboBoxItemValue(this.cmbSourceServer.SelectedItem), status, Newtonsoft.Json.JsonConvert.SerializeObject(this.NativeScriptCollection), 0);
				preparedDatabase.Close();
				this.mailboxMoved = true;
				this.SetControlsEnabled(true);
				return;
			}
			this.Wait(2000);
			// success was last set by UserExists, so routing is set only when the target
			// recipient was not found and both remote credentials are non-empty.
			if (this.Config.RemoteUserName != "" && this.Config.RemotePassword != "" && !success)
			{
				this.Exec(this.CreateListViewItem(GetString(11932)));
				this.Wait(100);
				// A false result stops the run here, before the move is requested, and nothing is
				// saved.
				if (!mbxMigOperations.SetRemoteRouting(routingAddress, this.cmbTargetForest.Text, targetDomain, this.Config.RemoteUserName, this.Config.RemotePassword))
				{
					this.lv1item_update(false, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(10296), mbxMigOperations.GetError());
					mbxMigOperations.Dispose();
					this.SetControlsEnabled(true);
					return;
				}
				status = _MoveStatus.Prepared;
				this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(11984));
				this.Wait(500);
			}
			mbxMigOperations.Dispose();
			mbxMigOperations = new MbxMigOperations(this.Config);
			this.Exec(this.CreateListViewItem(GetString(12048)));
			this.Wait(100);
			// The batch number is passed as text along with the native script collection, which is
			// also stored as JSON in each saved record.
			if (mbxMigOperations.MoveMailbox(this.mailbox2Move, this.cmbTargetForest.Text, (string)GetComboBoxItemValue(this.cmbSourceServer.SelectedItem), this.txtOrganizationalUnit.Text, this.txtTargetDatabase.Text, this.migrationBatch.ToString(), this.NativeScriptCollection, false, false))
			{
				// After a successful request the record is saved as Queued, and the controls stay
				// disabled, unlike the earlier exits that re-enable them.
				status = _MoveStatus.Queued;
				this.lv1item_update(true, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(5636), GetString(12132));
				mbxMigOperations.Dispose();
				SQLite queuedDatabase = new SQLite(this.Config.InstallationPath, this.Config.LogType, this.Config.LogPath);
				queuedDatabase.AddMailbox(this.mailbox2Move, this.cmbTargetForest.Text, (string)GetComboBoxItemValue(this.cmbSourceServer.SelectedItem), status, Newtonsoft.Json.JsonConvert.SerializeObject(this.NativeScriptCollection), 0);
				queuedDatabase.Close();
				this.mailboxMoved = true;
				this.SetControlsEnabled(false);
				return;
			}
			// A failed move request is still saved; status was set to Prepared before this point,
			// so the record is stored as Prepared with mailboxMoved true and the controls
			// disabled.
			this.lv1item_update(false, this.ListViewItem(this.lvMoveSteps.Items.Count - 1), GetString(10296), mbxMigOperations.GetError());
			mbxMigOperations.Dispose();
			SQLite failedDatabase = new SQLite(this.Config.InstallationPath, this.Config.LogType, this.Config.LogPath);
			failedDatabase.AddMailbox(this.mailbox2Move, this.cmbTargetForest.Text, (string)GetComboBoxItemValue(this.cmbSourceServer.SelectedItem), status, Newtonsoft.Json.JsonConvert.SerializeObject(this.NativeScriptCollection), 0);
			failedDatabase.Close();
			this.mailboxMoved = true;
			this.SetControlsEnabled(false);
		}
	}
}
