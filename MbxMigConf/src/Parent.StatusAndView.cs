using System;
using System.Drawing;
using System.ServiceProcess;
using System.Windows.Forms;

namespace MbxMigConf
{
    /// <summary>
    /// Members that Parent's other parts call and that no part holds: the hidden-string and
    /// start-up hooks, the status output, the view refresh and the few form handlers.
    /// </summary>
    public partial class Parent : Form
    {
        /// <summary>
        /// Registry subkey that MigAccounts and ContextMigAccounts write "nummbx" to: the
        /// program's own key.
        /// </summary>
        internal static class RegistryPath
        {
            internal const string RegData = APPREG;
        }

        private static string DecryptString(int id)
        {
            return LlPTYryf8B2DhuRPoZ.RPYgfl2FdYcpd0paqQ.xSr0Y51Lom(id);
        }

        private static void InitializeRuntime()
        {
            RjLZDnUApRo8lJuD7GM.I918M4UUEctlvDXeBhM.U0URySez19R6a();
        }

        private static string LangExp(Exception ex)
        {
            return ex.Message;
        }

        /// <summary>
        /// Success message. With trayIcon it goes to a balloon of the tray icon, otherwise to the
        /// status label, whose tooltip repeats it.
        /// </summary>
        private void ShowSuccessStatus(string text, ToolTip tip, Label label, bool trayIcon, string title)
        {
            WriteStatus(text, tip, label, trayIcon, title, false);
        }

        /// <summary>
        /// Error message, shown the same way in red.
        /// </summary>
        private void ShowErrorStatus(string text, ToolTip tip, Label label, bool trayIcon, string title)
        {
            WriteStatus(text, tip, label, trayIcon, title, true);
        }

        private void WriteStatus(string text, ToolTip tip, Label label, bool trayIcon, string title, bool error)
        {
            if (trayIcon)
            {
                ShowBalloonTip(TrayNotifyIcon, 3000, title, text, error ? ToolTipIcon.Error : ToolTipIcon.Info);
                return;
            }
            label.ForeColor = error ? GetRedColor() : Color.Green;
            label.Text = text;
            label.Visible = true;
            SetToolTipBackColor(tip, error ? GetRedColor() : GetSnowColor());
            tip.SetToolTip(label, text);
        }

        /// <summary>
        /// The Start and Stop captions follow the service: Start/Stop for Start and Run/Stop for
        /// startServiceToolStripMenuItem_Click. A service that cannot be queried shows the
        /// caption that starts it.
        /// </summary>
        private void RefreshView()
        {
            ServiceStartStopMenuItem.Text = ServiceRunning("MbxMigrationService") ? "Stop" : "Start";
            ServiceRunStopMenuItem.Text = ServiceRunning("MbxMigrationService") ? "Stop" : "Run";
        }

        private static bool ServiceRunning(string name)
        {
            try
            {
                ServiceController service = new ServiceController(name);
                bool running = GetServiceStatus(service) == ServiceControllerStatus.Running;
                service.Close();
                return running;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// The migration menus work once the settings are loaded.
        /// </summary>
        private void UpdateMenuState(bool enabled)
        {
            SetMenuItemEnabled(mnuMigration, enabled);
            SetMenuItemEnabled(mnuTrayMigration, enabled);
        }

        /// <summary>
        /// A side that has no settings yet marks the Settings entries red.
        /// </summary>
        private void HighlightSourceSetup(bool highlight)
        {
            mnuFileSettings.ForeColor = mnuTraySettings.ForeColor = highlight ? Color.Red : SystemColors.ControlText;
        }

        private void HighlightTargetSetup(bool highlight)
        {
            mnuFileSettings.ForeColor = mnuTraySettings.ForeColor = highlight ? Color.Red : SystemColors.ControlText;
        }

        /// <summary>
        /// Hover and press look of the Settings entry (ConfigButton_Mouse*).
        /// </summary>
        private void SetSettingsItemHover(bool hover)
        {
            mnuFileSettings.Font = new Font(mnuFileSettings.Font, hover ? FontStyle.Bold : FontStyle.Regular);
        }

        private void SetSettingsItemPressed(bool pressed)
        {
            mnuFileSettings.Checked = pressed;
        }

        /// <summary>
        /// No wizard form exists: the setup opens its two connection windows, Source and Target.
        /// </summary>
        private void WizardPopup(bool visible)
        {
            SourcePopup(visible);
            TargetPopup(visible);
        }

        void SourceForm(object sender, FormClosedEventArgs e)
        {
            SourceWindow = null;
        }

        void TargetForm(object sender, FormClosedEventArgs e)
        {
            TargetWindow = null;
        }

        /// <summary>
        /// Sizes the tip for the text TrayLabelDraw paints in Verdana 9 at (2, 2).
        /// </summary>
        private void TrayLabelPopup(object sender, PopupEventArgs e)
        {
            e.ToolTipSize = TextRenderer.MeasureText(toolTip.GetToolTip(e.AssociatedControl), new Font("Verdana", 9F)) + new Size(4, 4);
        }
    }
}
