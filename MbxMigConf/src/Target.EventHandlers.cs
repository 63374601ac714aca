/*
 * Handles the events of a target-server settings form. The server-type combo box and the MFA check
 * box switch which fields are shown, how big the form is and what the labels say. The credentials
 * check box mirrors the admin login into the Exchange admin fields. The tooltip handlers size and
 * paint tooltips themselves. A forms timer polls applySettingsThread and hides the progress
 * picture once that thread has ended.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EffluxMigratorLib;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using LiveCharts.Wpf;

namespace MbxMigConf
{
    public partial class Target : System.Windows.Forms.Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WorkerTimer_Tick(object sender, EventArgs e)
        {
            // A null thread means nothing is left to watch, so the timer stops rather than ticking
            // on without purpose.
            if (applySettingsThread == null)
            {
                StopFormsTimer(tmrWorker);
                return;
            }
            // While the thread runs, the tick returns and polling continues on the next tick.
            if (IsThreadAlive(applySettingsThread))
            {
                return;
            }
            // The thread has finished: the timer is stopped and the field is cleared before the
            // progress picture is hidden, so a later tick sees null and just stops the timer.
            StopFormsTimer(tmrWorker);
            applySettingsThread = null;
            SetVisible(picTargetProgress, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToolTip_Popup(object sender, PopupEventArgs e)
        {
            // The text and graphics come from the control the tooltip is about to show for, so the
            // measured size matches where it will be drawn.
            string text = (string)GetToolTipText(sender as ToolTip, GetPopupAssociatedControl(e));
            Graphics graphics = (Graphics)CreateControlGraphics(GetPopupAssociatedControl(e));
            try
            {
                // The text is measured in the same 9-point font that ToolTip_Draw uses, then
                // padded by 2 pixels in width and 7 in height; for example, text measuring 100 by
                // 15 gives a tooltip of 102 by 22.
                Size size = AddSizes(MeasureText(graphics, text, new Font((string)GetHiddenString(20252), 9f), Size.Empty, TextFormatFlags), new Size(2, 7));
                SetToolTipSize(e, size);
            }
            finally
            {
                // The graphics object is released in the finally block, so it is freed even if
                // measuring or sizing throws.
                if (graphics != null)
                {
                    DisposeDisposable(graphics);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ToolTip_Draw(object sender, DrawToolTipEventArgs e)
        {
            DrawToolTipBackground(e);
            DrawToolTipBorder(e);
            // The text is drawn 5 pixels from the left and 2 from the top. The brush depends on
            // the associated control's fore color: one brush when that color equals white, the
            // other brush otherwise.
            DrawString(GetToolTipGraphics(e), GetToolTipText(e), new Font((string)GetHiddenString(20252), 9f), ColorsEqual(GetForeColor(GetToolTipAssociatedControl(e)), GetWhite()) ? GetSnowBrush() : GetWhiteBrush(), new PointF(5f, 2f));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BrowseButton_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // With an empty path box the dialog opens in a fixed start directory. Otherwise it
            // opens in the folder of the file already entered.
            SetInitialDirectory(dialog, StringEquals(GetTextValue(txtTargetAdmtExe), "") ? GetHiddenString(29920) : GetFullName(GetFileDirectory(new FileInfo((string)GetTextValue(txtTargetAdmtExe)))));
            SetFilter(dialog, GetHiddenString(29944));
            // A cancelled dialog leaves the current path unchanged.
            if (ShowCommonDialog(dialog) != DialogResult.OK)
            {
                return;
            }
            SetTextValue(txtTargetAdmtExe, GetFileName(dialog).ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearButton_Click(object sender, EventArgs e)
        {
            SetTextValue(txtTargetAdmtExe, "");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SameValuesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // When checked, the Exchange admin fields take the current admin user and password and
            // are locked. The copy happens only at the moment of checking, so later edits to the
            // admin fields are not carried over.
            if (GetChecked(chkTargetSameCredentials))
            {
                SetTextValue(txtTargetExchangeAdmin, GetTextValue(txtTargetAdminUser));
                SetTextValue(txtTargetExchangeAdminPassword, GetTextValue(txtTargetAdminPassword));
                SetEnabled(txtTargetExchangeAdmin, false);
                SetEnabled(txtTargetExchangeAdminPassword, false);
            }
            else
            {
                // Unchecking only re-enables the fields; the copied values stay in them for the
                // user to edit.
                SetEnabled(txtTargetExchangeAdmin, true);
                SetEnabled(txtTargetExchangeAdminPassword, true);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ModeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item's text is shown in a label before the index decides the layout.
            SetTextValue(lblTargetServerType, GetSelectedItem(cmbTargetServerType).ToString());
            // Index 0 shows the full set of fields, hides the MFA option and uses the tall 507 by
            // 498 layout.
            if (GetListSelectedIndex(cmbTargetServerType) == 0)
            {
                SetVisible(chkTargetMfa, false);
                SetVisible(lblTargetMfa, false);
                SetTextValue(lblTargetServer, GetHiddenString(30034));
                SetVisible(lblTargetDomain, true);
                SetVisible(lblTargetHostName, true);
                SetVisible(lblTargetSmtp, true);
                SetVisible(lblTargetAdmtExe, true);
                SetVisible(lblTargetPasswordExportServer, true);
                SetVisible(lblTargetExchangeServer, true);
                SetVisible(lblTargetExchangeAdmin, true);
                SetVisible(lblTargetExchangeAdminPassword, true);
                SetVisible(M5r3HEhWAx, true);
                SetVisible(WhaYjRA3qJ, true);
                SetVisible(BLwYXBRmNU, true);
                SetVisible(FqZYsLrQ2U, true);
                SetVisible(txtTargetDomain, true);
                SetVisible(txtTargetHostName, true);
                SetVisible(txtTargetSmtp, true);
                SetVisible(txtTargetAdmtExe, true);
                SetVisible(btnBrowseAdmt, true);
                SetVisible(btnClearAdmt, true);
                SetVisible(txtTargetPasswordExportServer, true);
                SetVisible(txtTargetExchangeServer, true);
                SetVisible(chkTargetSameCredentials, true);
                SetVisible(picConfigurationResult, false);
                SetVisible(txtTargetExchangeAdmin, true);
                SetVisible(txtTargetExchangeAdminPassword, true);
                // The form height and the control positions go together: the progress picture,
                // connect button, change-settings link and message label sit below the last
                // visible field.
                SetFormSize(this, new Size(507, 498));
                SetLocation(picTargetProgress, new Point(131, 370));
                SetLocation(btnConnect, new Point(197, 373));
                SetLocation(lnkChangeSettings, new Point(386, 381));
                SetLocation(lblTargetMessage, new Point(17, 412));
            }
            else if (GetListSelectedIndex(cmbTargetServerType) == 1)
            {
                SetVisible(chkTargetMfa, true);
                SetVisible(lblTargetMfa, true);
                SetTextValue(lblTargetServer, GetHiddenString(26778));
                SetVisible(lblTargetDomain, false);
                SetVisible(lblTargetHostName, false);
                SetVisible(lblTargetSmtp, false);
                SetVisible(lblTargetAdmtExe, false);
                SetVisible(lblTargetPasswordExportServer, false);
                SetVisible(lblTargetExchangeServer, false);
                SetVisible(lblTargetExchangeAdmin, false);
                SetVisible(lblTargetExchangeAdminPassword, false);
                SetVisible(M5r3HEhWAx, false);
                SetVisible(WhaYjRA3qJ, false);
                SetVisible(BLwYXBRmNU, false);
                SetVisible(FqZYsLrQ2U, false);
                SetVisible(txtTargetDomain, false);
                SetVisible(txtTargetHostName, false);
                SetVisible(txtTargetSmtp, false);
                SetVisible(txtTargetAdmtExe, false);
                SetVisible(btnBrowseAdmt, false);
                SetVisible(btnClearAdmt, false);
                SetVisible(txtTargetPasswordExportServer, false);
                SetVisible(txtTargetExchangeServer, false);
                SetVisible(chkTargetSameCredentials, false);
                // The configuration result picture is hidden in both layouts, so a result shown
                // earlier does not stay after the mode changes.
                SetVisible(picConfigurationResult, false);
                SetVisible(txtTargetExchangeAdmin, false);
                SetVisible(txtTargetExchangeAdminPassword, false);
                SetFormSize(this, new Size(507, 217));
                SetLocation(picTargetProgress, new Point(131, 113));
                SetLocation(btnConnect, new Point(197, 116));
                SetLocation(lnkChangeSettings, new Point(386, 124));
                SetLocation(lblTargetMessage, new Point(17, 155));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OptionCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // With MFA checked, all three labels take their MFA wording and the method returns,
            // whatever the server type.
            if (GetChecked(chkTargetMfa))
            {
                SetTextValue(lblTargetServer, GetHiddenString(26778));
                SetTextValue(lblTargetAdminUser, GetHiddenString(26810));
                SetTextValue(lblTargetAdminPassword, GetHiddenString(26846));
                return;
            }
            // Without MFA, the server label goes back to the wording for the selected type. Index
            // 1 gets the same string as the MFA case, so only index 0 changes that label here.
            if (GetListSelectedIndex(cmbTargetServerType) == 0)
            {
                SetTextValue(lblTargetServer, GetHiddenString(30034));
            }
            else if (GetListSelectedIndex(cmbTargetServerType) == 1)
            {
                SetTextValue(lblTargetServer, GetHiddenString(26778));
            }
            SetTextValue(lblTargetAdminUser, GetHiddenString(26898));
            SetTextValue(lblTargetAdminPassword, GetHiddenString(26922));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HelpLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Opens a fixed help target through the operating system's process start.
            StartProcess(GetHiddenString(26946));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The designer component container is released only on explicit disposal; on the
                // finalizer path only the base class cleans up.
                if (componentContainer != null)
                {
                    DisposeDisposable(componentContainer);
                }
            }
            base.Dispose(disposing);
        }
    }
}
