namespace MbxMigConf
{
    public partial class Target
    {
        /// <summary>
        /// The closure class behind OnServerTypeSelected: the background job that
        /// runs on applySettingsThread for the chosen server type. It runs the form's own chain,
        /// ApplyTargetSettings - _IsValid, SaveTargetSettings (which writes the settings and
        /// verifies the connection through VerifyConnection) and, for type 0,
        /// CheckTargetConfiguration. Those methods show their results themselves through the
        /// thread-safe helpers; the end of the thread is what WorkerTimer_Tick waits for. An
        /// exception would end the whole program on this thread, so it ends the job and shows its
        /// text instead.
        /// </summary>
        internal sealed class ServerTypeJob
        {
            internal Target target;
            internal int serverType;

            internal void Run()
            {
                try
                {
                    target.ApplyTargetSettings(serverType);
                }
                catch (System.Exception e)
                {
                    target.ShowErrorToolTip(e.Message, target.tipMessage, target.lblTargetMessage);
                }
            }
        }
    }
}
