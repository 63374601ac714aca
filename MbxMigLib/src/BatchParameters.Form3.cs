namespace MbxMigLib
{
    // Batch settings entered in Form3's batch mode (okButton_Click) and stored with the batch as
    // JSON.
    public partial class BatchParameters
    {
        public string BatchName { get; set; } = "";
        public bool PrimaryOnly { get; set; }
        public bool ArchiveOnly { get; set; }
        public bool SuspendWhenReadyToComplete { get; set; }
        public string Priority { get; set; } = "";
    }
}
