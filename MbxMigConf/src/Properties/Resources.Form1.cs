/*
 * Each property returns a fixed English literal, so no resource file or culture lookup is
 * involved.
 */
namespace MbxMigConf.Properties
{
    // Members of Properties.Resources used by Form1.
    internal partial class Resources
    {
        internal static string PendingDeleted => "Pending deleted";
        internal static string DefaultBatch => "Default batch";
        internal static string ViwerHeader => "Move";
        internal static string SecurityAndCompliance => "Security and compliance";
        /// <summary>
        /// The {0} slot takes the user's name through string.Format.
        /// </summary>
        internal static string UG2JX_IrD => "Do you want to delete the user {0}?";
    }
}
