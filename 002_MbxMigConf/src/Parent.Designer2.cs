using System.ComponentModel;
using System.Windows.Forms;
using MbxMigLib;

namespace MbxMigConf
{
    /// <summary>
    /// The names Parent.cs, Parent.2.cs and Parent.3.cs use for the controls and child forms.
    /// Each one is the control that Parent.Designer.cs creates, or the field MbxMigConf.cs.cs
    /// declares, under its other name.
    /// </summary>
    public partial class Parent : System.Windows.Forms.Form
    {
        private MenuStrip sdO9iTFln9 => mnsMain;
        private ContextMenuStrip gsp78rqHCB => cmsTray;
        // CreateNotifyIcon replaces the designer's icon, so this follows the field.
        private NotifyIcon KOe9zFsJn4 => notifyIcon;
        private ToolStripComboBox bfD7jVp6Fi => cboHelpAppearance;
        private ToolStripComboBox TFe70s3rFm => cboTrayAppearance;
        private ToolStripMenuItem zxL7YSCStf => mnuMigrationStart;
        private ToolStripMenuItem WHO7MYXoZV => mnuMigrationStop;
        private Label M8Q9bXg8MV => lblInfo;
        private ToolTip GG89uprGnE => toolTip;
        private IContainer JKu9yiHi1y => components;

        private RegistryValues orr9FG2S8k => registryValues;
        private Form1 n1q9VnSqjN { get { return mainForm; } set { mainForm = value; } }
        private Form10 Of59vthSwe { get { return form10; } set { form10 = value; } }
        private Source tU79xQwYgj { get { return sourceForm; } set { sourceForm = value; } }
        private Target Fmi9K18XQw { get { return targetForm; } set { targetForm = value; } }
        private About J9691LOFpY { get { return aboutForm; } set { aboutForm = value; } }
        private Logging WRx9BWUlGb { get { return loggingForm; } set { loggingForm = value; } }
        // Set while the tray combo is changed by code, so ContextMigAccounts skips one message.
        private bool Rgj9LajkQ6;

        /// <summary>
        /// MbxMigConf.cs.cs writes the status and the version through statusLabel and infoLabel:
        /// they are the designer's lblInfo and lblVersion.
        /// </summary>
        private void PrepareForm()
        {
            statusLabel = lblInfo;
            infoLabel = lblVersion;
        }
    }
}
