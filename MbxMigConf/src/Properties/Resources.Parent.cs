using System.Drawing;

namespace MbxMigConf.Properties
{
    internal partial class Resources
    {
        // Blank placeholder: no icon file exists.
        internal static Icon TrayIcon => Icon.FromHandle(new Bitmap(16, 16).GetHicon());
    }

    /// <summary>
    /// Status texts of a newly added domain's row in the migration manager's list.
    /// </summary>
    internal static class Resources1
    {
        internal static string Starting => "Starting";
        internal static string Initializing => "Initializing";
    }
}
