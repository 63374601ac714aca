/*
 * Runs Exchange migration-batch cmdlets over a remote PowerShell runspace and turns the outcome
 * into a bool result plus the shared statusMessage field. Each method follows the same order. It
 * clears statusMessage, calls WriteLog with the domain name, and opens a runspace (MFA or plain)
 * from credentials held in registryValues. It then runs one cmdlet through RunCommand, logs the
 * result and finally calls CloseLog. StartBatchEx and CompleteBatchEx connect with the source
 * Exchange settings, while CompleteBatch connects with the target settings. Every call to logger
 * is guarded, so the methods also work with no logger set.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;

namespace MbxMigLib
{
  /// <summary>
  /// Migration opeations class; these functions will 
  /// kickstart your migration to Exchange.
  /// This class handles the call to library Logging.
  /// </summary>
  public partial class MbxMigOperations
  {
    /// <summary>
    /// Starts a migration batch.  This function will start 
    /// staging mailboxes to the cloud.
    /// #1 param - name of batch to start.
    /// #2 param - domain name in which an office 365 admin account is stored.
    /// </summary>
    /// <param name="szBatchName"></param>
    /// <param name="szDomainName"></param>
    /// <returns>Success status</returns>
    public bool StartBatchEx(string szBatchName, string szDomainName, bool msOnline = false, bool mfaEnabled = false)
    {
      // Starts false so that every path except a non-null cmdlet output ends with a false result.
      bool status = false;

      // statusMessage is an instance field shared by these methods; it is cleared here so a caller
      // never reads a message left over from an earlier call.
      statusMessage = string.Empty;

      // Runs before the try block, so an exception thrown here is not caught by this method's
      // handler.
      WriteLog(szDomainName);

      try
      {
        // msOnline reaches only the plain runspace; when mfaEnabled is true it has no effect.
        // User, password and host all come from the source-side values in registryValues.
        bool connected = mfaEnabled
          ? OpenMfaRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues))
          : OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), msOnline);

        // The cmdlet runs only on a live runspace; otherwise the else branch takes the engine's
        // error text.
        if (connected != false)
        {
          // The batch name is passed as Identity, and SkipDuplicateDetection is set to false
          // explicitly rather than left out.
          Command cmd = new Command("Start-MigrationBatch");
          cmd.Parameters.Add("Identity", szBatchName);
          cmd.Parameters.Add("SkipDuplicateDetection", false);

          // Call PS to start batch
          ICollection<PSObject> psOutput = RunCommand(cmd);

          // This entry is written before the output is checked, so it appears whether or not the
          // cmdlet returned anything.
          if (null != logger)
          {
            WriteLog(logger, Logging.actType.SystemOps, "Start-MigrationBatch",
              FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information);
          }

          // A null collection and an empty one are treated differently: null means failure, while
          // empty still counts as success.
          if (psOutput != null)
          {
            // The count is formatted into the success entry. For example, three returned objects
            // log "3" beside the batch name, and statusMessage stays empty.
            if (0 < psOutput.Count)
            {
              if (null != logger)
              {
                WriteLog(logger, Logging.actType.SystemOps, "Start-MigrationBatch",
                  FormatTwoValues(GetResourceString(19176), szBatchName, psOutput.Count.ToString()), Logging.resType.Success);
              }
            }
            else
            {
              // With empty output the caller gets an explanatory message, but status is still set
              // to true below.
              statusMessage = (string)FormatOneValue(GetResourceString(20020), szBatchName);
              if (null != logger)
              {
                WriteLogWithMessage(logger, Logging.actType.SystemOps, "Start-MigrationBatch",
                  FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4514));
              }
            }

            // Reached for both empty and non-empty output, so true does not by itself mean objects
            // came back.
            status = true;
          }
          else
          {
            // With null output, status keeps its initial false and the message names the batch.
            statusMessage = (string)FormatOneValue(GetResourceString(20118), szBatchName);
            if (null != logger)
            {
              WriteLogWithMessage(logger, Logging.actType.SystemOps, "Start-MigrationBatch",
                FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4608));
            }
          }
        }
        else
        {
          status = false;
          // The message comes from powerShellEngine rather than from an exception, since a failed
          // connection returns false here instead of throwing.
          statusMessage = (string)GetErrorMessage(powerShellEngine);
          if (null != logger)
          {
            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620),
              GetSourceExchange(registryValues), Logging.resType.Error, statusMessage);
          }
        }
      }
      catch (Exception ex)
      {
        status = false;
        // Any exception from connecting, running or logging inside the try ends up here and is
        // reported through statusMessage with a false result.
        statusMessage = (string)GetExceptionMessage(ex);
        if (null != logger)
        {
          WriteLogWithMessage(logger, Logging.actType.SystemOps, "Start-MigrationBatch",
            FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Exception, statusMessage);
        }
      }

      // Runs after both the normal path and the catch, so the log is closed once per call whenever
      // a logger exists.
      if (null != logger)
      {
        CloseLog(logger);
      }

      // Callers should read statusMessage alongside this value, because a true result can still
      // carry a message for empty output.
      return status;
    }

    /// <summary>
    /// Complete a migration batch.  This function is used to complete the one-week
    /// delta-sync and to now give the cloud control.  Once the batch is completed
    /// the batch move will be completed.
    /// #1 param - name of batch to start.
    /// #2 param - domain name in which an office 365 admin account is stored.
    /// </summary>
    /// <param name="szBatchName"></param>
    /// <param name="szDomainName"></param>
    /// <returns>Success status</returns>
    public bool CompleteBatch(string szBatchName, string szDomainName, bool msOnline = false, bool mfaEnabled = false)
    {
      // Same result rules as StartBatchEx: true only when the cmdlet returned a non-null
      // collection.
      bool status = false;

      // Cleared so that only messages from this call are visible afterwards.
      statusMessage = string.Empty;

      WriteLog(szDomainName);

      try
      {
        // Unlike the other two methods, this one opens the runspace with the target-side admin,
        // password and host from registryValues.
        bool connected = mfaEnabled
          ? OpenMfaRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues))
          : OpenRemoteRunspace((string)GetTargetExchangeAdmin(registryValues), (string)GetTargetExchangeAdminPwd(registryValues), (string)GetTargetExchange(registryValues), msOnline);

        // When the connection fails, the target host name is logged with the engine's error text.
        if (connected != false)
        {
          // Now call powershell methods.
          System.Security.SecureString ss = (System.Security.SecureString)ToSecureString(GetSourceExchangeAdminPwd(registryValues));

          // Creds
          System.Management.Automation.PSCredential cred = new System.Management.Automation.PSCredential((string)GetSourceExchangeAdmin(registryValues), ss);

          // Command to Complete migration batch
          Command cmd = new Command("Complete-MigrationBatch");
          // Add command parameter
          cmd.Parameters.Add("Identity", szBatchName);
          // Same parameter pair as the start call; only the cmdlet name differs.
          cmd.Parameters.Add("SkipDuplicateDetection", false);

          // Call PS
          ICollection<PSObject> psOutput = RunCommand(cmd);

          // Logged before inspecting the output, as in StartBatchEx.
          if (null != logger)
          {
            WriteLog(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
              FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information);
          }

          // null and empty output lead to different results, as described for StartBatchEx.
          if (psOutput != null)
          {
            // A non-empty result logs the returned object count and leaves statusMessage empty.
            if (0 < psOutput.Count)
            {
              if (null != logger)
              {
                WriteLog(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
                  FormatTwoValues(GetResourceString(19176), szBatchName, psOutput.Count.ToString()), Logging.resType.Success);
              }
            }
            else
            {
              // This empty-output message uses a different resource string from the start path,
              // yet the result is still success.
              statusMessage = (string)FormatOneValue(GetResourceString(20242), szBatchName);
              if (null != logger)
              {
                WriteLogWithMessage(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
                  FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4514));
              }
            }

            // Set for empty and non-empty output alike.
            status = true;
          }
          else
          {
            // Null output keeps status false and records a completion-specific message.
            statusMessage = (string)FormatOneValue(GetResourceString(20346), szBatchName);
            if (null != logger)
            {
              WriteLogWithMessage(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
                FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4608));
            }
          }
        }
        else
        {
          status = false;
          // The error text is taken from the engine state left by the failed runspace open.
          statusMessage = (string)GetErrorMessage(powerShellEngine);
          if (null != logger)
          {
            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620),
              GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
          }
        }
      }
      catch (Exception ex)
      {
        status = false;
        // The exception text replaces any message set earlier in the try block.
        statusMessage = (string)GetExceptionMessage(ex);
        if (null != logger)
        {
          WriteLogWithMessage(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
            FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Exception, statusMessage);
        }
      }

      // Closes the log on every exit path when a logger is present.
      if (null != logger)
      {
        CloseLog(logger);
      }

      return status;
    }

    /// <summary>
    /// Complete a migration batch. This function is used to complete the one-week
    /// delta-sync and to now give the cloud control.  Once the batch is completed
    /// the batch move will be completed.
    /// #1 param - name of batch to start.
    /// #2 param - domain name in which an office 365 admin account is stored.
    /// #3 param - msonline: true or false
    /// #4 param - MFA enabled or not
    /// </summary>
    /// <param name="szBatchName"></param>
    /// <param name="szDomainName"></param>
    /// <returns>Success status</returns>
    public bool CompleteBatchEx(string szBatchName, string szDomainName, bool msOnline = false, bool mfaEnabled = false)
    {
      // Follows the same result rules as CompleteBatch; the difference lies in which settings the
      // runspace uses.
      bool status = false;

      statusMessage = string.Empty;

      // Called with the domain name before any connection attempt, as in the other two methods.
      WriteLog(szDomainName);

      try
      {
        // Connects with the source-side admin, password and host, as StartBatchEx does, and runs
        // the same completion cmdlet as CompleteBatch.
        bool connected = mfaEnabled
          ? OpenMfaRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues))
          : OpenRemoteRunspace((string)GetSourceExchangeAdmin(registryValues), (string)GetSourceExchangeAdminPwd(registryValues), (string)GetSourceExchange(registryValues), msOnline);

        // The command is built and run only after a successful connection.
        if (connected != false)
        {
          // Pass security string.
          System.Security.SecureString ss = (System.Security.SecureString)ToSecureString(GetSourceExchangeAdminPwd(registryValues));

          // Creds
          System.Management.Automation.PSCredential cred = new System.Management.Automation.PSCredential((string)GetSourceExchangeAdmin(registryValues), ss);

          // Command to complete batch
          Command cmd = new Command("Complete-MigrationBatch");
          cmd.Parameters.Add("Identity", szBatchName);
          // SkipDuplicateDetection is passed as false, matching the other two calls.
          cmd.Parameters.Add("SkipDuplicateDetection", false);

          // Call PS
          ICollection<PSObject> psOutput = RunCommand(cmd);

          if (null != logger)
          {
            WriteLog(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
              FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information);
          }

          // null means failure, while an empty collection still returns true below.
          if (null != psOutput)
          {
            if (0 < psOutput.Count)
            {
              if (null != logger)
              {
                WriteLog(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
                  FormatTwoValues(GetResourceString(19176), szBatchName, psOutput.Count.ToString()), Logging.resType.Success);
              }
            }
            else
            {
              // Empty output sets the same message resource as CompleteBatch and keeps the success
              // result.
              statusMessage = (string)FormatOneValue(GetResourceString(20242), szBatchName);
              if (null != logger)
              {
                WriteLogWithMessage(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
                  FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4514));
              }
            }
            // True here covers both empty and non-empty output.
            status = true;
          }
          else
          {
            // Null output leaves status false and records the batch name in the message.
            statusMessage = (string)FormatOneValue(GetResourceString(20346), szBatchName);
            if (null != logger)
            {
              WriteLogWithMessage(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
                FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Information, GetResourceString(4608));
            }
          }
        }
        else
        {
          status = false;
          // A failed connection takes its message from the engine's error state.
          statusMessage = (string)GetErrorMessage(powerShellEngine);
          if (null != logger)
          {
            WriteLogWithMessage(logger, Logging.actType.SystemOps, GetResourceString(4620),
              GetTargetExchange(registryValues), Logging.resType.Error, statusMessage);
          }
        }
      }
      catch (Exception ex)
      {
        status = false;
        // Any exception inside the try sets this message and forces a false result.
        statusMessage = (string)GetExceptionMessage(ex);
        if (null != logger)
        {
          WriteLogWithMessage(logger, Logging.actType.SystemOps, "Complete-MigrationBatch",
            FormatOneValue(GetResourceString(19320), szBatchName), Logging.resType.Exception, statusMessage);
        }
      }

      // The log is closed once, after the result is fixed.
      if (null != logger)
      {
        CloseLog(logger);
      }

      // The result together with statusMessage tells the caller what happened: on failure the
      // message explains why, and on success a non-empty message signals empty output.
      return status;
    }
  }
}
