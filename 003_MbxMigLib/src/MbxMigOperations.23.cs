namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
    }
}
