/*
 * Each member is an expression-bodied static property, so the fixed English sentence is returned
 * anew on every read and nothing is stored or formatted here.
 */
namespace MbxMigConf
{
    /// <summary>
    /// Messages of the Target form's save and connection check (Target.SaveAndVerify), as their names state
    /// them.
    /// </summary>
    internal static class Msg
    {
        internal static string TargetDomainNameNotFilled => "The target domain name is not specified";
        internal static string TargetProxyPortNotFilled => "The port is not specified";
        internal static string TargetProxyServerNotFilled => "The server is not specified";
        internal static string TargetSrvNameNotFilled => "The target server name is not specified";
        /// <summary>
        /// The text reports a general error during saving, not one particular empty field as the
        /// messages above do.
        /// </summary>
        internal static string TargetValueNotFilled => "An unexpected error occured when saving configuration data";
        internal static string TargetConnectionSucceeded => "Target settings have been saved and the connection succeeded";
        internal static string ConnectionFailed => "The connection failed";
        /// <summary>
        /// Ends in a colon and a space, unlike ConnectionFailed, so a reason text can be appended
        /// straight after it.
        /// </summary>
        internal static string ConnectionFailedReason => "The connection failed: ";
        internal static string MailConnectionFailed => "The connection to the Exchange server failed";
        internal static string ldapfail => "The connection to the directory failed";
        internal static string ToolTipHelp11 => "The cloud server type is already selected";
    }
}
