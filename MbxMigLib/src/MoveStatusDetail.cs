/*
 * Carries one mailbox move's status text, percent complete and total size as strings, which start
 * as empty, "Unknown" and "Unknown" until filled in.
 */
namespace MbxMigLib
{
    public partial class MoveStatusDetail
    {
        public string StatusDetail { get; set; }
        public string PercentComplete { get; set; }
        public string TotalMailboxSize { get; set; }

        public MoveStatusDetail()
        {
            //Default constructor
            StatusDetail = "";
            PercentComplete = "Unknown";
            TotalMailboxSize = "Unknown";
        }
    }
}
