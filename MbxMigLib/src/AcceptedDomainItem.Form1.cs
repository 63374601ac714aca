namespace MbxMigLib
{
    // Target domain that users of an accepted domain are moved to (Form1).
    public partial class AcceptedDomainItem
    {
        public string TargetDomain { get; set; } = "";
    }
}
