/*
 * Drives the settings button's hover and press visuals and opens the Logging window in one of two
 * modes. ConfigUI(true) brings an existing LoggingWindow to the front, or else creates one owned
 * by this form and centered on it. ConfigUI(false), called from the close button, creates a new
 * unowned window centered on screen. Both modes attach LoggingForm to FormClosed and hide the
 * control box.
 */
using System;
using System.Windows.Forms;
using MbxMigLib;
namespace MbxMigConf
{
    public partial class Parent : Form
    {

        #region Methods

        /// <summary>
        /// Enter turns the hover state on and Leave turns it off, so the two handlers must stay
        /// paired.
        /// </summary>
        private void ConfigButton_MouseEnter(object e, EventArgs o)
        {
            SetSettingsItemHover(true);
        }
        private void ConfigButton_MouseLeave(object e, EventArgs o)
        {
            SetSettingsItemHover(false);
        }
        private void CloseButton_Click(object sender, EventArgs e)
        {
            ConfigUI(false);
        }
        private void ConfigUI(bool e = true)
        {
            if (e == true)
            {
                if (LoggingWindow != null)
                {
                    // Returning after activation keeps a second Logging window from opening while
                    // one is referenced.
                    LoggingWindow.Activate();
                    return;
                }

                LoggingWindow = new Logging(RegistrySettings, this, e);
                // Only this path sets Owner, which keeps the window above Parent and minimizes and
                // closes it with Parent.
                LoggingWindow.Owner = this;
                LoggingWindow.FormClosed += new FormClosedEventHandler(LoggingForm);
                LoggingWindow.ControlBox = false;
                LoggingWindow.StartPosition = FormStartPosition.CenterParent;
                LoggingWindow.Show();
                return;
            }

            // This path does not check LoggingWindow first, so the field always ends up
            // referencing the newly created window.
            LoggingWindow = new Logging(RegistrySettings, this, e);
            LoggingWindow.FormClosed += new FormClosedEventHandler(LoggingForm);
            LoggingWindow.ControlBox = false;
            LoggingWindow.StartPosition = FormStartPosition.CenterScreen;
            LoggingWindow.Show();
        }

        #endregion Methods

        #region Event Handlers

        private void ConfigButton_MouseDown(object e, EventArgs o)
        {
            try
            {
                SetSettingsItemPressed(true);
            }
            catch (Exception ex)
            {
                // A failure in the press effect is reported through ShowErrorStatus instead of
                // propagating out of the mouse event.
                ShowErrorStatus((LangExp(ex)), StatusToolTip, StatusMessageLabel, false, "");
            }
        }

        private void ConfigButton_MouseUp(object e, EventArgs o)
        {
            try
            {
                // Clears the pressed state set on MouseDown, and reports a failure the same way.
                SetSettingsItemPressed(false);
            }
            catch (Exception ex)
            {
                ShowErrorStatus((LangExp(ex)), StatusToolTip, StatusMessageLabel, false, "");
            }
        }
        #endregion Event Handlers

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // DesignerComponents is disposed only on an explicit Dispose, not from the finalizer; the base
            // class still runs in both cases.
            if (disposing && (DesignerComponents != null))
            {
                DesignerComponents.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose
    }
}
