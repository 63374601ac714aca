/*
 * Supplies fixed English texts under the path Resources.Main.Strings. Each one is an
 * expression-bodied property that returns the same literal on every read. Changing a literal here
 * changes it for every caller, with no resource file involved.
 */
namespace MbxMigConf.Properties
{
    // Resources.Main.Strings: the link texts of the operations list and the messages of the extra
    // operation (Form1.OperationsListEvents).
    internal partial class Resources
    {
        /// <summary>
        /// Holds only the nested Strings class, which gives callers the three-level path.
        /// </summary>
        internal static class Main
        {
            internal static class Strings
            {
                internal static string MsgSelect => "Select";
                internal static string MsgDetails => "Details";
                internal static string MsgVerify => "Verify";
                internal static string MsgIdentify => "Identify";
                internal static string MsgFallbackSelect => "Select fallback";
                internal static string MsgFallback => "Fallback";
                internal static string MsgCertify => "Certify";
                internal static string MsgExtraOpPerformed => "The extra operation has been performed.";
                internal static string MsgErrPerformExtraOp => "The extra operation could not be performed";
                internal static string LinkPrev => "Previous";
            }
        }
    }
}
