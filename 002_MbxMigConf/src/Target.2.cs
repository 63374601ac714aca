using System;
using System.Linq;
using System.Windows.Forms;
using MbxMigLib;
using System.DirectoryServices;
using System.DirectoryServices.ActiveDirectory;
using System.Drawing;
using System.Net.Sockets;
using System.Security.Principal;

namespace MbxMigConf
{
    public partial class Target : Form
    {
        private void GetTargetSettings()
        {
            // With no stored settings every field keeps its current content, but the form is still
            // resized below.
            if (hSt3LP5a0d != null)
            {
                // Only TargetServerType 1 selects the second entry; any other stored value falls back to
                // index 0.
                ruVY009o4X.SelectedIndex = hSt3LP5a0d.TargetServerType == 1 ? 1 : 0;
                PotYdqWhUb.Checked = Convert.ToBoolean(hSt3LP5a0d.TargetMFA);
                eLFYMGcXZH.Text = hSt3LP5a0d.TargetDC.ToString();
                // A stored domain controller marks the target as configured; an empty one leaves
                // N1d3g5SJca unchanged rather than clearing it.
                if (eLFYMGcXZH.Text.Length > 0)
                {
                    N1d3g5SJca = true;
                }
                JZhYAEoLmN.Text = hSt3LP5a0d.TargetDCadmin.ToString();
                VJRY2OoO7R.Text = hSt3LP5a0d.TargetDCadminPwd.ToString();
                qqe3Ji2yYn.Text = hSt3LP5a0d.TargetDomain;
                PwhYSA72MB.Text = hSt3LP5a0d.TargetHostName;
                iw13BapGJH.Text = hSt3LP5a0d.TargetSMTP;
                Qmi3Ptsais.Text = hSt3LP5a0d.TargetADMTexe;
                GLJ3edOHB5.Text = hSt3LP5a0d.TargetPES;
                TtbYrwiLx8.Text = hSt3LP5a0d.TargetExchange.ToString();
                fiE3CGyFBm.Checked = Convert.ToBoolean(hSt3LP5a0d.TargetCredentialsSame);
                oXc3z59ejD.Text = hSt3LP5a0d.TargetExchangeAdmin.ToString();
                UYa3uPO3Kk.Text = hSt3LP5a0d.TargetExchangeAdminPwd.ToString();
            }
            Size = new Size(507, 498);
        }
        private void StyleTextBox(TextBox tb, bool uiMessage = false)
        {
            // Each call moves the box up 2 pixels and shrinks it 2 pixels. Calling it again, e.g.
            // on every reset, keeps shifting the same box, so a box restyled twice sits 4 pixels
            // higher.
            tb.Location = new Point(tb.Location.X, tb.Location.Y - 2);
            tb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            tb.ReadOnly = uiMessage;
            tb.Size = new Size(tb.Size.Width, tb.Size.Height - 2);
            tb.BackColor = uiMessage ? Color.FromArgb(255, 255, 192) : Color.FromArgb(192, 192, 192);
            tb.ForeColor = Color.FromArgb(0, 0, 0);
        }
        private void StyleComboBox(ComboBox cb, Label lbl, bool uiMessage = false)
        {
            cb.Visible = true;
            lbl.Visible = false;
        }
        private void _uiGoodValues()
        {
            StyleComboBox(ruVY009o4X, pFqYqi6opR, false);
            StyleTextBox(eLFYMGcXZH, false);
            StyleTextBox(JZhYAEoLmN, false);
            StyleTextBox(VJRY2OoO7R, false);
            StyleTextBox(qqe3Ji2yYn, false);
            StyleTextBox(PwhYSA72MB, false);
            StyleTextBox(iw13BapGJH, false);
            // A lone "*" in this field is cleared before restyling, so the placeholder is not left
            // as a real value. GLJ3edOHB5 gets the same treatment below.
            if (Qmi3Ptsais.Text == "*")
            {
                Qmi3Ptsais.Text = string.Empty;
            }
            // This is the only field styled with uiMessage = true, which makes it read-only with a
            // pale yellow background.
            StyleTextBox(Qmi3Ptsais, true);
            // These two controls are shown only while the first combo entry is selected.
            KZY3ikxx0M.Visible = ruVY009o4X.SelectedIndex == 0;
            IrQ3yfxvJf.Visible = ruVY009o4X.SelectedIndex == 0;
            StyleTextBox(GLJ3edOHB5, false);
            if (GLJ3edOHB5.Text == "*")
            {
                GLJ3edOHB5.Text = string.Empty;
            }
            StyleTextBox(TtbYrwiLx8, false);
            fiE3CGyFBm.Enabled = true;
            StyleTextBox(oXc3z59ejD, false);
            oXc3z59ejD.Enabled = !fiE3CGyFBm.Checked;
            StyleTextBox(UYa3uPO3Kk, false);
            UYa3uPO3Kk.Enabled = !fiE3CGyFBm.Checked;
            enableCheckBox(PotYdqWhUb, true);
        }
        private void ResetLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            _uiGoodValues();
            NVG3xHhnSe.Visible = false;
        }
        private bool _IsValid(int i)
        {
            if (String.IsNullOrEmpty(eLFYMGcXZH.Text))
            {
                FocusTextBox(eLFYMGcXZH);
                // In a save (i == 1) with PotYdqWhUb checked the message has no suffix; every
                // other case appends a "testing" or "saving" suffix. Only emptiness is checked, so
                // a non-numeric port still passes.
                if (i == 1 && PotYdqWhUb.Checked)
                {
                    ShowErrorToolTip("Listening Port should be filled", aGyY3DZ82b, Qht3WY7wCk);
                }
                else
                {
                    ShowErrorToolTip("Listening Port should be filled" + ((i == 0) ? " before testing" : " before saving"), aGyY3DZ82b, Qht3WY7wCk);
                }
                return false;
            }
            // Empty text fails. Otherwise any text containing "." or ":" passes, so no real
            // address parsing happens; with PotYdqWhUb checked, any non-empty text passes, e.g. a
            // bare host name.
            if (String.IsNullOrEmpty(JZhYAEoLmN.Text) || !(JZhYAEoLmN.Text.Contains(".") || JZhYAEoLmN.Text.Contains(":") || PotYdqWhUb.Checked))
            {
                FocusTextBox(JZhYAEoLmN);
                if (i == 1 && PotYdqWhUb.Checked)
                {
                    ShowErrorToolTip("Listening Host should be filled", aGyY3DZ82b, Qht3WY7wCk);
                }
                else
                {
                    ShowErrorToolTip("Listening Address should be a valid IP address" + ((i == 0) ? " to test the target" : " to save the target"), aGyY3DZ82b, Qht3WY7wCk);
                }
                return false;
            }
            if (String.IsNullOrEmpty(VJRY2OoO7R.Text))
            {
                FocusTextBox(VJRY2OoO7R);
                if (i == 1 && PotYdqWhUb.Checked)
                {
                    ShowErrorToolTip("DNS Listening Port should be filled", aGyY3DZ82b, Qht3WY7wCk);
                }
                else
                {
                    ShowErrorToolTip("DNS Listening Port should be filled" + ((i == 0) ? " to test the target" : " to save the target"), aGyY3DZ82b, Qht3WY7wCk);
                }
                return false;
            }
            // The DHCP option and gateway checks run only when i == 0, so a save never checks
            // them.
            if (i == 0)
            {
                if (String.IsNullOrEmpty(TtbYrwiLx8.Text))
                {
                    FocusTextBox(TtbYrwiLx8);
                    ShowErrorToolTip("DHCP Option should be filled", aGyY3DZ82b, Qht3WY7wCk);
                    return false;
                }
                // The gateway address and port are required only when fiE3CGyFBm is unchecked,
                // matching the fields _uiGoodValues enables. The address only needs to contain a
                // ".".
                if (!fiE3CGyFBm.Checked)
                {
                    if (String.IsNullOrEmpty(oXc3z59ejD.Text) || !oXc3z59ejD.Text.Contains("."))
                    {
                        FocusTextBox(oXc3z59ejD);
                        ShowErrorToolTip("Gateway Address should be a valid IP address", aGyY3DZ82b, Qht3WY7wCk);
                        return false;
                    }
                    if (String.IsNullOrEmpty(UYa3uPO3Kk.Text))
                    {
                        FocusTextBox(UYa3uPO3Kk);
                        ShowErrorToolTip("Gateway Port should be filled", aGyY3DZ82b, Qht3WY7wCk);
                        return false;
                    }
                }
            }

            return true;
        }
        private void FocusTextBox(TextBox mTextBox)
        {
            TextBoxDelegate m_TextBoxDelegate = default;
            // Marshals to the UI thread, so validation can run from a worker thread. Invoke blocks
            // until the focus call finishes.
            if (mTextBox.InvokeRequired == true)
            {
                m_TextBoxDelegate = new TextBoxDelegate(FocusTextBox);
                Invoke(m_TextBoxDelegate, new object[] {mTextBox});
            }
            else
            {
                mTextBox.Focus();
            }
        }

