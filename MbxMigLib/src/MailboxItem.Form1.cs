/*
 * Adds settable list columns to the shared MailboxItem partial class; the string columns start as
 * empty text rather than null, while RetryCount and CompletionPercentageOutOfBytes start at zero,
 * so a new item shows blanks and zeros.
 */
namespace MbxMigLib
{
    // Columns of the migration manager's mailbox list (Form1).
    public partial class MailboxItem
    {
        public string OrderNumber { get; set; } = "";
        public string Ticket { get; set; } = "";
        public string TargetDeliveryDomain { get; set; } = "";
        public int RetryCount { get; set; }
        public string StartTime { get; set; } = "";
        public string FinalComplete { get; set; } = "";
        public string SourceServer { get; set; } = "";
        public string TargetServer { get; set; } = "";
        public double CompletionPercentageOutOfBytes { get; set; }
        public string CompletionTimestamp { get; set; } = "";
        public string DataSynced { get; set; } = "";
    }
}
