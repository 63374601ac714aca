/*
 * Holds only string constants, split into four static classes: the registry and log strings are
 * public, while the PowerShell command pieces, LDAP messages and recipient member names stay
 * internal to the library. Strings with {0}-style slots are composite format strings, so a caller
 * must supply one argument for each index up to the highest one used, or string.Format throws a
 * FormatException.
 */
namespace MbxMigLib
{
    /// <summary>
    /// Registry keys of the local Exchange install and the text of the log file lines.
    /// </summary>
    public static class Strings
    {
        public const string sInstallKey = "SOFTWARE\\Microsoft\\ExchangeServer\\v15\\Setup";
        public const string sInstallKey2010 = "SOFTWARE\\Microsoft\\ExchangeServer\\v14\\Setup";
        public const string sSubKey2007 = "SOFTWARE\\Microsoft\\Exchange\\v8.0";
        public const string sSubKey2010 = "SOFTWARE\\Microsoft\\ExchangeServer\\v14";
        public const string sSubKey2013 = "SOFTWARE\\Microsoft\\ExchangeServer\\v15";
        public const string szPath = "MsiInstallPath";
        public const string ver2007 = "2007";
        public const string ver2010 = "2010";
        public const string ver2013_16_19 = "2013";

        // A log line: time, operation kind, operation, object, result [, reason].
        public const string logHeader = "Time\tKind\tOperation\tObject\tResult\tReason";
        /// <summary>
        /// Five tab-separated slots that line up with the first five header columns; logResultExt
        /// adds a sixth for Reason. A value that itself contains a tab would push the later fields
        /// into the wrong columns.
        /// </summary>
        public const string logResult = "{0}\t{1}\t{2}\t{3}\t{4}";
        public const string logResultExt = "{0}\t{1}\t{2}\t{3}\t{4}\t{5}";
        /// <summary>
        /// Year first, and HH gives a 24-hour hour, so stamps in this form sort as text in time
        /// order.
        /// </summary>
        public const string logDateFrmt = "yyyy-MM-dd HH:mm:ss";
        public const string logSysOpr = "System";
        public const string logDbOpr = "Database";
        public const string logLicOpr = "Licensing";
        public const string logError = "Error";
        public const string logException = "Exception";
        public const string logSuccess = "Success";
        public const string logInformation = "Information";
    }

    /// <summary>
    /// Commands, member names and messages of the Exchange checks in MbxMigOperations.DatabasesAndConnectivity.
    /// </summary>
    internal static class AppConstants
    {
        public const string cmdGetAllMbxDbases = "Get-MailboxDatabase";
        /// <summary>
        /// Both slots sit inside single quotes, so a value containing an apostrophe, such as a'b,
        /// ends the quoted text early unless it is first doubled to a''b.
        /// </summary>
        public const string cmdGetAllMbx = "Get-Mailbox -Identity '{0}' -DomainController '{1}'";
        // The replication-service check script: a credential for the source admin, then
        // Test-MigrationServerAvailability against the source server.
        public const string cmdAddCredential = "$user = '";
        /// <summary>
        /// Joined in the order they are declared with an admin name and password, say admin and pw,
        /// the pieces give: $user = 'admin'; $cred = New-Object
        /// System.Management.Automation.PSCredential($user, (ConvertTo-SecureString 'pw'
        /// -AsPlainText -Force)); and the password travels as plain text inside single quotes.
        /// </summary>
        public const string cmdAddEndCredential = "'; ";
        public const string cmdAddMoveReqSrc = "$cred = New-Object System.Management.Automation.PSCredential($user, (ConvertTo-SecureString '";
        public const string cmdAddRequestEnd = "' -AsPlainText -Force)); ";
        public const string cmdInboundMachine = "$inbound = $true; ";
        /// <summary>
        /// Ends with a space so a server name can follow directly; cmdCredentialParam refers to
        /// $cred, which only exists once the credential pieces above have run earlier in the same
        /// script.
        /// </summary>
        public const string cmdGetMoveStatCred = "Test-MigrationServerAvailability -ExchangeRemoteMove -RemoteServer ";
        public const string cmdCredentialParam = " -Credentials $cred";
        public const string cmdCredentialHostName = "";
        public const string cmdSvrName = "Mounted";
        public const string pNameDName = "Name";
        public const string pNameSummary = "DatabaseSize";
        public const string pNameUPn = "UserPrincipalName";
        public const string pNameOutValue = "Result";
        public const string valMounted = "";
        public const string color_green = "Success";
        public const string defaultDomainName = "Exchange";
        public const string wrTotRecord = "{0}: records read";
        public const string wrConnected = "{0}: connected";
        public const string errCmdRetNoRec = "The command returned no records.";
        public const string errCmdRetNull = "The command returned null.";
        public const string errNoRecordFound = "No record found.";
        public const string infoOpFailed = "Operation failed";
        public const string opCreateRemoteRS = "Create remote runspace";
    }

    /// <summary>
    /// Log titles and messages of the LDAP lookups in MbxMigOperations.UserStatus.
    /// </summary>
    internal static class GlobalConstants
    {
        public const string MBXPROC_TITLE = "Mailbox processing";
        public const string szNoLdapAttrFetchStatMsg = "LDAP attributes fetched for {0}";
        public const string szNoLdap_UPN_StatMsg = "No LDAP entry found with UPN {0}";
        public const string szLdapAddressPrefix = "LDAP://";
        public const string szEnabled = "Enabled";
        public const string szDisabled = "Disabled";
        public const string szNotAvailable = "Not available";
        public const string szNullValue = "NULL";
    }

    /// <summary>
    /// Member names read from Exchange recipient objects.
    /// </summary>
    internal static class MbxMigAttrConstants
    {
        public const string AttrDisPlayName = "DisplayName";
        public const string AttrAlias = "Alias";
        public const string AttrIdentity = "Identity";
        public const string AttrPrimSmtpAddr = "PrimarySmtpAddress";
    }
}
