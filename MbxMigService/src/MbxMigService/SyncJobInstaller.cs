/*
 * Registers the mailbox migration program as a Windows service during installation: installer
 * tools find this class through its RunInstaller attribute, and the constructor sets up one
 * installer for the service and one for its process, which runs as LocalSystem.
 */
using System.Configuration.Install;
using System.ServiceProcess;

namespace MbxMigService
{
    [System.ComponentModel.RunInstaller(true)]
    public class SyncJobInstaller : System.Configuration.Install.Installer
    {
        private ServiceProcessInstaller serviceProcessInstaller;

        private ServiceInstaller serviceInstaller;

        public SyncJobInstaller()
        {
            this.serviceProcessInstaller = new ServiceProcessInstaller();
            this.serviceInstaller = new ServiceInstaller();

            this.serviceProcessInstaller.Account = ServiceAccount.LocalSystem;

            this.serviceInstaller.StartType = ServiceStartMode.Automatic;
            // ServiceName identifies the service to the service control manager.
            this.serviceInstaller.ServiceName = "MbxMigrationService";
            this.serviceInstaller.DisplayName = "MbxMigrationService";
            this.serviceInstaller.Description = "Multi Threaded Mailbox Migration Service";

            base.Installers.Add(serviceInstaller);
            base.Installers.Add(serviceProcessInstaller);
        }

    }
}
