/*
 * Runs one Service1 instance under the Windows service control manager.
 */
using System.ServiceProcess;

namespace ServiceHost
{
    internal static class ProgramEntry
    {
        static void Main()
        {
            ServiceBase.Run(new ServiceBase[] { new MbxMigService.Service1() });
        }
    }
}
