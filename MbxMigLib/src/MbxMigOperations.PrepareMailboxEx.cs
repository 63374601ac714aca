/*
 * Creates a mailbox on the target Exchange server by opening a remote PowerShell runspace with
 * admin credentials from registryValues and running New-Mailbox. The outcome comes back as a bool,
 * with failure text in the shared statusMessage field, and each outcome is logged. RunScript sends
 * script text through the same shared powerShellEngine. Parameter names and log texts are looked
 * up by number through GetResourceString.
 */
using System;
using System.Management.Automation.Runspaces;
using ElvoTra;

namespace MbxMigLib
{
    public partial class MbxMigOperations
    {
        #region Exchange 2013-2019 
        /// <summary>
        /// Clears statusMessage first and returns true only when New-Mailbox returns a result.
        /// szDomainName is only written to the log.
        /// </summary>
        public bool PrepareMailboxEx(string szMailbox, string szDomainName, string szRootOU)
        {
            bool success = false;
            Command cmd_createMailbox = null;

            statusMessage = string.Empty;
            WriteLog(szDomainName);

            try
            {
                // The command is built only after the remote runspace opens. If it fails, the
                // engine's error text becomes the status and nothing runs.
                if (OpenRemoteRunspace(registryValues.TargetExchangeAdmin, registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange, false) == false)
                {
                    success = false;
                    statusMessage = powerShellEngine.ErrorMsg;

                    if (logger != null)
                        logger.Log(Logging.actType.SystemOps, GetResourceString(4620), registryValues.TargetExchange, Logging.resType.Error, statusMessage);
                }
                else
                {
                    //https://docs.microsoft.com/en-us/powershell/module/exchange/mailboxes/new-mailbox?view=exchange-ps
                    cmd_createMailbox = new Command("New-Mailbox");
                    cmd_createMailbox.Parameters.Add("Name", szMailbox);
                    // The mailbox name fills four parameters and szRootOU fills a fifth. The last
                    // gets GenerateRandomPassword(15) wrapped as a SecureString.
                    cmd_createMailbox.Parameters.Add(GetResourceString(4700), szMailbox);
                    cmd_createMailbox.Parameters.Add(GetResourceString(4740), szMailbox);
                    cmd_createMailbox.Parameters.Add(GetResourceString(7634), szMailbox);
                    cmd_createMailbox.Parameters.Add(GetResourceString(5192), szRootOU);
                    cmd_createMailbox.Parameters.Add(GetResourceString(22438), ToSecureString(GenerateRandomPassword(15)));

                    // A null result from RunCommand counts as failure, and any non-null result as
                    // success.
                    if (RunCommand(cmd_createMailbox) == null)
                    {
                        statusMessage = string.Format("Error when creating new mailbox: {0}", szMailbox);

                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "New-Mailbox", string.Format("Creating {0}", szMailbox), Logging.resType.Information, GetResourceString(4608));
                    }
                    else
                    {
                        if (logger != null)
                            logger.Log(Logging.actType.SystemOps, "New-Mailbox", string.Format("Creating {0}", szMailbox), Logging.resType.Success);

                        success = true;
                    }
                }
            }
            catch (Exception exc)
            {
                success = false;

                statusMessage = exc.Message;

                if (logger != null)
                    logger.Log(Logging.actType.SystemOps, "New-Mailbox", string.Format("Creating {0}", szMailbox), Logging.resType.Exception, statusMessage);
            }

            // The logger is closed on every path: success, failure or exception.
            if (logger != null)                
                logger.Close();

            return success;
        }
        #endregion
        #region Exchange 2013 Stuff

        public bool RunScript(string scriptCommand)
        {
            // Uses the already shared powerShellEngine and opens no runspace itself. A false
            // result copies the engine's error into statusMessage.
            if (RunPowerShellCommand2(powerShellEngine, scriptCommand) == false)
            {
                statusMessage = powerShellEngine.ErrorMsg;
                return false;
            }

            return true;
        }
        #endregion

        private static string GetResourceString(int id)
        {
            return (string)StringTable.StringResources.mZxMDLZMSF(id);
        }
    }
}
