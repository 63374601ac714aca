namespace MbxMigLib
{
    // Whether a new move request of a single mailbox runs at once or is created suspended (Form1).
    public partial class MoveParameters
    {
        public bool StartImmediately { get; set; }
    }
}
