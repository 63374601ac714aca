namespace MbxMigConf
{
    public partial class Source : System.Windows.Forms.Form
    {
    }
}
