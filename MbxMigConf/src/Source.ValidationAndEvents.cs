/*
 * Checks the credentials typed into the Source form, starts a connection attempt on a background
 * thread, and rearranges the form for the chosen server type. ValidateInput stops at the first
 * field that fails, moves focus there and shows a message through SetMouseEnterTxtToolTip.
 * btnConnect_Click and connectTimer_Tick share connectThread. The click starts the thread and a
 * 100 ms timer, and each tick polls the thread until it ends, then hides the progress picture.
 * Both tooltip handlers use the same font, so the measured size matches the drawn text.
 */
namespace MbxMigConf
{
	using System;
	using System.Drawing;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.ServiceProcess;
	using System.Threading;
	using System.Windows.Forms;
	using EffluxMigratorLib;
	using LiveCharts;
	using LiveCharts.Configurations;
	using LiveCharts.Wpf;
	using Newtonsoft.Json;

	public partial class Source : Form
	{
		/// <summary>
		/// Returns true only when every check for the given side passes. Side 0 also checks the
		/// additional-info and target credential fields, while any other side checks only server,
		/// user name and password. Side 1 with alternate login gets its own message texts, and all
		/// other sides get a formatted message with a side label.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		bool ValidateInput(int side)
		{
			if (txtServer.Text == "")
			{
				FocusControl(txtServer);
				if (side == 1 && chkAltLogin.Checked)
				{
					SetMouseEnterTxtToolTip(DecodeString(25176), messageIcon, lblMessage);
				}
				else
				{
					SetMouseEnterTxtToolTip(string.Format(DecodeString(25298), side == 0 ? DecodeString(25418) : DecodeString(25346)), messageIcon, lblMessage);
				}

				return false;
			}

			// A user name fails if it is empty. It also fails if it contains neither of the two
			// decoded markers, unless alternate login is checked. With alternate login checked,
			// any non-empty name passes.
			if (txtUserName.Text == "" || !(txtUserName.Text.Contains(DecodeString(25504)) || txtUserName.Text.Contains(DecodeString(25510)) || chkAltLogin.Checked))
			{
				FocusControl(txtUserName);
				if (side == 1 && chkAltLogin.Checked)
				{
					SetMouseEnterTxtToolTip(DecodeString(25516), messageIcon, lblMessage);
				}
				else
				{
					SetMouseEnterTxtToolTip(string.Format(DecodeString(25666), side == 0 ? DecodeString(25800) : DecodeString(25774)), messageIcon, lblMessage);
				}

				return false;
			}

			if (txtPassword.Text == "")
			{
				FocusControl(txtPassword);
				if (side == 1 && chkAltLogin.Checked)
				{
					SetMouseEnterTxtToolTip(DecodeString(25864), messageIcon, lblMessage);
				}
				else
				{
					// This reuses the same two side labels as the user-name message.
					SetMouseEnterTxtToolTip(string.Format(DecodeString(26030), side == 0 ? DecodeString(25800) : DecodeString(25774)), messageIcon, lblMessage);
				}

				return false;
			}

			if (side == 0)
			{
				if (txtAdditionalInfo.Text == "")
				{
					FocusControl(txtAdditionalInfo);
					SetMouseEnterTxtToolTip(DecodeString(26116), messageIcon, lblMessage);
					return false;
				}

				// This returns before the target fields are checked. Their text was copied from
				// the source fields when the box was checked, and later source edits are not
				// copied again.
				if (chkSameCredentials.Checked)
				{
					return true;
				}

				// Unlike the source user name, the target user name must contain the first marker
				// even if alternate login is checked.
				if (txtTargetUserName.Text == "" || !txtTargetUserName.Text.Contains(DecodeString(25504)))
				{
					FocusControl(txtTargetUserName);
					SetMouseEnterTxtToolTip(DecodeString(26256), messageIcon, lblMessage);
					return false;
				}

				if (txtTargetPassword.Text == "")
				{
					FocusControl(txtTargetPassword);
					SetMouseEnterTxtToolTip(DecodeString(26428), messageIcon, lblMessage);
					return false;
				}
			}

			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void btnConnect_Click(object sender, EventArgs e)
		{
			var worker = new ConnectionWorker();
			worker.owner = this;
			// When both combo boxes select index 1, the method stops here, before any result
			// control is hidden or a thread is started.
			if (cmbOtherServerType.SelectedIndex == cmbServerType.SelectedIndex && cmbServerType.SelectedIndex == 1)
			{
				SetMouseEnterTxtToolTip(DecodeString(26578), messageIcon, lblMessage);
				return;
			}

			ctlResult1.Visible = false;
			ctlResult2.Visible = false;
			ctlResult3.Visible = false;
			ctlResult4.Visible = false;
			picProgress.Visible = true;
			worker.serverType = cmbServerType.SelectedIndex;
			// worker.Run runs off the UI thread, so this handler returns at once. The timer then
			// watches the thread from the UI thread.
			connectThread = new Thread(new ThreadStart(worker.Run));
			connectThread.Start();
			connectTimer.Interval = 100;
			connectTimer.Start();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void connectTimer_Tick(object sender, EventArgs e)
		{
			// A null thread means there is nothing to watch, so the timer stops.
			if (connectThread == null)
			{
				connectTimer.Stop();
				return;
			}

			if (connectThread.IsAlive)
			{
				return;
			}

			// Clearing connectThread means a stray tick takes the null branch instead of reading a
			// finished thread.
			connectTimer.Stop();
			connectThread = null;
			picProgress.Visible = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void toolTip_Popup(object sender, PopupEventArgs e)
		{
			string text = (sender as ToolTip).GetToolTip(e.AssociatedControl);
			Graphics graphics = e.AssociatedControl.CreateGraphics();

			try
			{
				// The measured text gets 2 px of padding on width and 7 px on height. For example,
				// text measuring 120×15 gives a 122×22 tooltip. toolTip_Draw places the text at
				// (5, 2) in this same font.
				Size size = TextRenderer.MeasureText(graphics, text, new Font(DecodeString(20252), 9f), Size.Empty, textFormatFlags) + new Size(2, 7);
				e.ToolTipSize = size;
			}
			finally
			{
				if (graphics != null)
				{
					graphics.Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void toolTip_Draw(object sender, DrawToolTipEventArgs e)
		{
			// The background and border are painted first, so the text ends up on top.
			e.DrawBackground();
			e.DrawBorder();
			e.Graphics.DrawString(e.ToolTipText, new Font(DecodeString(20252), 9f), Brushes.Black, new PointF(5f, 2f));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void chkSameCredentials_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecking enables the target fields again but leaves the copied text in them.
			if (!chkSameCredentials.Checked)
			{
				txtTargetUserName.Enabled = true;
				txtTargetPassword.Enabled = true;
				return;
			}

			txtTargetUserName.Text = txtUserName.Text;
			txtTargetPassword.Text = txtPassword.Text;
			txtTargetUserName.Enabled = false;
			txtTargetPassword.Enabled = false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		void cmbServerType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Index 0 shows the target controls at 507×498, and index 1 hides them at 507×217. Any
			// other index changes only the label. The lower controls move up by 281 px between the
			// layouts, for example 394→113 and 436→155. ctlResult3 is left as it is.
			lblServerType.Text = cmbServerType.SelectedItem.ToString();
			if (cmbServerType.SelectedIndex == 0)
			{
				chkAltLogin.Visible = false;
				ctlAltLogin.Visible = false;
				lblServerHint.Text = DecodeString(26738);
				ctlTarget01.Visible = true;
				ctlTarget02.Visible = true;
				ctlTarget03.Visible = true;
				ctlTarget04.Visible = true;
				ctlTarget05.Visible = true;
				ctlTarget06.Visible = true;
				ctlTarget07.Visible = true;
				ctlTarget08.Visible = true;
				ctlTarget09.Visible = true;
				ctlTarget10.Visible = true;
				ctlTarget11.Visible = true;
				ctlTarget12.Visible = true;
				ctlTarget13.Visible = true;
				ctlTarget14.Visible = true;
				ctlTarget15.Visible = true;
				ctlTarget16.Visible = true;
				ctlTarget17.Visible = true;
				ctlTarget18.Visible = true;
				txtAdditionalInfo.Visible = true;
				chkSameCredentials.Visible = true;
				ctlResult1.Visible = false;
				ctlResult2.Visible = false;
				ctlResult4.Visible = false;
				txtTargetUserName.Visible = true;
				txtTargetPassword.Visible = true;
				Size = new Size(507, 498);
				picProgress.Location = new Point(131, 394);
				btnPrimary.Location = new Point(197, 397);
				btnSecondary.Location = new Point(386, 405);
				lblMessage.Location = new Point(17, 436);
			}
			else if (cmbServerType.SelectedIndex == 1)
			{
				chkAltLogin.Visible = true;
				ctlAltLogin.Visible = true;
				lblServerHint.Text = DecodeString(26778);
				ctlTarget01.Visible = false;
				ctlTarget02.Visible = false;
				ctlTarget03.Visible = false;
				ctlTarget04.Visible = false;
				ctlTarget05.Visible = false;
				ctlTarget06.Visible = false;
				ctlTarget07.Visible = false;
				ctlTarget08.Visible = false;
				ctlTarget09.Visible = false;
				ctlTarget10.Visible = false;
				ctlTarget11.Visible = false;
				ctlTarget12.Visible = false;
				ctlTarget13.Visible = false;
				ctlTarget14.Visible = false;
				ctlTarget15.Visible = false;
				ctlTarget16.Visible = false;
				ctlTarget17.Visible = false;
				ctlTarget18.Visible = false;
				txtAdditionalInfo.Visible = false;
				chkSameCredentials.Visible = false;
				ctlResult1.Visible = false;
				ctlResult2.Visible = false;
				ctlResult4.Visible = false;
				txtTargetUserName.Visible = false;
				txtTargetPassword.Visible = false;
				Size = new Size(507, 217);
				picProgress.Location = new Point(131, 113);
				btnPrimary.Location = new Point(197, 116);
				btnSecondary.Location = new Point(386, 124);
				lblMessage.Location = new Point(17, 155);
			}
		}
	}
}
