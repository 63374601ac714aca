/*
 * Holds one part of a partial settings class, made only of auto-properties with no logic or
 * checks; the other part adds the settings the move dialog reads. Strings start as "" rather than
 * null, so readers can compare them without a null test.
 */
namespace MbxMigLib
{
    // Settings of the migration manager (Form1), loaded by Form1.CheckLicense from HKLM
    // SOFTWARE\EffluxMigrator; License is required, the others are optional (missing: "" or 0).
    public partial class RegistryValues
    {
        public string License { get; set; } = "";
        public int LicenseState { get; set; }
        public int ThrottleState { get; set; }
        public int MigrationType { get; set; }
        public int SkipFullSyncBeforeCutover { get; set; }
        public int MigType { get; set; }
        public string MbxExchange { get; set; } = "";
        public string AccessToken { get; set; } = "";
        public string TenantID { get; set; } = "";
        /// <summary>
        /// UseSsl is the only bool in this part, so its unset value is false rather than 0.
        /// </summary>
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
