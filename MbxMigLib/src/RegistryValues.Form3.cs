namespace MbxMigLib
{
    // Settings the move dialog (Form3) and the migration manager's user log and automatic move
    // (Form1.UserCommands) read, loaded as optional values by Form1.CheckLicense. An empty string skips the
    // step it switches on.
    public partial class RegistryValues
    {
        public int IgnoreWarnings { get; set; }
        public string ForceOrganizationalUnit { get; set; } = "";
        public string RemoteUserName { get; set; } = "";
        public string RemotePassword { get; set; } = "";
        public string MigrationGroup { get; set; } = "";
        public string preMigrationScript { get; set; } = "";
        public int UpdateTargetAddresses { get; set; }
        public int CheckLicenses { get; set; }
        public int SvcRUserAllowMailboxRegex { get; set; }
    }
}