        private void CheckTargetConfiguration()
        {
            MbxMigOperations m_MbxMigOperations = new MbxMigOperations(hSt3LP5a0d);
            // Sleep(1500) runs before the configuration query, so its effect is in place
            // while CheckTargetExchangePreReqRepService runs.
            Sleep(1500);
            bool isConfigured = m_MbxMigOperations.CheckTargetExchangePreReqRepService();
            showPicture(D7dY5F25MA, true);
            if (!isConfigured)
            {
                setPicture(D7dY5F25MA, Properties.Resources.NotConfigured);
                ShowErrorToolTip("Target is not configured", aGyY3DZ82b, Qht3WY7wCk);
            }
            else
            {
                setPicture(D7dY5F25MA, Properties.Resources.Configured);
            }
            // Dispose is not in a finally block, so an exception from CheckTargetExchangePreReqRepService skips it.
            m_MbxMigOperations.Dispose();
        }
        private void ShowErrorToolTip(string msg, ToolTip t, Control c)
        {
            ErrorToolTipDelegate m_ErrorToolTipDelegate = default;
            // Re-enters itself through Invoke on the UI thread and returns, so the tooltip is only
            // touched on its owning thread.
            if (c.InvokeRequired)
            {
                m_ErrorToolTipDelegate = new ErrorToolTipDelegate(ShowErrorToolTip);
                Invoke(m_ErrorToolTipDelegate, new object[] {msg, t, c});
                return;
            }
            // Hides any balloon already shown for this control, so the new message replaces it
            // instead of stacking.
            if (!String.IsNullOrEmpty(t.GetToolTip(c)))
            {
                t.Hide(c);
            }

            // Create the ToolTip 
            t.BackColor = SystemColors.Info;
            t.ForeColor = Color.FromArgb(0, 0, 0);
            t.IsBalloon = true;
            t.UseAnimation = true;
            t.ShowAlways = false;
            t.AutoPopDelay = 5000;
            t.InitialDelay = 500;
            t.ReshowDelay = 500;
            // Shows the balloon 5 px right and 10 px above the control's origin for 5000 ms.
            t.Show(msg.ToString(), c, 5, -(10), 5000);
        }
        private void ShowInfoToolTip(string msg, ToolTip t, Control c)
        {
            InfoToolTipDelegate m_InfoToolTipDelegate = default;
            if (c.InvokeRequired)
            {
                m_InfoToolTipDelegate = new InfoToolTipDelegate(ShowInfoToolTip);
                Invoke(m_InfoToolTipDelegate, new object[] {msg, t, c});
                return;
            }
            if (!String.IsNullOrEmpty(t.GetToolTip(c)))
            {
                t.Hide(c);
            }

            t.BackColor = SystemColors.Info;
            // Uses the system info text color, whereas the error variant forces black text.
            t.ForeColor = SystemColors.InfoText;
            t.IsBalloon = true;
            t.UseAnimation = true;
            t.ShowAlways = false;
            t.AutoPopDelay = 5000;
            t.InitialDelay = 500;
            t.ReshowDelay = 500;
            t.Show(msg.ToString(), c, 5, -(10), 5000);
        }
        private delegate void ErrorToolTipDelegate(string msg, ToolTip t, Control c);
        private delegate void InfoToolTipDelegate(string msg, ToolTip t, Control c);
        private delegate void TextBoxDelegate(TextBox mTextBox);
    }
}
