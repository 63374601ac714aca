namespace MbxMigConf
{
    public partial class Source
    {
        /// <summary>
        /// The background job btnConnect_Click starts on its own thread: it runs the form's own
        /// chain for the chosen server type - ValidateInput, SaveConfig (which writes the settings
        /// and verifies the connection through InitPowerShellAndVerifyConnection) and, for type 0,
        /// CheckPreRequisites. Those methods show their results themselves through the thread-safe
        /// helpers; the end of the thread is what connectTimer_Tick waits for. An exception would
        /// end the whole program on this thread, so it ends the job and shows its text instead
        /// (e.g. a hidden-string marker used as an address).
        /// </summary>
        internal class ConnectionWorker
        {
            internal Source owner;
            internal int serverType;

            internal void Run()
            {
                try
                {
                    owner.SetState(serverType);
                }
                catch (System.Exception e)
                {
                    owner.SetMouseEnterTxtToolTip(e.Message, owner.i98cemavae, owner.lblStatusMessage);
                }
            }
        }
    }
}
