namespace MbxMigLib
{
    // Move settings entered in Form3 (btnStart_Click) for a single mailbox move.
    public partial class MoveParameters
    {
        public string TargetDatabase { get; set; }
        public bool PrimaryOnly { get; set; }
        public bool SuspendWhenReadyToComplete { get; set; }
        public bool AcceptLargeDataLoss { get; set; }
    }
}
