using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Collections;
using System.Runtime.CompilerServices;



namespace MbxMigLib
{
    /// <summary>
    /// PowerShell operations for Exchange Mailbox operations
    /// </summary>
    public partial class MbxMigOperations
    {
        /// <summary>
        /// Retrieve the list of Batches
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetAllBatchesEx( ref List<BatchItem> batchList, bool msOnline = false, bool mfaEnabled = false )
        {
            bool bRet = false;

            // statusMessage is shared by every method of this class; it is cleared first so that,
            // after the call, callers read only this call's outcome from it.
            statusMessage = string.Empty;
            WriteLog(GetResourceString(3292));

            // Every failure inside this block lands in the catch below, including a parse error
            // partway through the loop, so the method reports false instead of throwing.
            try
            {   //  Setup a command for getting batch info.
                // When mfaEnabled is set, OpenMfaRemoteRunspace is used and msOnline is not passed
                // on.
                if ( !mfaEnabled ? OpenRemoteRunspace( registryValues.SourceExchangeAdmin, registryValues.SourceExchangeAdminPwd, registryValues.SourceExchange, msOnline ) : OpenMfaRemoteRunspace( registryValues.SourceExchangeAdmin, registryValues.SourceExchangeAdminPwd, registryValues.SourceExchange ) )
                {
                    Command cmd = new Command( "Get-MigrationBatch" );

                    // A null result takes the same path as an empty one, so the caller gets the
                    // same "No Batches found." status for both.
                    ICollection<PSObject> batchResult = RunCommand( cmd );

                    if ( batchResult != null )
                    {
                        if ( batchResult.Count > 0 )
                        {
                            // Items are appended to the caller's list and the list is never
                            // cleared here, so it must already exist, and a second call with the
                            // same list adds the same batches again.
                            foreach ( PSObject batchObject in batchResult )
                            {
                                // A batch with no identity value or no status value is skipped
                                // without a message, so one incomplete entry does not fail the
                                // whole listing.
                                if ( batchObject.Members[ "Identity" ].Value == null )
                                    continue;

                                if ( batchObject.Members[GetResourceString(5258)].Value == null )
                                    continue;

                                BatchItem batch = new BatchItem();

                                batch.BatchName = ( batchObject.Members[ "Identity" ].Value.ToString() );

                                batch.Status = ( batchObject.Members[GetResourceString(5258)].Value.ToString() );

                                // The counters are read with int.Parse, so a missing, null or
                                // non-numeric value throws. The catch then returns false, but
                                // batches added earlier in the loop stay in batchList.
                                batch.Total = int.Parse( batchObject.Members[GetResourceString(8134)].Value.ToString() );

                                batch.Synced = int.Parse( batchObject.Members[GetResourceString(8158)].Value.ToString() );

                                batch.Finalized = int.Parse( batchObject.Members[GetResourceString(8184)].Value.ToString() );

                                batch.Failed = int.Parse( batchObject.Members[GetResourceString(8216)].Value.ToString() );

                                batchList.Add( batch );

                                // One success entry is logged for each batch added, not one for
                                // the whole call.
                                if ( logger != null )
                                    logger.Log( Logging.actType.SystemOps,"Get-MigrationBatch", "", Logging.resType.Success );
                            }
                            // True whenever at least one object came back, even if every one was
                            // skipped, so success can come with nothing added to the list.
                            bRet = true;
                        }
                        else
                        {
                            statusMessage = "No Batches found.";
                            if ( logger != null )
                                logger.Log( Logging.actType.SystemOps,"Get-MigrationBatch", "", Logging.resType.Information,"No results" );
                        }
                    }
                    else
                    {
                        statusMessage = "No Batches found.";
                        if ( logger != null )
                            logger.Log( Logging.actType.SystemOps,"Get-MigrationBatch", "", Logging.resType.Information,"No results" );
                    }
                }
                else
                {
                    bRet = false;
                    // When the runspace cannot be opened, the engine's error text becomes the
                    // status the caller sees.
                    statusMessage = powerShellEngine.ErrorMsg;
                    if ( logger != null )
                        logger.Log( Logging.actType.SystemOps,"Target Exchange" , registryValues.TargetExchange, Logging.resType.Error, statusMessage );
                }
            }
            catch ( Exception ex )
            {
                bRet = false;
                // The exception message replaces any status set earlier in this call.
                statusMessage = ex.Message;

                if ( logger != null )
                    logger.Log( Logging.actType.SystemOps,"Get-MigrationBatch", "", Logging.resType.Exception, statusMessage );
            }

            // This runs after every path through the try, including a caught exception, so the
            // logger is closed once at the end of each call.
            if ( logger != null )
            {
                logger.Close();
            }

            return bRet;
        }

