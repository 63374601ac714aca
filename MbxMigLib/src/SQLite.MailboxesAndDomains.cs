/*
 * Records and queries migration data for mailboxes and accepted domains. Each method builds SQL
 * text from a numbered string returned by GetString, fills in arguments with string.Format (text
 * arguments pass through EscapeSqlText first) and runs the command on the shared connection. Every
 * public method has the same shape: clear lastError, call LogStatus with the domain, run one to
 * three commands in a try block, log the outcome through LogObj when it is set, and close that
 * logger before returning. Exceptions inside the try block are not rethrown; they become a false
 * or empty return with the message in lastError. Where one command needs another's result, as in
 * AddMailboxEx and DeleteMailbox, the lookups run first.
 */
using System;
using System.Data.SQLite;
using System.Runtime.CompilerServices;

namespace MbxMigLib
{
    public partial class SQLite
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddMailboxEx(string szMailbox, string szDomainName, string szMailboxDatabase, _MoveStatus moveStatus, string szBatchName)
        {
            // Stays false unless all three commands finish without an exception.
            bool bResult = false;
            int nAcceptedDomainID, nMoveStatus;
            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                // The domain ID has to be resolved before the insert because it is an argument of
                // the third command. If no row matches, ExecuteScalar returns null and
                // Convert.ToInt32 turns that into 0, so the insert still runs with 0.
                SQLiteCommand sqlCmd = new SQLiteCommand(string.Format(GetString(25402), EscapeSqlText(szDomainName.ToLower())), connection);
                nAcceptedDomainID = Convert.ToInt32(sqlCmd.ExecuteScalar());
                sqlCmd.Dispose();

                // string.Format writes the enum by its member name, so _MoveStatus.Prepared
                // becomes the text Prepared. The query maps that text to the numeric status stored
                // in nMoveStatus.
                sqlCmd = new SQLiteCommand(string.Format(GetString(25582), moveStatus), connection);
                nMoveStatus = Convert.ToInt32(sqlCmd.ExecuteScalar());
                sqlCmd.Dispose();

                // The null at index 4 formats as empty text, so that placeholder is left blank. A
                // null szBatchName makes ToLower throw here, which is caught and returns false
                // after the first two lookups have already run.
                sqlCmd = new SQLiteCommand(string.Format(GetString(26216), new object[] { nAcceptedDomainID, EscapeSqlText(szMailbox), EscapeSqlText(szMailboxDatabase), nMoveStatus, null, EscapeSqlText(szBatchName.ToLower()) }), connection);
                // ExecuteScalar is used only to run the command. Its return value is ignored, so
                // no rows-affected count is checked.
                sqlCmd.ExecuteScalar();
                sqlCmd.Dispose();

                if (LogObj != null)
                {
                    LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(26190),
                        string.Format(GetString(4402), szMailbox), Logging.resType.Success);
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                // Only the message is kept. The caller gets false and reads lastError for the
                // reason.
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(26190),
                        string.Format(GetString(4402), szMailbox), Logging.resType.Exception, lastError);
                }
            }

            // The logger is closed on both the success and the failure path.
            if (LogObj != null) CloseLogger(LogObj);
            return bResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeleteMailbox(string szMailbox, string szDomainName)
        {
            bool bResult = false;
            int nAcceptedDomainID;
            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                // The domain ID lookup comes first because the delete command uses it to narrow
                // the mailbox match. A missing domain gives ID 0, not an exception.
                SQLiteCommand sqlCmd = new SQLiteCommand(string.Format(GetString(25402), EscapeSqlText(szDomainName.ToLower())), connection);
                nAcceptedDomainID = Convert.ToInt32(sqlCmd.ExecuteScalar());
                sqlCmd.Dispose();

                sqlCmd = new SQLiteCommand(string.Format(GetString(26826), EscapeSqlText(szMailbox), nAcceptedDomainID), connection);
                // A delete that matches no rows still counts as success, so true means the command
                // ran, not that a row was removed.
                sqlCmd.ExecuteScalar();
                sqlCmd.Dispose();

                if (LogObj != null)
                {
                    LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(26976), string.Format(GetString(4402), szMailbox), Logging.resType.Success);
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(26976), string.Format(GetString(4402), szMailbox), Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null) CloseLogger(LogObj);
            return bResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AddAcceptedDomain(string szDomainName, string szRootOU)
        {
            bool bResult = false;
            int nCount;
            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                // The lowercased domain is looked up first, and the count decides which of the two
                // commands below runs.
                string szQry = string.Format(GetString(27008), EscapeSqlText(szDomainName.ToLower()));

                SQLiteCommand sqlCmd = new SQLiteCommand(szQry, connection);
                nCount = Convert.ToInt32(sqlCmd.ExecuteScalar());
                sqlCmd.Dispose();

                // With no existing row, the insert text receives the domain as passed, not
                // lowercased. With an existing row, the update text receives the root OU and the
                // lowercased domain. For example, "Contoso.com" is inserted as given but matched
                // as "contoso.com" on a later call.
                if (nCount <= 0) szQry = string.Format(GetString(27596), EscapeSqlText(szDomainName), EscapeSqlText(szRootOU));
                else szQry = string.Format(GetString(27364), EscapeSqlText(szRootOU), EscapeSqlText(szDomainName.ToLower()));

                sqlCmd = new SQLiteCommand(szQry, connection);
                sqlCmd.ExecuteScalar();
                sqlCmd.Dispose();

                if (LogObj != null)
                {
                    // Success is logged through LogException with resType.Success. The detail text
                    // is chosen by nCount and shows which branch ran.
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(27810), "", Logging.resType.Success, nCount > 0 ? GetString(27862) : GetString(27848));
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(27810), "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null) CloseLogger(LogObj);
            return bResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool DeleteAcceptedDomain(string szDomainName)
        {
            bool bResult = false;
            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                SQLiteCommand sqlCmd = new SQLiteCommand(string.Format(GetString(27880), EscapeSqlText(szDomainName.ToLower())), connection);
                // As with the other deletes, no rows-affected check is made, so a missing domain
                // still returns true.
                sqlCmd.ExecuteScalar();
                sqlCmd.Dispose();

                if (LogObj != null)
                {
                    LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(28080),
                        "", Logging.resType.Success);
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(28080),
                        "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null) CloseLogger(LogObj);
            return bResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool AcceptedDomainExists(string szDomainName)
        {
            bool bResult = false;
            int nCount;
            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                SQLiteCommand sqlCmd = new SQLiteCommand(string.Format(GetString(28124), EscapeSqlText(szDomainName.ToLower())), connection);
                nCount = Convert.ToInt32(sqlCmd.ExecuteScalar());
                sqlCmd.Dispose();
                // Only a positive count gives true. A zero count is logged as Information with
                // GetString(4514), and an exception also returns false, so lastError is the only
                // way to tell the two apart.
                if (nCount > 0)
                {
                    if (LogObj != null)
                    {
                        LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(28480),
                            "", Logging.resType.Success);
                    }
                    bResult = true;
                }
                else if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(28480),
                        "", Logging.resType.Information, GetString(4514));
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(28480),
                        "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null) CloseLogger(LogObj);
            return bResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool MailboxExists(string szMailbox, string szDomainName)
        {
            bool bResult = false;
            int nCount;
            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                // Only the lowercased mailbox goes into the query. szDomainName goes to LogStatus
                // alone and does not narrow the match.
                SQLiteCommand sqlCmd = new SQLiteCommand(string.Format(GetString(28524), EscapeSqlText(szMailbox.ToLower())), connection);
                nCount = Convert.ToInt32(sqlCmd.ExecuteScalar());
                sqlCmd.Dispose();
                if (nCount > 0)
                {
                    if (LogObj != null)
                    {
                        LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(28768), "", Logging.resType.Success);
                    }
                    bResult = true;
                }
                else if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(28768), "", Logging.resType.Information, GetString(4514));
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(28768), "", Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null) CloseLogger(LogObj);
            return bResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool EnableMailbox(string szMailbox, string szDomainName)
        {
            bool bResult = false;
            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                SQLiteCommand sqlCmd = new SQLiteCommand(string.Format(GetString(28800), EscapeSqlText(szMailbox.ToLower())), connection);

                // The update result is not inspected, so true comes back even when no mailbox
                // matched.
                sqlCmd.ExecuteScalar();
                sqlCmd.Dispose();

                if (LogObj != null)
                {
                    LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(28972),
                        string.Format(GetString(4402), szMailbox), Logging.resType.Success);
                }

                bResult = true;
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(28972),
                        string.Format(GetString(4402), szMailbox), Logging.resType.Exception,
                        lastError);
                }
            }

            if (LogObj != null) CloseLogger(LogObj);
            return bResult;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetSAMaccountName(string szMailbox, string szDomainName)
        {
            string szResult = "";
            lastError = string.Empty;
            LogStatus(szDomainName);

            try
            {
                // The lookup uses the lowercased mailbox only, not the domain.
                SQLiteCommand sqlCmd = new SQLiteCommand(string.Format(GetString(29004), EscapeSqlText(szMailbox.ToLower())), connection);
                // Convert.ToString turns both a null result (no row) and DBNull into an empty
                // string, so "" means no row, a NULL value, or, with lastError set, a failure.
                szResult = Convert.ToString(sqlCmd.ExecuteScalar());
                sqlCmd.Dispose();

                if (LogObj != null)
                {
                    // The success entry records both the mailbox and the value that was found,
                    // even when that value is empty.
                    LogEvent(LogObj, Logging.actType.DatabaseOps, GetString(29170),
                        string.Format(GetString(29210), szMailbox, szResult), Logging.resType.Success);
                }
            }
            catch (Exception ex)
            {
                lastError = ex.Message;
                if (LogObj != null)
                {
                    LogException(LogObj, Logging.actType.DatabaseOps, GetString(29170),
                        string.Format(GetString(4402), szMailbox), Logging.resType.Exception, lastError);
                }
            }

            if (LogObj != null) CloseLogger(LogObj);
            // Stays "" whenever the try block throws before the assignment completes.
            return szResult;
        }
    }
}
