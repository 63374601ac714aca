using System;
using System.Windows.Forms;
using MbxMigLib;
namespace MbxMigConf
{
    public partial class Parent : Form
    {

        #region Methods

        private void ConfigButton_MouseEnter(object e, EventArgs o)
        {
            qHL9mLSb0G(true);
        }
        private void ConfigButton_MouseLeave(object e, EventArgs o)
        {
            qHL9mLSb0G(false);
        }
        private void CloseButton_Click(object sender, EventArgs e)
        {
            ConfigUI(false);
        }
        /// <summary>
        /// With e true, at most one logging window is kept: an existing one is only activated. With
        /// e false a new window is always created and replaces the stored reference, even if one is
        /// already open.
        /// </summary>
        private void ConfigUI(bool e = true)
        {
            if (e == true)
            {
                if (WRx9BWUlGb != null)
                {
                    WRx9BWUlGb.Activate();
                    return;
                }

                WRx9BWUlGb = new Logging(orr9FG2S8k, this, e);
                // Owner is set only on this path, so the window stays above this form;
                // CenterParent centres it on the owner.
                WRx9BWUlGb.Owner = this;
                // The FormClosed handler is attached on both paths; the same method handles
                // closing whichever window was created.
                WRx9BWUlGb.FormClosed += new FormClosedEventHandler(LoggingForm);
                WRx9BWUlGb.ControlBox = false;
                WRx9BWUlGb.StartPosition = FormStartPosition.CenterParent;
                WRx9BWUlGb.Show();
                return;
            }

            WRx9BWUlGb = new Logging(orr9FG2S8k, this, e);
            WRx9BWUlGb.FormClosed += new FormClosedEventHandler(LoggingForm);
            WRx9BWUlGb.ControlBox = false;
            WRx9BWUlGb.StartPosition = FormStartPosition.CenterScreen;
            WRx9BWUlGb.Show();
        }

        #endregion Methods

        #region Event Handlers

        private void ConfigButton_MouseDown(object e, EventArgs o)
        {
            try
            {
                w7f9fV9nVV(true);
            }
            catch (Exception ex)
            {
                // A failure in the press effect is reported through L0f4HH7TW1 instead of
                // propagating out of the mouse event.
                L0f4HH7TW1((LangExp(ex)), GG89uprGnE, M8Q9bXg8MV, false, "");
            }
        }

        private void ConfigButton_MouseUp(object e, EventArgs o)
        {
            try
            {
                w7f9fV9nVV(false);
            }
            catch (Exception ex)
            {
                L0f4HH7TW1((LangExp(ex)), GG89uprGnE, M8Q9bXg8MV, false, "");
            }
        }
        #endregion Event Handlers

        #region Dispose

        protected override void Dispose(bool disposing)
        {
            // JKu9yiHi1y is disposed only on an explicit Dispose, not from the finalizer; the base
            // class still runs in both cases.
            if (disposing && (JKu9yiHi1y != null))
            {
                JKu9yiHi1y.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Dispose
    }
}
