using System.ComponentModel;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    /// <summary>
    /// The names Parent.cs, Parent.MenuCommands.cs and Parent.ConfigButton.cs use for the controls and child forms.
    /// Each one is the control that Parent.Designer.cs creates, or the field Parent.Startup.cs
    /// declares, under its other name.
    /// </summary>
    public partial class Parent : System.Windows.Forms.Form
    {
        private MenuStrip MainMenuBar => mnsMain;
        private ContextMenuStrip TrayContextMenu => cmsTray;
        // CreateNotifyIcon replaces the designer's icon, so this follows the field.
        private NotifyIcon TrayNotifyIcon => notifyIcon;
        private ToolStripComboBox MenuMailboxCountCombo => cboHelpAppearance;
        private ToolStripComboBox TrayMailboxCountCombo => cboTrayAppearance;
        private ToolStripMenuItem ServiceStartStopMenuItem => mnuMigrationStart;
        private ToolStripMenuItem ServiceRunStopMenuItem => mnuMigrationStop;
        private Label StatusMessageLabel => lblInfo;
        private ToolTip StatusToolTip => toolTip;
        private IContainer DesignerComponents => components;

        private RegistryValues RegistrySettings => registryValues;
        private Form1 MigrationManagerWindow { get { return mainForm; } set { mainForm = value; } }
        private Form10 Form10Window { get { return form10; } set { form10 = value; } }
        private Source SourceWindow { get { return sourceForm; } set { sourceForm = value; } }
        private Target TargetWindow { get { return targetForm; } set { targetForm = value; } }
        private About AboutWindow { get { return aboutForm; } set { aboutForm = value; } }
        private Logging LoggingWindow { get { return loggingForm; } set { loggingForm = value; } }
        // Set while the tray combo is changed by code, so ContextMigAccounts skips one message.
        private bool suppressTrayStatusMessage;

        /// <summary>
        /// Parent.Startup.cs writes the status and the version through statusLabel and infoLabel:
        /// they are the designer's lblInfo and lblVersion.
        /// </summary>
        private void PrepareForm()
        {
            statusLabel = lblInfo;
            infoLabel = lblVersion;
        }
    }
}
