/*
 * Drives the mailbox-picking part of the form: a lookup fills a slide-out list from the source
 * server, chosen names are written into the mailbox text box, and RefreshMailboxQueue splits that
 * text into the numbered queue view. Before rebuilding the queue it adds the names to the count
 * already in the local SQLite database and checks the total against the license limit. The text
 * box is the shared state: picker handlers write it, RefreshMailboxQueue reads it. GetMoveOption
 * maps the two option checkboxes to the string passed on for the move.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static MbxMigConf.Util;

namespace MbxMigConf
{
	public partial class Form3 : Form
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadMailboxesButton_Click(object sender, EventArgs e)
		{
			MbxMigLib.MbxMigOperations operations;
			// Only for a nonzero source server type: text containing a backslash is selected and
			// focused without a lookup, and text containing a comma goes straight to the queue.
			// Type zero skips both checks.
			if (GetRegistrySourceServerType(registrySettings) != 0)
			{
				if (Enumerable.Contains(txtMailbox.Text, '\\'))
				{
					SetSelectionStart(txtMailbox, 0);
					SetSelectionLength(txtMailbox, GetTextLength(txtMailbox.Text));
					FocusOnControl(txtMailbox);
					return;
				}
				if (Enumerable.Contains(txtMailbox.Text, ','))
				{
					RefreshMailboxQueue();
					return;
				}
			}
			SetCursorCurrent(GetCursorWait());
			operations = new MbxMigLib.MbxMigOperations(registrySettings.SourceExchange, registrySettings.SourceExchangeAdmin, registrySettings.SourceExchangeAdminPwd, registrySettings.LogType, registrySettings.LogPath);
			int mailboxCount = 0;
			List<string> mailboxes = new List<string>();
			// Searches with the typed text and domain label, filling the count and name list by
			// reference; the return value and a count above zero must both hold for the list to be
			// shown.
			bool found = operations.GetAllMailboxes(txtMailbox.Text, lblDomainName.Text, ref mailboxCount, ref mailboxes, IntToBoolean(GetSourceMFA(registrySettings)));
			SetCursorCurrent(GetCursorDefault());
			if (found && mailboxCount > 0)
			{
				try
				{
					if (!IsControlVisible(lstFoundMailboxes))
					{
						// The same animation call both shows and hides the list, so it runs only
						// when visibility must change; a failed animation is ignored and the list
						// is still filled.
						AnimateControl(lstFoundMailboxes, Effect.Slide, 150, 90);
					}
				}
				catch (Exception)
				{
				}
				SetListDataSource(lstFoundMailboxes, mailboxes);
				SetSelectedIndex(lstFoundMailboxes, 0);
				FocusOnControl(lstFoundMailboxes);
				// Multi-select and the add button are offered only in directory setup mode, and
				// only if the list actually became visible.
				if (isDirectorySetup && IsControlVisible(lstFoundMailboxes))
				{
					lstFoundMailboxes.SelectionMode = SelectionMode.MultiExtended;
					SetControlVisible(btnAddSelectedMailboxes, true);
				}
			}
			DisposeOperations(operations);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void MailboxList_ItemChosen(object sender, EventArgs e)
		{
			// Copies the chosen entry into the text box and puts the caret at the end with nothing
			// selected.
			SetControlText(txtMailbox, GetSelectedValue(lstFoundMailboxes).ToString());
			SetSelectionStart(txtMailbox, GetTextLength(txtMailbox.Text));
			SetSelectionLength(txtMailbox, 0);
			try
			{
				if (IsControlVisible(lstFoundMailboxes))
				{
					AnimateControl(lstFoundMailboxes, Effect.Slide, 150, 90);
				}
			}
			catch (Exception)
			{
			}
			SetControlVisible(btnAddSelectedMailboxes, false);
			if (isDirectorySetup)
			{
				// Outside directory setup mode the choice only fills the text box; the queue is
				// not rebuilt here.
				RefreshMailboxQueue();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void HideMailboxListOnClick(object sender, EventArgs e)
		{
			try
			{
				if (IsControlVisible(lstFoundMailboxes))
				{
					AnimateControl(lstFoundMailboxes, Effect.Slide, 150, 90);
				}
			}
			catch (Exception)
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void HideMailboxListOnFocus(object sender, EventArgs e)
		{
			try
			{
				if (IsControlVisible(lstFoundMailboxes))
				{
					AnimateControl(lstFoundMailboxes, Effect.Slide, 150, 90);
				}
			}
			catch (Exception)
			{
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AddSelectedMailboxes_Click(object sender, EventArgs e)
		{
			List<string> selected = new List<string>();
			// Collects the selected entries in index order.
			foreach (int index in lstFoundMailboxes.SelectedIndices)
			{
				string value = lstFoundMailboxes.Items[index] as string;
				selected.Add(value);
			}
			// Joins with the same string RefreshMailboxQueue splits on, so each selected entry
			// becomes one queue row.
			string text = string.Join((string)GetHiddenString(13006), selected);
			SetControlText(txtMailbox, text);
			SetSelectionStart(txtMailbox, GetTextLength(txtMailbox.Text));
			SetSelectionLength(txtMailbox, 0);
			try
			{
				if (IsControlVisible(lstFoundMailboxes))
				{
					AnimateControl(lstFoundMailboxes, Effect.Slide, 150, 90);
				}
			}
			catch (Exception)
			{
			}
			SetControlVisible(btnAddSelectedMailboxes, false);
			RefreshMailboxQueue();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void RefreshMailboxQueue()
		{
			// StringSplitOptions.None keeps empty pieces, so a trailing separator adds an empty
			// row that also counts toward the limit.
			string[] names = txtMailbox.Text.Split(new string[1] { (string)GetHiddenString(13006) }, StringSplitOptions.None);
			MbxMigLib.SQLite sQLite = new MbxMigLib.SQLite((string)GetInstallationPath(registrySettings), registrySettings.LogType, registrySettings.LogPath);
			// The database is closed before the license check, so no connection is held while a
			// message box is open.
			int existingCount = DbGetTotalMailboxCount(sQLite);
			sQLite.Close();
			try
			{
				ElvoTra.Licensing licensing = new ElvoTra.Licensing();
				// If the key check returns false, no limit is applied and the queue is rebuilt.
				if (ShortToBoolean(licensing.CheckLicenseKey((string)GetRegistryGuid(registrySettings))))
				{
					int limit = 0;
					bool isTrial = ShortToBoolean(GetIsDemoLicense(licensing));
					bool isExpired = ShortToBoolean(GetIsDemoExpired(licensing));
					GetDemoExpiredRemainingDays(licensing);
					bool isLicensed = ShortToBoolean(GetIsLocallyActivated(licensing));
					if (ShortToBoolean(GetIsMigrationEnabled(licensing)))
					{
						// Without migration enabled the limit stays 0, so any request is refused.
						limit = GetMigrationUsers(licensing);
					}
					if (isTrial && isExpired)
					{
						MessageBox.Show((string)GetHiddenString(4670), (string)GetHiddenString(4856), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
					if (!isTrial && !isLicensed)
					{
						// An unactivated non-trial license is capped at 2.
						limit = 2;
					}
					// The limit is exclusive: with limit 2, one stored mailbox plus one new name
					// gives 1 + 1 = 2, which is refused.
					if (existingCount + names.Length >= limit)
					{
						MessageBox.Show((string)GetHiddenString(4416), (string)GetHiddenString(4622), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
				}
			}
			catch (Exception)
			{
				// If licensing throws, the same cap of 2 applies.
				if (existingCount + names.Length >= 2)
				{
					MessageBox.Show((string)GetHiddenString(4416), (string)GetHiddenString(4622), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
			}
			int number = 1;
			// The queue is rebuilt from scratch, numbered from 1 and unchecked, so the shown count
			// number - 1 equals names.Length.
			lvMailboxQueue.Items.Clear();
			foreach (string name in names)
			{
				ListViewItem item = new ListViewItem(new string[2]
				{
					number.ToString(),
					name
				});
				SetListViewItemChecked(item, false);
				lvMailboxQueue.Items.Add(item);
				number++;
			}
			SetControlsEnabled(true);
			SetControlText(lblQueuedMailboxCount, string.Format((string)GetHiddenString(13012), number - 1));
			// The start button is enabled when either option is checked, matching the cases where
			// GetMoveOption returns a non-empty string.
			if (chkPrepareOption.Checked)
			{
				SetControlEnabled(btnStartMove, true);
			}
			else if (chkStartMoveOption.Checked)
			{
				SetControlEnabled(btnStartMove, true);
			}
			else
			{
				SetControlEnabled(btnStartMove, false);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetMoveOption()
		{
			// Both options together are tested first, so the single-option branches apply only
			// when exactly one is checked.
			if (chkPrepareOption.Checked && chkStartMoveOption.Checked)
			{
				return (string)GetHiddenString(13054);
			}
			if (chkPrepareOption.Checked)
			{
				return (string)GetHiddenString(13090);
			}
			if (chkStartMoveOption.Checked)
			{
				return (string)GetHiddenString(13118);
			}
			return string.Empty;
		}
	}
}
