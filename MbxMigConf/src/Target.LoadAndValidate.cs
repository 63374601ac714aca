/*
 * Fills the Target form's controls from the stored target settings and puts the fields into their
 * editable look. It then checks the entered values before a test or save and asks the migration
 * library whether the target is configured. Errors go through ShowErrorToolTip to
 * lblTargetMessage. FocusTextBox and both tooltip methods re-invoke themselves on the form's
 * thread when InvokeRequired, so they can be called from another thread. GetTargetSettings and
 * CheckTargetConfiguration both read the shared targetSettings field, so it must be assigned
 * before either runs.
 */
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
        /// <summary>
        /// Copies each stored setting into its control when targetSettings is set. With
        /// targetSettings null, every control keeps its current value.
        /// </summary>
        private void GetTargetSettings()
        {
            if (targetSettings != null)
            {
                // Only TargetServerType 1 selects the second entry; any other stored value falls back to
                // index 0.
                cmbTargetServerType.SelectedIndex = targetSettings.TargetServerType == 1 ? 1 : 0;
                chkTargetMfa.Checked = Convert.ToBoolean(targetSettings.TargetMFA);
                txtTargetServer.Text = targetSettings.TargetDC.ToString();
                // A stored domain controller marks the target as configured; an empty one leaves
                // isAlreadyConfigured unchanged rather than clearing it.
                if (txtTargetServer.Text.Length > 0)
                {
                    isAlreadyConfigured = true;
                }
                txtTargetAdminUser.Text = targetSettings.TargetDCadmin.ToString();
                txtTargetAdminPassword.Text = targetSettings.TargetDCadminPwd.ToString();
                txtTargetDomain.Text = targetSettings.TargetDomain;
                txtTargetHostName.Text = targetSettings.TargetHostName;
                txtTargetSmtp.Text = targetSettings.TargetSMTP;
                txtTargetAdmtExe.Text = targetSettings.TargetADMTexe;
                txtTargetPasswordExportServer.Text = targetSettings.TargetPES;
                txtTargetExchangeServer.Text = targetSettings.TargetExchange.ToString();
                chkTargetSameCredentials.Checked = Convert.ToBoolean(targetSettings.TargetCredentialsSame);
                txtTargetExchangeAdmin.Text = targetSettings.TargetExchangeAdmin.ToString();
                txtTargetExchangeAdminPassword.Text = targetSettings.TargetExchangeAdminPwd.ToString();
            }
            // Runs whether or not settings were loaded, so the form ends at 507 by 498 in both
            // cases.
            Size = new Size(507, 498);
        }
        /// <summary>
        /// With uiMessage false the box becomes an editable gray field; with uiMessage true it
        /// becomes a read-only pale-yellow one. Position and height change relative to their
        /// current values, so every call moves the box up another 2 pixels and shrinks it another
        /// 2. For example, two ResetLink_LinkClicked clicks leave a box 4 pixels higher than
        /// before.
        /// </summary>
        private void StyleTextBox(TextBox tb, bool uiMessage = false)
        {
            tb.Location = new Point(tb.Location.X, tb.Location.Y - 2);
            tb.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            tb.ReadOnly = uiMessage;
            tb.Size = new Size(tb.Size.Width, tb.Size.Height - 2);
            tb.BackColor = uiMessage ? Color.FromArgb(255, 255, 192) : Color.FromArgb(192, 192, 192);
            tb.ForeColor = Color.FromArgb(0, 0, 0);
        }
        /// <summary>
        /// Shows the combo box and hides the label that sits in its place, so the server type
        /// becomes selectable instead of displayed.
        /// </summary>
        private void StyleComboBox(ComboBox cb, Label lbl, bool uiMessage = false)
        {
            cb.Visible = true;
            lbl.Visible = false;
        }
        /// <summary>
        /// Puts every target field into its editable look. txtTargetAdmtExe is the only box styled
        /// read-only, and its browse and clear buttons appear only while server type index 0 is
        /// selected.
        /// </summary>
        private void _uiGoodValues()
        {
            StyleComboBox(cmbTargetServerType, lblTargetServerType, false);
            StyleTextBox(txtTargetServer, false);
            StyleTextBox(txtTargetAdminUser, false);
            StyleTextBox(txtTargetAdminPassword, false);
            StyleTextBox(txtTargetDomain, false);
            StyleTextBox(txtTargetHostName, false);
            StyleTextBox(txtTargetSmtp, false);
            // A lone "*" in this field is cleared before restyling, so the placeholder is not left
            // as a real value. txtTargetPasswordExportServer gets the same treatment below.
            if (txtTargetAdmtExe.Text == "*")
            {
                txtTargetAdmtExe.Text = string.Empty;
            }
            StyleTextBox(txtTargetAdmtExe, true);
            btnBrowseAdmt.Visible = cmbTargetServerType.SelectedIndex == 0;
            btnClearAdmt.Visible = cmbTargetServerType.SelectedIndex == 0;
            StyleTextBox(txtTargetPasswordExportServer, false);
            if (txtTargetPasswordExportServer.Text == "*")
            {
                txtTargetPasswordExportServer.Text = string.Empty;
            }
            StyleTextBox(txtTargetExchangeServer, false);
            // Re-enables the shared-credentials switch. The two Exchange admin boxes below follow
            // its current state, so a checked box leaves both disabled.
            chkTargetSameCredentials.Enabled = true;
            StyleTextBox(txtTargetExchangeAdmin, false);
            txtTargetExchangeAdmin.Enabled = !chkTargetSameCredentials.Checked;
            StyleTextBox(txtTargetExchangeAdminPassword, false);
            txtTargetExchangeAdminPassword.Enabled = !chkTargetSameCredentials.Checked;
            enableCheckBox(chkTargetMfa, true);
        }
        /// <summary>
        /// Restores the editable look of all fields and hides the link that was clicked, so it
        /// stays hidden until other code shows it again.
        /// </summary>
        private void ResetLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            _uiGoodValues();
            lnkChangeSettings.Visible = false;
        }
        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, focusing that box and
        /// showing one error balloon, so a call raises at most one message. With i = 0 the messages
        /// use "testing" or "to test", and the Exchange and gateway fields are also checked. Any
        /// other value uses "saving" or "to save" wording and skips those checks. Example: i = 0
        /// with txtTargetServer empty fails with "Listening Port should be filled before testing".
        /// </summary>
        private bool _IsValid(int i)
        {
            if (String.IsNullOrEmpty(txtTargetServer.Text))
            {
                FocusTextBox(txtTargetServer);
                // In a save (i == 1) with chkTargetMfa checked the message has no suffix; every
                // other case appends a "testing" or "saving" suffix. Only emptiness is checked, so
                // a non-numeric port still passes.
                if (i == 1 && chkTargetMfa.Checked)
                {
                    ShowErrorToolTip("Listening Port should be filled", tipMessage, lblTargetMessage);
                }
                else
                {
                    ShowErrorToolTip("Listening Port should be filled" + ((i == 0) ? " before testing" : " before saving"), tipMessage, lblTargetMessage);
                }
                return false;
            }
            // Empty text fails. Otherwise any text containing "." or ":" passes, so no real
            // address parsing happens; with chkTargetMfa checked, any non-empty text passes, e.g. a
            // bare host name.
            if (String.IsNullOrEmpty(txtTargetAdminUser.Text) || !(txtTargetAdminUser.Text.Contains(".") || txtTargetAdminUser.Text.Contains(":") || chkTargetMfa.Checked))
            {
                // With chkTargetMfa checked the condition above can only fail on empty text, which
                // is why that case gets the shorter "should be filled" message.
                FocusTextBox(txtTargetAdminUser);
                if (i == 1 && chkTargetMfa.Checked)
                {
                    ShowErrorToolTip("Listening Host should be filled", tipMessage, lblTargetMessage);
                }
                else
                {
                    ShowErrorToolTip("Listening Address should be a valid IP address" + ((i == 0) ? " to test the target" : " to save the target"), tipMessage, lblTargetMessage);
                }
                return false;
            }
            if (String.IsNullOrEmpty(txtTargetAdminPassword.Text))
            {
                FocusTextBox(txtTargetAdminPassword);
                if (i == 1 && chkTargetMfa.Checked)
                {
                    ShowErrorToolTip("DNS Listening Port should be filled", tipMessage, lblTargetMessage);
                }
                else
                {
                    ShowErrorToolTip("DNS Listening Port should be filled" + ((i == 0) ? " to test the target" : " to save the target"), tipMessage, lblTargetMessage);
                }
                return false;
            }
            // Only a test demands the Exchange server and gateway fields, so a save can pass with
            // them empty.
            if (i == 0)
            {
                if (String.IsNullOrEmpty(txtTargetExchangeServer.Text))
                {
                    FocusTextBox(txtTargetExchangeServer);
                    ShowErrorToolTip("DHCP Option should be filled", tipMessage, lblTargetMessage);
                    return false;
                }
                // The gateway address and port are required only when chkTargetSameCredentials is unchecked,
                // matching the fields _uiGoodValues enables. The address only needs to contain a
                // ".".
                if (!chkTargetSameCredentials.Checked)
                {
                    if (String.IsNullOrEmpty(txtTargetExchangeAdmin.Text) || !txtTargetExchangeAdmin.Text.Contains("."))
                    {
                        FocusTextBox(txtTargetExchangeAdmin);
                        ShowErrorToolTip("Gateway Address should be a valid IP address", tipMessage, lblTargetMessage);
                        return false;
                    }
                    if (String.IsNullOrEmpty(txtTargetExchangeAdminPassword.Text))
                    {
                        FocusTextBox(txtTargetExchangeAdminPassword);
                        ShowErrorToolTip("Gateway Port should be filled", tipMessage, lblTargetMessage);
                        return false;
                    }
                }
            }

            return true;
        }
        /// <summary>
        /// Moves keyboard focus to the box. From another thread it re-invokes itself synchronously
        /// through the form's Invoke.
        /// </summary>
        private void FocusTextBox(TextBox mTextBox)
        {
            TextBoxDelegate m_TextBoxDelegate = default;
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

        /// <summary>
        /// Builds an operations object from targetSettings, waits, and calls
        /// CheckTargetExchangePreReqRepService. The result picks the Configured or NotConfigured
        /// image for picConfigurationResult. Only the false result also raises the "Target is not
        /// configured" balloon.
        /// </summary>
        private void CheckTargetConfiguration()
        {
            MbxMigOperations m_MbxMigOperations = new MbxMigOperations(targetSettings);
            // Sleep(1500) runs before the configuration query, so its effect is in place
            // while CheckTargetExchangePreReqRepService runs.
            Sleep(1500);
            bool isConfigured = m_MbxMigOperations.CheckTargetExchangePreReqRepService();
            // The picture is made visible before its image is chosen, so either outcome is shown.
            showPicture(picConfigurationResult, true);
            if (!isConfigured)
            {
                setPicture(picConfigurationResult, Properties.Resources.NotConfigured);
                ShowErrorToolTip("Target is not configured", tipMessage, lblTargetMessage);
            }
            else
            {
                setPicture(picConfigurationResult, Properties.Resources.Configured);
            }
            // Dispose is not in a finally block, so an exception from CheckTargetExchangePreReqRepService skips it.
            m_MbxMigOperations.Dispose();
        }
        /// <summary>
        /// Shows msg as a balloon on control c for 5000 ms. Off the form's thread it re-invokes
        /// itself through Invoke and returns, so the styling and Show run only on the UI thread. If
        /// c already has tooltip text assigned, that tip is hidden first so two balloons do not
        /// overlap.
        /// </summary>
        private void ShowErrorToolTip(string msg, ToolTip t, Control c)
        {
            ErrorToolTipDelegate m_ErrorToolTipDelegate = default;
            if (c.InvokeRequired)
            {
                m_ErrorToolTipDelegate = new ErrorToolTipDelegate(ShowErrorToolTip);
                Invoke(m_ErrorToolTipDelegate, new object[] {msg, t, c});
                return;
            }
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
            // Places the balloon 5 pixels right of and 10 pixels above the control's top-left
            // corner. The explicit 5000 ms duration governs this display; the delay properties set
            // above govern automatic hover tips.
            t.Show(msg.ToString(), c, 5, -(10), 5000);
        }
        /// <summary>
        /// Follows the same flow as ShowErrorToolTip. The only difference is the text color, which
        /// follows SystemColors.InfoText instead of fixed black.
        /// </summary>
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
            t.ForeColor = SystemColors.InfoText;
            t.IsBalloon = true;
            t.UseAnimation = true;
            t.ShowAlways = false;
            t.AutoPopDelay = 5000;
            t.InitialDelay = 500;
            t.ReshowDelay = 500;
            t.Show(msg.ToString(), c, 5, -(10), 5000);
        }
        /// <summary>
        /// Delegate types matching the three self-marshalling methods, so each can be passed to
        /// Invoke with its arguments packed in an object array.
        /// </summary>
        private delegate void ErrorToolTipDelegate(string msg, ToolTip t, Control c);
        private delegate void InfoToolTipDelegate(string msg, ToolTip t, Control c);
        private delegate void TextBoxDelegate(TextBox mTextBox);
    }
}
