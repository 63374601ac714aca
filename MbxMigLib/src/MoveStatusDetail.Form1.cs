namespace MbxMigLib
{
    // Parts of a move status shown by the migration manager (Form1).
    public partial class MoveStatusDetail
    {
        public string StatusTime { get; set; } = "";
        public string Context { get; set; } = "";
        public string Reason { get; set; } = "";
    }
}