        /// <summary>
        /// Get batch item move mailbox statistic
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetMoveMailboxStats( string exgServer, string exgAdmin, string exgPwd, string szMailbox, string szDomainName, ref MoveStatusDetail moveStatusDetail, bool msOnline = false, bool mfaEnabled = false )
        {
            // Stays false unless statistics were returned for the mailbox.
            bool bRet = false;

            statusMessage = string.Empty;
            WriteLog( szDomainName );

            try
            {
                // Unlike the batch listing, the server and credentials come from the arguments.
                // With mfaEnabled the MFA runspace is opened and msOnline is not passed on.
                if ( !mfaEnabled ? OpenRemoteRunspace( exgAdmin, exgPwd, exgServer, msOnline ) : OpenMfaRemoteRunspace( exgAdmin, exgPwd, exgServer ) )
                {
                    Command cmd = new Command( "Get-MoveRequestStatistics" );
                    cmd.Parameters.Add( "Identity", szMailbox );

                    ICollection<PSObject> moveResult = RunCommand( cmd );

                    if ( moveResult != null )
                    {
                        if ( moveResult.Count > 0 )
                        {
                            foreach ( PSObject moveObject in moveResult )
                            {
                                // A new detail object is assigned for each result, so when several
                                // move requests come back only the last one's values reach the
                                // caller.
                                moveStatusDetail = new MoveStatusDetail();

                                // Each field is read in its own try, so a missing or null member
                                // falls back to a placeholder without losing the other fields.
                                try
                                {
                                    moveStatusDetail.StatusDetail = moveObject.Members[ "StatusDetail" ].Value.ToString();
                                }
                                catch
                                {
                                    moveStatusDetail.StatusDetail = "Unknown";
                                }

                                try
                                {
                                    moveStatusDetail.PercentComplete = moveObject.Members[ "PercentComplete" ].Value.ToString();
                                }
                                catch
                                {
                                    // The placeholder for an unreadable percentage comes from the
                                    // resource strings, not from a literal.
                                    moveStatusDetail.PercentComplete = GetResourceString(3198);
                                }

                                try
                                {
                                    moveStatusDetail.TotalMailboxSize = moveObject.Members[ "TotalMailboxSize" ].Value.ToString();

                                    // Cuts the size text one character before the last opening
                                    // parenthesis, dropping the space before it: a value such as
                                    // "1.5 GB (1,610,612,736 bytes)" becomes "1.5 GB". With no '('
                                    // LastIndexOf gives -1, the length becomes -2, Substring
                                    // throws, and the catch stores "---".
                                    moveStatusDetail.TotalMailboxSize = moveStatusDetail.TotalMailboxSize.Substring( 0, moveStatusDetail.TotalMailboxSize.LastIndexOf( '(' ) - 1 );
                                }
                                catch
                                {
                                    moveStatusDetail.TotalMailboxSize = "---";
                                }

                                if ( logger != null )
                                {
                                    logger.Log( Logging.actType.SystemOps,"Get-MoveRequestStatistics", string.Format( "Identity={0}", szMailbox), Logging.resType.Success );
                                }
                            }
                            // When nothing comes back, moveStatusDetail keeps whatever object the
                            // caller passed in.
                            bRet = true;
                        }
                        else
                        {
                            statusMessage = string.Format( "No move results found for mailbox db {0}", szMailbox);
                            if ( logger != null )
                                logger.Log( Logging.actType.SystemOps,"Get-MoveRequestStatistics", string.Format( "Identity={0}",szMailbox), Logging.resType.Information,"No results" );
                        }
                    }
                    else
                    {
                        statusMessage = string.Format( "No move results found for mailbox db {0}", szMailbox );
                        if ( logger != null )
                            logger.Log( Logging.actType.SystemOps,"Get-MoveRequestStatistics", string.Format( "Identity={0}", szMailbox), Logging.resType.Information,"No results" );
                    }
                }
                else
                {
                    bRet = false;
                    // The engine's error text explains why the runspace did not open.
                    statusMessage = powerShellEngine.ErrorMsg;
                    if ( logger != null )
                        logger.Log( Logging.actType.SystemOps,"Target Exchange" , exgServer, Logging.resType.Error, statusMessage );
                }
            }
            catch ( Exception ex )
            {
                bRet = false;
                // Any exception, including one from the runspace setup, ends here with false and
                // its message as the status.
                statusMessage = ex.Message;

                if ( logger != null )
                    logger.Log( Logging.actType.SystemOps,"Get-MoveRequestStatistics", string.Format( "Identity={0}", szMailbox), Logging.resType.Exception, statusMessage );
            }

            if ( logger != null )
            {
                logger.Close();
            }

            return bRet;
        }

