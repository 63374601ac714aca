namespace MbxMigLib
{
    // Target database of a batch, chosen in the migration manager (Form1).
    public partial class BatchParameters
    {
        public string TargetDatabase { get; set; } = "";
    }
}
