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
			// Text holding a backslash or a comma skips the directory lookup. A comma list is
			// queued as it stands. Text with a backslash only moves the caret.
			if (W59lFVeTQeQNTp2VaXI(registrySettings) != 0)
			{
				if (Enumerable.Contains((IEnumerable<char>)txtMailbox.Text, '\\'))
				{
					G5T3fEeOg6cKeLRGo3a(txtMailbox, 0);
					nBUe5ceE940g26Iy0Ad(txtMailbox, OjiVN4eDA3YEOpnf1YI(txtMailbox.Text));
					ihl8SyeNDR8Ymx2iO9o(txtMailbox);
					return;
				}
				if (Enumerable.Contains((IEnumerable<char>)txtMailbox.Text, ','))
				{
					RefreshMailboxQueue();
					return;
				}
			}
			BapIggm8uM1Yk57Aoc7(uMwEw1mKkqIIugirgcN());
			operations = new MbxMigLib.MbxMigOperations(registrySettings.SourceExchange, registrySettings.SourceExchangeAdmin, registrySettings.SourceExchangeAdminPwd, registrySettings.LogType, registrySettings.LogPath);
			int mailboxCount = 0;
			List<string> mailboxes = new List<string>();
			bool found = operations.GetAllMailboxes(txtMailbox.Text, lblDomainName.Text, ref mailboxCount, ref mailboxes, IntToBoolean(GetSourceMFA(registrySettings)));
			BapIggm8uM1Yk57Aoc7(FFmmUheFBPPv4j28PCg());
			if (found && mailboxCount > 0)
			{
				try
				{
					if (!hPCdMvmdaMv0TfpDU83(lstFoundMailboxes))
					{
						voeh14m1rcE5qPDpVIh(lstFoundMailboxes, Effect.Slide, 150, 90);
					}
				}
				catch (Exception)
				{
				}
				tIQ0GpmJZmC9RDu7VwK(lstFoundMailboxes, mailboxes);
				SetSelectedIndex(lstFoundMailboxes, 0);
				ihl8SyeNDR8Ymx2iO9o(lstFoundMailboxes);
				// Multi-select and the add button are offered only when the flag is set and the
				// list is showing.
				if (isDirectorySetup && hPCdMvmdaMv0TfpDU83(lstFoundMailboxes))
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
			SetControlText(txtMailbox, eTHN0ummKkddnWeLxL3(lstFoundMailboxes).ToString());
			G5T3fEeOg6cKeLRGo3a(txtMailbox, OjiVN4eDA3YEOpnf1YI(txtMailbox.Text));
			nBUe5ceE940g26Iy0Ad(txtMailbox, 0);
			try
			{
				if (hPCdMvmdaMv0TfpDU83(lstFoundMailboxes))
				{
					voeh14m1rcE5qPDpVIh(lstFoundMailboxes, Effect.Slide, 150, 90);
				}
			}
			catch (Exception)
			{
			}
			SetControlVisible(btnAddSelectedMailboxes, false);
			// A single pick queues at once only under the same flag that enables multi-select.
			if (isDirectorySetup)
			{
				RefreshMailboxQueue();
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void HideMailboxListOnClick(object sender, EventArgs e)
		{
			try
			{
				if (hPCdMvmdaMv0TfpDU83(lstFoundMailboxes))
				{
					voeh14m1rcE5qPDpVIh(lstFoundMailboxes, Effect.Slide, 150, 90);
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
				if (hPCdMvmdaMv0TfpDU83(lstFoundMailboxes))
				{
					voeh14m1rcE5qPDpVIh(lstFoundMailboxes, Effect.Slide, 150, 90);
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
			// SelectedIndices come in ascending order, so names are joined in list order, not
			// click order.
			foreach (int index in lstFoundMailboxes.SelectedIndices)
			{
				string value = lstFoundMailboxes.Items[index] as string;
				selected.Add(value);
			}
			// Must join with the same separator that RefreshMailboxQueue splits on, or the names
			// will not round-trip.
			string text = string.Join((string)GetHiddenString(13006), selected);
			SetControlText(txtMailbox, text);
			G5T3fEeOg6cKeLRGo3a(txtMailbox, OjiVN4eDA3YEOpnf1YI(txtMailbox.Text));
			nBUe5ceE940g26Iy0Ad(txtMailbox, 0);
			try
			{
				if (hPCdMvmdaMv0TfpDU83(lstFoundMailboxes))
				{
					voeh14m1rcE5qPDpVIh(lstFoundMailboxes, Effect.Slide, 150, 90);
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
			// Split with StringSplitOptions.None, so an empty box yields one empty name. That
			// empty name still counts against the limit and still gets a row.
			string[] names = txtMailbox.Text.Split(new string[1] { (string)GetHiddenString(13006) }, StringSplitOptions.None);
			MbxMigLib.SQLite sQLite = new MbxMigLib.SQLite((string)GetInstallationPath(registrySettings), registrySettings.LogType, registrySettings.LogPath);
			// The count of mailboxes already migrated is read and the connection is closed before
			// the licence check. An early return below therefore leaves nothing open.
			int existingCount = JoCg3Wms906Ahf2hkM1(sQLite);
			sQLite.Close();
			try
			{
				ElvoTra.Licensing licensing = new ElvoTra.Licensing();
				if (M4J2aTmNa93BhVihmor(licensing.CheckLicenseKey((string)KWGDXomVtqlCEo5dUX3(registrySettings))))
				{
					// The limit stays 0 unless the licence reports one. With a limit of 0 the
					// check below refuses every queue, because the sum is always at least 1.
					int limit = 0;
					bool isTrial = M4J2aTmNa93BhVihmor(zxAOA8mispEuNyy3SNL(licensing));
					bool isExpired = M4J2aTmNa93BhVihmor(Y2JvC8m5iXOy1EhTYse(licensing));
					enqtx3mOUysNnj1hVZG(licensing);
					bool isLicensed = M4J2aTmNa93BhVihmor(c3o27RmD1FJDvs959Nd(licensing));
					if (M4J2aTmNa93BhVihmor(p1vMVemEugTZ3nFerSY(licensing)))
					{
						limit = Me8498mnCve3V0kfwYc(licensing);
					}
					// An expired trial is refused outright, before any limit is compared.
					if (isTrial && isExpired)
					{
						MessageBox.Show((string)GetHiddenString(4670), (string)GetHiddenString(4856), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
					// A key that is neither trial nor licensed is held to a limit of 2, whatever
					// limit the licence reported.
					if (!isTrial && !isLicensed)
					{
						limit = 2;
					}
					// The cap is reached when the stored count plus the new names meets the limit,
					// not only when it exceeds it. With 1 mailbox stored and a limit of 2, queuing
					// one more name is refused.
					if (existingCount + names.Length >= limit)
					{
						MessageBox.Show((string)GetHiddenString(4416), (string)GetHiddenString(4622), MessageBoxButtons.OK, MessageBoxIcon.Hand);
						return;
					}
				}
			}
			catch (Exception)
			{
				// If the licence object cannot be created or queried, the same limit of 2 applies,
				// so a failed check never lifts the cap.
				if (existingCount + names.Length >= 2)
				{
					MessageBox.Show((string)GetHiddenString(4416), (string)GetHiddenString(4622), MessageBoxButtons.OK, MessageBoxIcon.Hand);
					return;
				}
			}
			// Rows are numbered from 1, so number - 1 is the row count after the loop. Three names
			// give rows 1 to 3 and a count of 3.
			int number = 1;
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
			// With both boxes checked the combined option is returned. With neither checked an
			// empty string is returned.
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