        /// <summary>
        /// Remove the batch item in Exchange server
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool RemoveMailbox( string szMailbox, string szDomainName, bool msOnline = false )
        {
            bool bRet = false;

            statusMessage = string.Empty;
            WriteLog( szDomainName );

            try
            {
                // The connection always uses the target Exchange settings from registryValues, and
                // this method has no MFA path.
                if ( OpenRemoteRunspace( registryValues.TargetExchangeAdmin, registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange, msOnline ) )
                {
                    Command cmd = new Command( "Remove-MoveRequest" );
                    // Confirm=false lets Remove-MoveRequest run without an interactive
                    // confirmation prompt.
                    cmd.Parameters.Add( "Confirm", false );

                    cmd.Parameters.Add( "Identity", szMailbox );

                    cmd.Parameters.Add(GetResourceString(8812), null );

                    ICollection<PSObject> batchResult = RunCommand( cmd );
                    if ( batchResult != null )
                    {
                        // Any non-null result counts as success, even an empty one; an empty
                        // result only sets a status message and logs it as information.
                        bRet = true;
                        if ( batchResult.Count > 0 )
                        {
                            if ( logger != null )
                                logger.Log( Logging.actType.SystemOps,"Remove-MoveRequest", string.Format( "Identity={0}", szMailbox), Logging.resType.Success );
                        }
                        else
                        {
                            statusMessage = string.Format( "Unknown batch item: {0}", szMailbox );
                            if ( logger != null )
                                logger.Log( Logging.actType.SystemOps,"Remove-MoveRequest", string.Format( "Identity={0}", szMailbox), Logging.resType.Information,"No results" );
                        }
                    }
                    else
                    {
                        statusMessage = string.Format( "Unknown batch item: ", szMailbox );
                        if ( logger != null )
                            logger.Log( Logging.actType.SystemOps,"Remove-MoveRequest", string.Format( "Identity={0}", szMailbox), Logging.resType.Information,"No results" );
                    }
                }
                else
                {
                    // Only a failed connection or an exception returns false from this method.
                    bRet = false;
                    statusMessage = powerShellEngine.ErrorMsg;
                    if ( logger != null )
                        logger.Log( Logging.actType.SystemOps,"Target Exchange" , registryValues.TargetExchange, Logging.resType.Error, statusMessage );
                }
            }
            catch ( Exception ex )
            {
                bRet = false;
                // The caller gets the exception message through statusMessage, while the return
                // value is false.
                statusMessage = ex.Message;

                if ( logger != null )
                    logger.Log( Logging.actType.SystemOps,"Remove-MoveRequest", string.Format( "Identity={0}", szMailbox), Logging.resType.Exception, statusMessage );
            }

            if ( logger != null )
            {
                logger.Close();
            }

            return bRet;
        }

