namespace MbxMigLib
{
    public partial class AcceptedDomainItem
    {
        public string AcceptedDomain { get; set; }
        public string RootOU { get; set; }
    }
    public class BatchItem
    {
        public int BatchId { get; set; }
        public string BatchName { get; set; }
        public string Status { get; set; }
        public string Endpoint { get; set; }
        /// <summary>
        /// Total, Synced, Finalized and Failed are independent counts; nothing here keeps Synced,
        /// Finalized or Failed at or below Total.
        /// </summary>
        public int Total { get; set; }
        public int Synced { get; set; }
        public int Finalized { get; set; }
        public int Failed { get; set; }
    }
    public class DatabaseItem
    {
        public string MailboxDatabase { get; set; }
        /// <summary>
        /// Size is kept as text, so sorting compares strings, not byte counts.
        /// </summary>
        public string DatabaseSize { get; set; }
        public bool IsMounted { get; set; }
    }
    public class AcceptedDomainDetailItem
    {
        public string UsageLocation { get; set; }
        public string DefaultUserLicense { get; set; }
        // The move dialog (Form3.MoveToCloud) adds an address in SmtpDomain and mail-enables under Name; the
        // migration manager (Form1.UserCommands) logs the user's configuration from Source and SourceCloud.
        public string SmtpDomain { get; set; } = "";
        public string Name { get; set; } = "";
        public string Source { get; set; } = "";
        public string SourceCloud { get; set; } = "";
    }
}
