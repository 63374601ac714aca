/*
 * Declares private delegate types on the Source form. Each fixes the signature of a method that
 * takes a Windows Forms control, sometimes with a second value such as a flag, an image, a message
 * with a ToolTip, or a Label.
 */
using System.Drawing;
using System.Net.Security;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Timer = System.Windows.Forms.Timer;

namespace MbxMigConf
{
    public partial class Source : Form
    {
        private delegate void SetLabelVisibleCallback(Label control, bool visible);

        private delegate void SelectTextBoxCallback(TextBox selectControl);

        private delegate void SetCheckBoxEnabledCallback(CheckBox control, bool enabled);

        private delegate void ShowToolTipCallback(string msg, ToolTip toolTip, Control control);

        private delegate void SetCheckBoxCheckedCallback(CheckBox control, bool check);

        /// <summary>
        /// Same parameters as ShowToolTipCallback, but a separate delegate type, so an instance of
        /// one cannot be assigned to the other.
        /// </summary>
        private delegate void SetToolTipCallback(string msg, ToolTip toolTip, Control control);

        private delegate void SetPictureBoxImageCallback(PictureBox control, Image image);

        private delegate void SetTextBoxEnabledCallback(TextBox control, bool enabled);

        private delegate void SetPictureBoxVisibleCallback(PictureBox control, bool visible);

        private delegate void SetLinkLabelVisibleCallback(LinkLabel control, bool visible);

        private delegate void TextBoxCallback(TextBox control);

        private delegate void ComboBoxLabelCallback(ComboBox control, Label label);
    }
}