        /// <summary>
        /// Get mailbox item details
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetDetailMessage( string szMailbox, string szDomainName, bool msOnline = false )
        {
            // This string is the method's only result, so an empty return means a failure or no
            // statistics, and the reason is left in statusMessage.
            string sMessages = string.Empty;

            statusMessage = string.Empty;
            WriteLog( szDomainName );

            try
            {
                // Like RemoveMailbox, this connects to the target Exchange settings and has no MFA
                // option.
                if ( OpenRemoteRunspace( registryValues.TargetExchangeAdmin, registryValues.TargetExchangeAdminPwd, registryValues.TargetExchange, msOnline ) )
                {
                    Command cmd = new Command( "Get-MoveRequestStatistics" );
                    cmd.Parameters.Add( "Identity", szMailbox );

                    ICollection<PSObject> moveResult = RunCommand( cmd );
                    if ( moveResult != null )
                    {
                        if ( moveResult.Count > 0 )
                        {
                            foreach ( PSObject moveObject in moveResult )
                            {
                                // Only the first result is used: two of its member values are
                                // filled into a format string taken from the resources, and the
                                // break ends the loop. If either value is null, ToString throws,
                                // and the catch below leaves sMessages empty.
                                sMessages = string.Format(GetResourceString(8990), moveObject.Members[GetResourceString(9042)].Value.ToString(), moveObject.Members[GetResourceString(9068)].Value.ToString() );
                                break;
                            }

                            // Logged once after the loop, because only one object is ever read.
                            if ( logger != null )
                            {
                                logger.Log( Logging.actType.SystemOps,"Get-MoveRequestStatistics", string.Format( "Identity={0}", szMailbox), Logging.resType.Success );
                            }
                        }
                        else
                        {
                            statusMessage = string.Format( "No move results found for mailbox db {0}", szMailbox );
                            if ( logger != null )
                                logger.Log( Logging.actType.SystemOps,"Get-MoveRequestStatistics", string.Format( "Identity={0}",szMailbox), Logging.resType.Information,"No results" );
                        }
                    }
                    else
                    {
                        statusMessage = string.Format( "No move results found for mailbox db {0}", szMailbox );
                        if ( logger != null )
                            logger.Log( Logging.actType.SystemOps,"Get-MoveRequestStatistics", string.Format( "Identity={0}",szMailbox), Logging.resType.Information,"No results" );
                    }
                }
                else
                {
                    // A failed connection returns an empty string, with the engine's error text in
                    // statusMessage.
                    statusMessage = powerShellEngine.ErrorMsg;
                    if ( logger != null )
                        logger.Log( Logging.actType.SystemOps,"Target Exchange" , registryValues.TargetExchange, Logging.resType.Error, statusMessage );
                }
            }
            catch ( Exception ex )
            {
                // An exception also returns an empty string, so callers must check statusMessage
                // to tell it apart from an empty result.
                statusMessage = ex.Message;

                if ( logger != null )
                    logger.Log( Logging.actType.SystemOps,"Get-MoveRequestStatistics", string.Format( "Identity={0}", szMailbox), Logging.resType.Exception, statusMessage );
            }

            if ( logger != null )
            {
                logger.Close();
            }

            return sMessages;
        }


        /// <summary>
        /// Runs command through PowerShell
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ICollection<PSObject> RunCommand( string szCmd )
        {
            // Cleared so the text built below describes only this invocation.
            statusMessage = "";
            // The engine hands back the output and a separate error list, and both are checked
            // below.
            ICollection<PSObject> psOutput = powerShellEngine.RunspaceInvoke( szCmd, out IList errors );

            // Any reported error makes the call return null even if output was also produced, so
            // the error text in statusMessage is the only way to tell a failure from no output.
            if ( errors != null && errors.Count > 0 )
            {
                foreach ( object error in errors )
                {
                    // Each error is appended after a "\n\r" pair, and then one last part naming
                    // the failed command is added; two errors give three appended parts.
                    statusMessage += "\n\r" + error.ToString();
                }

                statusMessage += "\n\rCOMMAND FAILED: " + szCmd;

                return null;
            }
            else if ( psOutput == null )
            {
                // Null output without listed errors takes the engine's ErrorMsg as the status, and
                // null is still returned.
                statusMessage = this.powerShellEngine.ErrorMsg;
                return psOutput;
            }
            else
            {
                // The collection may be empty, which callers treat as "no results" rather than as
                // failure.
                return psOutput;
            }
        }
    }
}
