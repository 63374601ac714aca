namespace MbxMigLib
{
    // Settings the migration manager (Form1) reads from HKLM SOFTWARE\EffluxMigrator and keeps
    // here. Strings start empty, flags at 0.
    public partial class RegistryValues
    {
        public string License { get; set; } = "";
        public string LicSN { get; set; } = "";
        public string SolutionPath { get; set; } = "";
        public string Certificate { get; set; } = "";
        public string LogDir { get; set; } = "";
        public int CMutHour { get; set; }
        public int CMiLimit { get; set; }
        public string CType { get; set; } = "";
        public string DOneDrives { get; set; } = "";
        public string CSPass { get; set; } = "";
        public string CSou { get; set; } = "";
        public int CSTLS { get; set; }
        public int CSSkipCert { get; set; }
        public string Language { get; set; } = "";
        public string CTPass { get; set; } = "";
        public string TryMigrate { get; set; } = "";
        public string MigrateTo { get; set; } = "";
        public string SkipEntra { get; set; } = "";
        public int SkipSourceLookup { get; set; }
        public int SkipMFolders { get; set; }
        public int DefaultPolicy { get; set; }
        public string PolicyName { get; set; } = "";
        public string ProxyServer { get; set; } = "";
        public string ProxyPass { get; set; } = "";
        public string Timeout { get; set; } = "";
        public int CTTLS { get; set; }
        public string RetainLogDays { get; set; } = "";
        public string ServicePass { get; set; } = "";
        public string ServiceUser { get; set; } = "";
        public string ResultsDir { get; set; } = "";
        public string PSPass { get; set; } = "";
        public string PTPass { get; set; } = "";
        public string TargetServer { get; set; } = "";
        public int SkipTargetLookup { get; set; }

        public int LicenseState { get; set; }
        public int ThrottleState { get; set; }
        public int MigrationType { get; set; }
        public int SkipFullSyncBeforeCutover { get; set; }
        public int Mode { get; set; }
        public int MigType { get; set; }
        public string MbxExchange { get; set; } = "";
        public string AccessToken { get; set; } = "";
        public string TenantID { get; set; } = "";
        public bool UseSsl { get; set; }
        public int MigrationEngine { get; set; }
        public string ExchangeAuthentication { get; set; } = "";
        public int ExtraOperationType { get; set; }
        public int ExtraOperationMode { get; set; }
        public int ExtraOperationOption { get; set; }
        public int ExtraOperationAlternateOption { get; set; }
        public int MigrationMethod { get; set; }
        public int ConnectionMode { get; set; }
        public int UseModernAuth { get; set; }
    }
}
