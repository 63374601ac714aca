namespace MbxMigLib
{
    // Target database of a batch, entered in Form3's batch settings. (The migration manager, Form1,
    // keeps a batch's target database through SetBatchMoveDatabase and its archive database in
    // ArchiveDatabase.)
    public partial class BatchParameters
    {
        public string TargetDatabase { get; set; } = "";
    }
}
