/*
 * Runs one synchronization pass of a mailbox migration service. DoSync loads settings from the
 * registry into the shared RV object, checks a registry flag, reloads the accepted domains from
 * the SQLite store, and then calls ProcessAcceptedDomains. For each domain, that method imports
 * move mailboxes it finds on the server, refreshes the move status of recorded mailboxes, and
 * advances each mailbox through a chain of jobs, at most one step per pass. After all domains, it
 * copies batch totals from the server into the store. A monitor lock and the bolSyncReady flag
 * keep passes on one instance from overlapping, and most failures are swallowed or written to the
 * event log, so a later call can try again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Xml;
using Microsoft.Win32;
using MbxMigLib;
using Newtonsoft.Json;

namespace MbxMigService
{
    /// <summary>
    /// Each instance keeps its own RV settings, lock and ready flag. Overlapping DoSync calls are
    /// only kept apart when they go through the same instance.
    /// </summary>
    public class SyncJob
    {
        /// <summary>
        /// LoadRegistryValues fills this at the start of every DoSync, and every other method reads
        /// it. Fields that are not reloaded keep their values from the previous pass.
        /// </summary>
        private MbxMigLib.RegistryValues RV = new MbxMigLib.RegistryValues();
        /// <summary>
        /// ProcessAcceptedDomains clears this before any domain work and sets it back to true after
        /// the batch stage. A pass that finds it false returns before touching any mailbox.
        /// </summary>
        private bool bolSyncReady = true;
        /// <summary>
        /// Lock for Monitor.TryEnter in DoSync. Only one DoSync on this instance can hold it at a
        /// time.
        /// </summary>
        private readonly object syncLock = new object();

        /// <summary>
        /// Registry path under HKEY_LOCAL_MACHINE. It holds every setting read here, including the
        /// encrypted passwords, and it also receives the LastSyncRun, GUID and ULVer values written
        /// by this class.
        /// </summary>
        public const string APPREG = @"SOFTWARE\EffluxMigrator";


        /// <summary>
        /// Encrypts the value with CryptoHelper, keyed by the given name. Any exception, including
        /// a non-string objValue failing the cast, gives an empty string instead of an error.
        /// </summary>
        private static string EncryptAppReg(object objValue, string strRegKeyName)
        {
            string strEncrypted = string.Empty;

            try
            {
                strEncrypted = CryptoHelper.Encrypt((string)objValue, strRegKeyName);
            }
            catch
            {
            }

            return strEncrypted;

        }

        /// <summary>
        /// Counterpart of EncryptAppReg. LoadRegistryValues passes the admin user name read just
        /// before as the key. A failed decryption gives an empty string, so the load goes on with
        /// an empty password instead of failing.
        /// </summary>
        private static string DecryptAppReg(object objValue, string strRegKeyName)
        {
            string strDecrypted = string.Empty;

            try
            {
                strDecrypted = CryptoHelper.Decrypt((string)objValue, strRegKeyName);
            }
            catch
            {
            }

            return strDecrypted;
        }

        /// <summary>
        /// Returns the entry at intIndex from the shared string table, cast to string. The event
        /// messages, job details, XML element names and log type values in this class all come from
        /// here by index.
        /// </summary>
        private static string LookupString(int intIndex)
        {
            return (string)StringTable.xByP82FihtSnLhmOPU.ew62byqNY(intIndex);
        }

        /// <summary>
        /// Runs one pass in a fixed order: settings load, reset flag check, domain reload, then
        /// processing. A failure in either of the first two steps writes an information entry and
        /// ends the pass without touching any mailbox. stateObject is never read.
        /// </summary>
        public void DoSync(Object stateObject) 
        {
            // A run that starts while the previous one is still going is skipped, so it neither
            // reloads the settings nor clears the domain list under that run.
            if (!System.Threading.Monitor.TryEnter(syncLock))
            {
                return;
            }
            try
            {
                // CheckResetFlag sets this through ref. The pass continues only when it ends true.
                bool bolDBReset = false;

                // load settings from registry
                if (!LoadRegistryValues())
                {
                    //event log
                    WriteEventLog(LookupString(170), EventLogEntryType.Information);

                    return;
                }

                // CheckResetFlag writes ULVer back to 0 on every call that opens the key for
                // writing, so calling it has a side effect even when the pass then stops.
                if (!CheckResetFlag(ref bolDBReset))
                {
                    //event log
                    WriteEventLog(LookupString(234), EventLogEntryType.Information);

                    return;
                }

                // A pass without the reset flag ends here quietly, with no event log entry, unlike
                // the two failures above.
                if (!bolDBReset)
                {
                    return;
                }

                //get all accepted domain list
                try
                {
                    // The domain list is read from the store again even though LoadRegistryValues
                    // just loaded it. If the constructor throws, RV keeps that earlier list. If
                    // the query throws after the Clear below, the list is left empty and the count
                    // check stops the pass.
                    SQLite sqlObj = new SQLite(RV.InstallationPath, RV.LogType, RV.LogPath);

                    // Clear empties the list object that LoadRegistryValues stored before the
                    // field is pointed at the newly returned list. A null list throws here, and
                    // the catch swallows the exception.
                    RV.AcceptedDomains.Clear(); //clear memory first;

                    RV.AcceptedDomains = sqlObj.GetAllAcceptedDomains();

                    sqlObj.Close();

                }
                catch
                {
                }

                // start synchronization & batch job process
                if ((RV.AcceptedDomains != null) && (RV.AcceptedDomains.Count > 0))
                {
                    // Runs only when there is at least one domain. ProcessAcceptedDomains indexes
                    // RV.AcceptedDomains directly and relies on it being non-null.
                    ProcessAcceptedDomains();
                }
            }
            finally
            {
                // The early returns above also pass through this finally block, so none of the
                // exits leaves the lock held.
                System.Threading.Monitor.Exit(syncLock);
            }
        }    

        /// <summary>
        /// Reads LastSyncRun as a string. A missing value becomes "" through Convert.ToString. A
        /// missing key makes OpenSubKey return null, the following call throws, and the catch keeps
        /// the initial "".
        /// </summary>
        private string GetLastSyncRun()
        {
            string strLastSyncRun = "";

            try
            {
                RegistryKey rKeyLocalMachine = Registry.LocalMachine;
                // Without the writable flag, OpenSubKey opens the key read-only, which is enough
                // for GetValue.
                RegistryKey rKeyInstallPath = rKeyLocalMachine.OpenSubKey(APPREG);

                strLastSyncRun = Convert.ToString(rKeyInstallPath.GetValue("LastSyncRun"));

                rKeyInstallPath.Close();
                rKeyLocalMachine.Close();
            }
            catch
            {
            }

            return strLastSyncRun;
        }

        /// <summary>
        /// Stamps the current UTC time into LastSyncRun. It returns true only when the key opened
        /// for writing and the value was set. A missing key or no write access ends in the catch
        /// with false.
        /// </summary>
        private bool UpdateLastSyncRun()
        {
            bool bolResult = false;

            try
            {
                RegistryKey rKeyLocalMachine = Registry.LocalMachine;
                RegistryKey rKeyInstallPath = rKeyLocalMachine.OpenSubKey(APPREG, true);

                DateTime dtNow = DateTime.UtcNow;

                // The time is stored as a REG_SZ string rather than a binary value, so readers
                // such as GetLastSyncRun get the formatted text back unchanged.
                rKeyInstallPath.SetValue("LastSyncRun", dtNow.ToString("yyyy-MM-dd hh:mm:ss"), RegistryValueKind.String);

                rKeyInstallPath.Close();
                rKeyLocalMachine.Close();

                bolResult = true;
            }
            catch
            {
            }

            return bolResult;
        }

        /// <summary>
        /// Adds up the stored mailbox total of every accepted domain and lets
        /// MbxMigOperations.AllowSync decide whether the pass may go on. For example, domains with
        /// totals 120 and 30 give intCurTotal 150. An empty or null domain list, or an exception
        /// from AllowSync, gives false.
        /// </summary>
        private bool CheckAllowSync()
        {
            bool bolResult = false;
            int intCurTotal = 0;

            SQLite sqlObj;
            MbxMigOperations MbxMigOperationsObj;

            if ((RV.AcceptedDomains == null) || (RV.AcceptedDomains.Count <= 0))
            {
                return bolResult;
            }

            // One store connection serves the stats query of every domain. It is closed before the
            // server operations object is created.
            sqlObj = new SQLite(RV.InstallationPath, RV.LogType, RV.LogPath);

            // sum up mailbox counts of all domains
            for (int j = 0; j < RV.AcceptedDomains.Count; j++)
            {
                int intTotalCount = 0;
                int intInitialCount = 0;
                int intStartCount = 0;
                int intFinishedCount = 0;
                int intCancelledCount = 0;

                // The call fills all five counters through ref, but only intTotalCount is added to
                // the sum. The other counters are discarded on each iteration.
                sqlObj.GetAcceptedDomainStats(RV.AcceptedDomains[j].AcceptedDomain, ref intTotalCount, ref intInitialCount, ref intStartCount, ref intFinishedCount, ref intCancelledCount);

                intCurTotal += intTotalCount;
            }

            sqlObj.Close();

            MbxMigOperationsObj = new MbxMigOperations(RV);

            try
            {
                bolResult = MbxMigOperationsObj.AllowSync(intCurTotal);
            }
            catch
            {
            }

            // Dispose sits after the try/catch, so the operations object is released whether or
            // not AllowSync threw.
            MbxMigOperationsObj.Dispose();

            return bolResult;
        }

        /// <summary>
        /// Runs the main work of a pass. Each domain goes through three stages, and each stage has
        /// its own try. An exception in one stage of one domain is logged, and the next stage or
        /// domain still runs. One store object, sqlObj, is shared by all stages, all domains and
        /// the batch stage, and is closed at the end.
        /// </summary>
        private bool ProcessAcceptedDomains()
        {
            bool bolResult = false;
            SQLite sqlObj;

            GetLastSyncRun();

            // When AllowSync refuses, the pass ends here with an information entry. LastSyncRun
            // and bolSyncReady are left as they were.
            if (!CheckAllowSync())
            {
                WriteEventLog("Soft lock synchronization process for a predefined duration.", EventLogEntryType.Information);

                return bolResult;
            }

            // LastSyncRun is stamped before the bolSyncReady check, so a pass that is turned away
            // just below still updates it.
            UpdateLastSyncRun();

            // skip if a synchronization is still running
            if (!bolSyncReady)
            {
                return bolResult;
            }

            // From here until the end of the method, the flag stays false. A second call on the
            // same instance that gets past the checks above returns at the guard instead of
            // processing domains twice.
            bolSyncReady = false;

            sqlObj = new SQLite(RV.InstallationPath, RV.LogType, RV.LogPath);

            // go through each domain
            for (int z = 0; z < RV.AcceptedDomains.Count; z++)
            {
                // RV.AcceptedDomains[z] is read again in later stages for its RootOU, so the list
                // must keep its length and order for the whole loop.
                string strDomain = RV.AcceptedDomains[z].AcceptedDomain;
                // Set as soon as the server returns any move mailbox for this domain in stage 1,
                // even one that is already recorded. Stage 2 uses it to choose its query mode.
                bool bolNewMailboxFound = false;

                // 1. import new mailboxes
                try
                {
                    MbxMigOperations MbxMigOperationsObj = new MbxMigOperations(RV);
                    List<MailboxItem> MailboxItems = new List<MailboxItem>();

                    // parse the OU name from the root OU
                    string strOUName = RV.AcceptedDomains[z].RootOU.ToString();
                    // Extracts the first name from a distinguished name. For example,
                    // "OU=Sales,DC=example,DC=com" has '=' at 2 and ',' at 8, so Substring(3, 5)
                    // gives "Sales". A value with no '=' or no ',' is passed on unchanged.
                    int intOUNameBeg = strOUName.IndexOf('=');
                    int intOUNameEnd = strOUName.IndexOf(',');

                    if ((intOUNameEnd != -1) && (intOUNameBeg != -1))
                    {
                        strOUName = strOUName.Substring(intOUNameBeg + 1, intOUNameEnd - (intOUNameBeg + 1));
                    }

                    bool bolSMBxStatusGot = false;

                    // Source type 0 lists moves through the target Exchange with target
                    // credentials. Source type 1 uses the source Exchange and the Ex variant. Any
                    // other value leaves bolSMBxStatusGot false, so the domain imports nothing.
                    // The final argument is true for any nonzero SourceMFA.
                    if (RV.SourceServerType == 0)
                    {
                        bolSMBxStatusGot = MbxMigOperationsObj.GetAllMoveMailboxes(RV.TargetExchange, RV.TargetExchangeAdmin, RV.TargetExchangeAdminPwd, strDomain, strOUName, ref MailboxItems, RV.TargetServerType != 0);
                    }
                    else if (RV.SourceServerType == 1)
                    {
                        bolSMBxStatusGot = MbxMigOperationsObj.GetAllMoveMailboxesEx(RV.SourceExchange, RV.SourceExchangeAdmin, RV.SourceExchangeAdminPwd, strDomain, strOUName, ref MailboxItems, true, RV.SourceMFA == 0 ? false : true);
                    }

                    if (bolSMBxStatusGot)
                    {
                        for (int j = 0; j < MailboxItems.Count; j++)
                        {
                            bolNewMailboxFound = true;

                            string strMailbox = MailboxItems[j].Mailbox;

                            int intTotalCount = 0;
                            int intInitialCount = 0;
                            int intStartCount = 0;
                            int intFinishedCount = 0;
                            int intCancelledCount = 0;
                            List<MailboxItem> colDBMailboxItems = new List<MailboxItem>();

                            // Query mode 4 with this mailbox name. A non-empty result means a
                            // record already exists, and stage 2 handles that mailbox instead.
                            sqlObj.GetAllMoveMailboxes(strDomain, strMailbox, 4, ref intTotalCount, ref intInitialCount, ref intStartCount, ref intFinishedCount, ref intCancelledCount, ref colDBMailboxItems, "");

                            // skip mailboxes already recorded
                            if (colDBMailboxItems.Count != 0)
                            {
                                continue;
                            }

                            string strGUID = MailboxItems[j].GUID;
                            string strUserInfo = "";
                            string strSAMAccountName = "";
                            MbxMigLib._MoveStatus MoveStat = MailboxItems[j].MoveStatus;
                            MbxMigLib._SystemStatus SystemStatus = _SystemStatus.Unknown;
                            MoveStatusDetail MoveStatusDetailObj = null;

                            // get move statistics
                            if ((MoveStat == _MoveStatus.Synced) || (MoveStat == _MoveStatus.Failed) || (MoveStat == _MoveStatus.Completing) || (MoveStat == _MoveStatus.Syncing) || (MoveStat == _MoveStatus.Queued))
                            {
                                if (RV.SourceServerType == 0)
                                {
                                    // For source type 0, the MFA argument is true only when the
                                    // target type is nonzero and TargetMFA is nonzero. For
                                    // example, target type 0 with TargetMFA 1 still passes false.
                                    MbxMigOperationsObj.GetMoveMailboxStats(RV.TargetExchange, RV.TargetExchangeAdmin, RV.TargetExchangeAdminPwd, strMailbox, strDomain, ref MoveStatusDetailObj, RV.TargetServerType != 0, (RV.TargetServerType != 0) && (RV.TargetMFA == 0 ? false : true));
                                }
                                else if (RV.SourceServerType == 1)
                                {
                                    MbxMigOperationsObj.GetMoveMailboxStats(RV.SourceExchange, RV.SourceExchangeAdmin, RV.SourceExchangeAdminPwd, strMailbox, strDomain, ref MoveStatusDetailObj, true, RV.SourceMFA == 0 ? false : true);
                                }
                            }

                            // get user system status
                            if (RV.SourceServerType == 0)
                            {
                                if (RV.TargetServerType == 0)
                                {
                                    // The GUID lookup may rewrite strMailbox through ref. The
                                    // rewritten value is the one passed to UpdateMailbox below.
                                    SystemStatus = MbxMigOperationsObj.GetUserSystemStatusByGUID(strGUID, strDomain, ref strMailbox, ref strSAMAccountName, ref strUserInfo);
                                }
                                else if (RV.TargetServerType == 1)
                                {
                                    if ((MoveStat != _MoveStatus.Synced) && (MoveStat != _MoveStatus.Completing))
                                    {
                                        SystemStatus = MbxMigOperationsObj.GetUserDetailsByUPNex(RV.TargetExchange, RV.TargetExchangeAdmin, RV.TargetExchangeAdminPwd, strMailbox, strDomain, ref strSAMAccountName, ref strUserInfo, RV.TargetMFA == 0 ? false : true);
                                    }
                                }
                            }
                            else if (RV.SourceServerType == 1)
                            {
                                MbxMigOperations MbxMigOperationsObj2 = new MbxMigOperations(RV);
                                string strUserGUID = "";

                                SystemStatus = MbxMigOperationsObj2.GetUserDetailsByUPN(RV.TargetExchange, RV.TargetExchangeAdmin, RV.TargetExchangeAdminPwd, strMailbox, strDomain, ref strSAMAccountName, ref strUserInfo, ref strUserGUID, false, false);

                                // If no GUID came back, SystemStatus stays at whatever the UPN
                                // lookup returned.
                                if (strUserGUID != string.Empty)
                                {
                                    SystemStatus = MbxMigOperationsObj2.GetUserSystemStatusByGUID(strUserGUID, strDomain, ref strMailbox, ref strSAMAccountName, ref strUserInfo);
                                }

                                MbxMigOperationsObj2.Dispose();
                            }

                            // add mailbox record
                            sqlObj.UpdateMailbox(strMailbox, strDomain, strSAMAccountName, strUserInfo, MoveStat, SystemStatus, JsonConvert.SerializeObject(MoveStatusDetailObj));
                        }
                    }

                    MbxMigOperationsObj.Dispose();
                }
                catch (Exception _EX)
                {
                    // An exception here ends stage 1 for this domain only. Stages 2 and 3 still
                    // run with whatever was recorded.
                    WriteEventLog(_EX.Message, EventLogEntryType.Error);
                }

                // 2. update move statistics of recorded mailboxes
                try
                {
                    MbxMigOperations MbxMigOperationsObj = new MbxMigOperations(RV);

                    int intTotalCount = 0;
                    int intInitialCount = 0;
                    int intStartCount = 0;
                    int intFinishedCount = 0;
                    int intCancelledCount = 0;
                    List<MailboxItem> colDBMailboxItems = new List<MailboxItem>();

                    // Query mode is 1 when stage 1 saw server mailboxes for this domain and 0
                    // otherwise. The mailbox filter and batch name are empty. When the query
                    // returns false, the stage does nothing for this domain.
                    if (sqlObj.GetAllMoveMailboxes(strDomain, "", bolNewMailboxFound ? 1 : 0, ref intTotalCount, ref intInitialCount, ref intStartCount, ref intFinishedCount, ref intCancelledCount, ref colDBMailboxItems, ""))
                    {
                        for (int j = 0; j < colDBMailboxItems.Count; j++)
                        {
                            string strMailbox = colDBMailboxItems[j].Mailbox;
                            string strUserInfo = "";
                            string strSAMAccountName = "";
                            string strUserGUID = "";
                            MbxMigLib._MoveStatus MoveStat = colDBMailboxItems[j].MoveStatus;
                            MbxMigLib._SystemStatus SystemStatus = _SystemStatus.Unknown;
                            bool bolStatsGot = false;
                            MoveStatusDetail MoveStatusDetailObj = null;

                            // Uses the same states as stage 1 plus Moved, so records already
                            // marked Moved still get their statistics refreshed.
                            if ((MoveStat == _MoveStatus.Synced) || (MoveStat == _MoveStatus.Failed) || (MoveStat == _MoveStatus.Completing) || (MoveStat == _MoveStatus.Syncing) || (MoveStat == _MoveStatus.Queued) || (MoveStat == _MoveStatus.Moved))
                            {
                                if (RV.SourceServerType == 0)
                                {
                                    // Unlike stage 1, the MFA argument here depends only on
                                    // TargetMFA and not on the target type.
                                    bolStatsGot = MbxMigOperationsObj.GetMoveMailboxStats(RV.TargetExchange, RV.TargetExchangeAdmin, RV.TargetExchangeAdminPwd, strMailbox, strDomain, ref MoveStatusDetailObj, RV.TargetServerType != 0, RV.TargetMFA == 0 ? false : true);
                                }
                                else if (RV.SourceServerType == 1)
                                {
                                    bolStatsGot = MbxMigOperationsObj.GetMoveMailboxStats(RV.SourceExchange, RV.SourceExchangeAdmin, RV.SourceExchangeAdminPwd, strMailbox, strDomain, ref MoveStatusDetailObj, true, RV.SourceMFA == 0 ? false : true);
                                }
                            }

                            // evaluate move progress
                            if (bolStatsGot)
                            {
                                // A Queued or Moved mailbox becomes Syncing at 1 to 99 percent and
                                // Synced at 100. At 0 percent it keeps its state. A Syncing
                                // mailbox becomes Synced only at 100, and Failed or Completing are
                                // never changed here. For example, Queued at 45 becomes Syncing,
                                // and a later pass at 100 makes it Synced.
                                int intPercentComplete = Convert.ToInt32(MoveStatusDetailObj.PercentComplete);

                                if ((MoveStat == _MoveStatus.Queued) || (MoveStat == _MoveStatus.Moved))
                                {
                                    if ((intPercentComplete > 0) && (intPercentComplete < 100))
                                    {
                                        MoveStat = _MoveStatus.Syncing;
                                    }
                                    else if (intPercentComplete == 100)
                                    {
                                        MoveStat = _MoveStatus.Synced;
                                    }
                                }
                                else if ((MoveStat == _MoveStatus.Syncing) && (intPercentComplete == 100))
                                {
                                    MoveStat = _MoveStatus.Synced;
                                }
                            }

                            // get user system status
                            if (RV.SourceServerType == 0)
                            {
                                if (RV.TargetServerType == 0)
                                {
                                    SystemStatus = MbxMigOperationsObj.GetUserSystemStatusByUPN(strMailbox, strDomain, ref strSAMAccountName, ref strUserInfo);
                                }
                                else if (RV.TargetServerType == 1)
                                {
                                    if ((MoveStat != _MoveStatus.Synced) && (MoveStat != _MoveStatus.Completing))
                                    {
                                        SystemStatus = MbxMigOperationsObj.GetUserDetailsByUPN(RV.TargetExchange, RV.TargetExchangeAdmin, RV.TargetExchangeAdminPwd, strMailbox, strDomain, ref strSAMAccountName, ref strUserInfo, ref strUserGUID, RV.TargetMFA == 0 ? false : true, false);
                                    }
                                }
                            }
                            else if (RV.SourceServerType == 1)
                            {
                                MbxMigOperations MbxMigOperationsObj2 = new MbxMigOperations(RV);
                                string strUserObjectGUID = "";

                                SystemStatus = MbxMigOperationsObj2.GetUserDetailsByUPN(RV.TargetExchange, RV.TargetExchangeAdmin, RV.TargetExchangeAdminPwd, strMailbox, strDomain, ref strSAMAccountName, ref strUserInfo, ref strUserObjectGUID, false, false);

                                if (strUserObjectGUID != string.Empty)
                                {
                                    SystemStatus = MbxMigOperationsObj2.GetUserSystemStatusByGUID(strUserObjectGUID, strDomain, ref strMailbox, ref strSAMAccountName, ref strUserInfo);
                                }

                                MbxMigOperationsObj2.Dispose();
                            }

                            // update mailbox record
                            sqlObj.UpdateMailbox(strMailbox, strDomain, strSAMAccountName, strUserInfo, MoveStat, SystemStatus, JsonConvert.SerializeObject(MoveStatusDetailObj));
                        }
                    }

                    MbxMigOperationsObj.Dispose();
                }
                catch (Exception _EX)
                {
                    // Logged at error level. Stage 3 still runs for this domain.
                    WriteEventLog(_EX.Message, EventLogEntryType.Error);
                }

                // 3. execute mailbox jobs
                try
                {
                    // Two separate operations objects are used in this stage. The second one's
                    // GetError text is stored when PrepareMailbox, AddNewSMTP, FinalizingMailbox
                    // or SetMailboxPassword fails.
                    MbxMigOperations MbxMigOperationsObj = new MbxMigOperations(RV);
                    MbxMigOperations MbxMigOperationsObj2 = new MbxMigOperations(RV);

                    int intTotalCount = 0;
                    int intInitialCount = 0;
                    int intStartCount = 0;
                    int intFinishedCount = 0;
                    int intCancelledCount = 0;
                    List<MailboxItem> tmpMailboxItems = new List<MailboxItem>();

                    // Query mode 5 with empty filters. Each returned mailbox then has its current
                    // job and job status read from the store.
                    if (sqlObj.GetAllMoveMailboxes(strDomain, "", 5, ref intTotalCount, ref intInitialCount, ref intStartCount, ref intFinishedCount, ref intCancelledCount, ref tmpMailboxItems, ""))
                    {
                        for (int i = 0; i < tmpMailboxItems.Count; i++)
                        {
                            string strMailbox = tmpMailboxItems[i].Mailbox;
                            JobItem tmpJobItem = sqlObj.GetMailboxJob(strMailbox, strDomain);

                            // Per-mailbox job state machine. A job in NotRunning is marked Running,
                            // the work runs, and the job ends as Success or Failure. On a later
                            // pass, a Success job is advanced with SetMailboxNextJob. Jobs that
                            // are Running or Failure match no branch and are left as they are.
                            if (tmpJobItem.CurrentJob == MailboxJob.CheckMailboxExistenceOnSource)
                            {
                                // The Running mark is written before the server call. If the call
                                // throws, the catch below ends stage 3 for this domain, and that
                                // job stays Running, which no branch here picks up.
                                if (tmpJobItem.JobStatus == _JobStatus.NotRunning)
                                {
                                    // update status
                                    sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Running, tmpJobItem.JobStatusDetail, "");

                                    // check if mailbox exists on source
                                    if (!MbxMigOperationsObj.MailboxExists(strMailbox, strDomain, true, RV.SourceServerType == 1, (RV.SourceServerType == 1) && (RV.SourceMFA == 0 ? false : true)))
                                    {
                                        // A failed existence check leaves the job in Failure, and
                                        // no branch in this method moves a Failure job on.
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Failure, LookupString(348), "");
                                    }
                                    else
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(436), "");
                                    }
                                }
                                else if (tmpJobItem.JobStatus == _JobStatus.Success)
                                {
                                    // move to the next job.
                                    sqlObj.SetMailboxNextJob(strMailbox, strDomain, MailboxJob.CheckUserExistenceOnTarget);
                                }
                            }
                            else if (tmpJobItem.CurrentJob == MailboxJob.CheckUserExistenceOnTarget)
                            {
                                // CheckUserExistenceOnTarget and CheckMailEnableStatus have no Completed branch. They
                                // set the next job in the same pass as the work itself.
                                if (tmpJobItem.JobStatus == _JobStatus.NotRunning)
                                {
                                    // update status
                                    sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Running, tmpJobItem.JobStatusDetail, "");

                                    // check if user exists on target
                                    if (!MbxMigOperationsObj2.UserExists(strMailbox, strDomain, RV.AcceptedDomains[z].RootOU, RV.TargetServerType != 0, (RV.TargetServerType != 0) && (RV.TargetMFA == 0 ? false : true)))
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(506), "");

                                        // move to the next job.
                                        sqlObj.SetMailboxNextJob(strMailbox, strDomain, MailboxJob.CheckMailboxDependencies);
                                    }
                                    else
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(588), "");

                                        // move to the next job.
                                        sqlObj.SetMailboxNextJob(strMailbox, strDomain, MailboxJob.CheckMailEnableStatus);
                                    }
                                }
                            }
                            else if (tmpJobItem.CurrentJob == MailboxJob.CheckMailEnableStatus)
                            {
                                if (tmpJobItem.JobStatus == _JobStatus.NotRunning)
                                {
                                    // update status
                                    sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Running, tmpJobItem.JobStatusDetail, "");

                                    // check if mail user exists on target
                                    if (!MbxMigOperationsObj2.MailUserExists(strDomain, strMailbox, RV.TargetServerType != 0, (RV.TargetServerType != 0) && (RV.TargetMFA == 0 ? false : true)))
                                    {
                                        if (RV.TargetServerType == 0)
                                        {
                                            sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(668), "");

                                            // move to the next job.
                                            sqlObj.SetMailboxNextJob(strMailbox, strDomain, MailboxJob.SetUserMailEnable);
                                        }
                                        else if (RV.TargetServerType == 1)
                                        {
                                            sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Failure, LookupString(668), "");
                                        }
                                    }
                                    else
                                    {
                                        MbxMigOperationsObj2.EnableMailUserEx(strDomain, strMailbox);

                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(772), "");

                                        // move to the next job.
                                        sqlObj.SetMailboxNextJob(strMailbox, strDomain, MailboxJob.CheckMailboxDependencies);
                                    }
                                }
                            }
                            else if (tmpJobItem.CurrentJob == MailboxJob.SetUserMailEnable)
                            {
                                if (tmpJobItem.JobStatus == _JobStatus.NotRunning)
                                {
                                    // update status
                                    sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Running, tmpJobItem.JobStatusDetail, "");

                                    // mail enable user on target
                                    if (!MbxMigOperationsObj2.EnableMailUser(strDomain, strMailbox))
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Failure, LookupString(884), "");
                                    }
                                    else
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(1000), "");
                                    }
                                }
                                else if (tmpJobItem.JobStatus == _JobStatus.Success)
                                {
                                    // move to the next job.
                                    sqlObj.SetMailboxNextJob(strMailbox, strDomain, MailboxJob.CheckMailboxDependencies);
                                }
                            }
                            else if (tmpJobItem.CurrentJob == MailboxJob.CheckMailboxDependencies)
                            {
                                if (tmpJobItem.JobStatus == _JobStatus.NotRunning)
                                {
                                    // update status
                                    sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Running, tmpJobItem.JobStatusDetail, "");

                                    // gather permission trustees
                                    List<MailboxDependencyItem> colTrustees = new List<MailboxDependencyItem>();
                                    string strSendOnBehalfOf = string.Empty;

                                    bool bolSendOnBehalf = MbxMigOperationsObj.CheckSendOnBehalf(strDomain, strMailbox, ref colTrustees, ref strSendOnBehalfOf, RV.SourceServerType == 1, (RV.SourceServerType == 1) && (RV.SourceMFA == 0 ? false : true));
                                    bool bolSendAs = MbxMigOperationsObj.CheckSendAs(strDomain, strMailbox, ref colTrustees, RV.SourceServerType == 1, (RV.SourceServerType == 1) && (RV.SourceMFA == 0 ? false : true));
                                    bool bolFullAccess = MbxMigOperationsObj.CheckFullAccess(strDomain, strMailbox, ref colTrustees, RV.SourceServerType == 1, (RV.SourceServerType == 1) && (RV.SourceMFA == 0 ? false : true));

                                    // get domain exceptions
                                    SQLite SqlObject = new SQLite(RV.InstallationPath, RV.LogType, RV.LogPath);
                                    List<string> colExceptions = SqlObject.GetAcceptedDomainExceptions(strDomain).Split(new char[] { ',' }).Select(s => s.Trim()).ToList();
                                    SqlObject.Close();

                                    // All three calls have already run, so the non-short-circuit |
                                    // only combines their results.
                                    if (bolSendOnBehalf | bolSendAs | bolFullAccess)
                                    {
                                        string strBatchName = sqlObj.GetMailboxBatch(strMailbox, strDomain);
                                        List<MailboxDependencyItem> colDependencies = new List<MailboxDependencyItem>();

                                        // Trustees named in the domain's exceptions are dropped.
                                        // If every trustee is an exception, colDependencies is
                                        // empty, bolAllMoved stays true, and the job succeeds.
                                        foreach (MailboxDependencyItem TrusteeItem in colTrustees)
                                        {
                                            if (colExceptions.Contains(TrusteeItem.Mailbox))
                                            {
                                                continue;
                                            }

                                            colDependencies.Add(TrusteeItem);
                                        }

                                        bool bolAllMoved = true;

                                        foreach (MailboxDependencyItem DependencyItem in colDependencies)
                                        {
                                            bool bolTrusteeExists = MbxMigOperationsObj2.MailboxExists(DependencyItem.Mailbox, strDomain, false, RV.TargetServerType != 0, (RV.TargetServerType != 0) && (RV.TargetMFA == 0 ? false : true));

                                            // The counters are shared with the outer scope and
                                            // passed by ref, so they are reset before each trustee
                                            // query.
                                            intTotalCount = 0;
                                            intInitialCount = 0;
                                            intStartCount = 0;
                                            intFinishedCount = 0;
                                            intCancelledCount = 0;
                                            List<MailboxItem> colTrusteeMailboxItems = new List<MailboxItem>();

                                            // A trustee counts as moved if its mailbox exists on
                                            // the target or it has a record in the store under the
                                            // same batch name as this mailbox. For example, with
                                            // trustees A (on target) and B (on neither),
                                            // bolAllMoved ends false, and A alone has AlreadyMoved
                                            // set.
                                            bool bolTrusteeInBatch = sqlObj.GetAllMoveMailboxes(strDomain, DependencyItem.Mailbox, 0, ref intTotalCount, ref intInitialCount, ref intStartCount, ref intFinishedCount, ref intCancelledCount, ref colTrusteeMailboxItems, strBatchName);

                                            if (bolTrusteeExists || (bolTrusteeInBatch && (colTrusteeMailboxItems.Count > 0)))
                                            {
                                                DependencyItem.AlreadyMoved = true;
                                            }
                                            else
                                            {
                                                bolAllMoved = false;
                                            }
                                        }

                                        if (!bolAllMoved)
                                        {
                                            // The dependency list, with each AlreadyMoved flag, is
                                            // stored as JSON beside the failure detail, so the
                                            // blocking trustees can be read back from the job
                                            // record.
                                            sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Failure, LookupString(1098), JsonConvert.SerializeObject(colDependencies));
                                        }
                                        else
                                        {
                                            sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(1178), "");
                                        }
                                    }
                                }
                                else if (tmpJobItem.JobStatus == _JobStatus.Success)
                                {
                                    // Before the chain moves on to PrepareMailbox, an extra
                                    // address for the target domain is added to the source
                                    // mailbox, but only when SourceSMTP is set. The result of this
                                    // call does not affect the step.
                                    if (RV.SourceSMTP != "")
                                    {
                                        MbxMigOperationsObj.AddSMTP2SourceMailbox(strMailbox, strDomain, RV.TargetDomain);
                                    }

                                    // move to the next job.
                                    sqlObj.SetMailboxNextJob(strMailbox, strDomain, MailboxJob.PrepareMailbox);
                                }
                            }
                            else if (tmpJobItem.CurrentJob == MailboxJob.PrepareMailbox)
                            {
                                if (tmpJobItem.JobStatus == _JobStatus.NotRunning)
                                {
                                    // update status
                                    sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Running, tmpJobItem.JobStatusDetail, "");

                                    // Stays false when the server types match no branch, so the
                                    // job fails with whatever text GetError returns.
                                    bool bolPrepared = false;

                                    if (RV.SourceServerType == 0)
                                    {
                                        if (RV.TargetServerType == 0)
                                        {
                                            MbxMigOperationsObj.MailboxExists(strMailbox, strDomain, true, false, false);
                                            // Only this type 0 to type 0 path passes the domain's
                                            // RootOU. The type 1 target overload takes only
                                            // mailbox and domain.
                                            bolPrepared = MbxMigOperationsObj2.PrepareMailbox(strMailbox, strDomain, RV.AcceptedDomains[z].RootOU);
                                        }
                                        else if (RV.TargetServerType == 1)
                                        {
                                            bolPrepared = MbxMigOperationsObj2.PrepareMailbox(strMailbox, strDomain);
                                        }
                                    }
                                    else if (RV.SourceServerType == 1)
                                    {
                                        bolPrepared = MbxMigOperationsObj2.PrepareMailboxEx(strMailbox, strDomain, RV.AcceptedDomains[z].RootOU);
                                    }

                                    if (!bolPrepared)
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Failure, MbxMigOperationsObj2.GetError(), "");
                                    }
                                    else
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(1280), "");
                                    }
                                }
                                else if (tmpJobItem.JobStatus == _JobStatus.Success)
                                {
                                    // move to the next job.
                                    sqlObj.SetMailboxNextJob(strMailbox, strDomain, RV.TargetServerType == 0 ? MailboxJob.AddNewSMTP : MailboxJob.FinalizingMailbox);
                                }
                            }
                            else if (tmpJobItem.CurrentJob == MailboxJob.AddNewSMTP)
                            {
                                if (tmpJobItem.JobStatus == _JobStatus.NotRunning)
                                {
                                    // update status
                                    sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Running, tmpJobItem.JobStatusDetail, "");

                                    string strSMTPAddress = "";
                                    string strSMTPInfo = "";

                                    if (!MbxMigOperationsObj2.AddSMTP2PreparedMailbox(strMailbox, strDomain, RV.TargetDomain, ref strSMTPAddress, ref strSMTPInfo))
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Failure, MbxMigOperationsObj2.GetError(), "");
                                    }
                                    else
                                    {
                                        // The success detail is the new address followed by the
                                        // table message.
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, string.Concat(strSMTPAddress, LookupString(1340)), "");
                                    }
                                }
                                else if (tmpJobItem.JobStatus == _JobStatus.Success)
                                {
                                    // AddNewSMTP follows PrepareMailbox only for type 0 targets.
                                    // There are three ways out: password migration when the PES
                                    // and ADMT paths are both set and both server types are 0,
                                    // FinalizingMailbox for a type 1 source, and otherwise the end
                                    // of the chain.
                                    if ((RV.TargetPES != "") && (RV.TargetADMTexe != "") && (RV.TargetServerType == 0) && (RV.SourceServerType == 0))
                                    {
                                        // move to the next job.
                                        sqlObj.SetMailboxNextJob(strMailbox, strDomain, MailboxJob.SetMailboxPassword);
                                    }
                                    else if (RV.SourceServerType == 1)
                                    {
                                        // move to the next job.
                                        sqlObj.SetMailboxNextJob(strMailbox, strDomain, MailboxJob.FinalizingMailbox);
                                    }
                                    else
                                    {
                                        // all jobs done
                                        sqlObj.RemoveMailboxJob(strMailbox, strDomain);
                                        // Removing the job and marking the mailbox Moved ends the
                                        // chain. Stage 2 keeps refreshing Moved records on later
                                        // passes.
                                        sqlObj.UpdateMailbox(strMailbox, strDomain, _MoveStatus.Moved);
                                    }
                                }
                            }
                            else if (tmpJobItem.CurrentJob == MailboxJob.FinalizingMailbox)
                            {
                                if (tmpJobItem.JobStatus == _JobStatus.NotRunning)
                                {
                                    // update status
                                    sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Running, tmpJobItem.JobStatusDetail, "");
                                    // Starts true, so a source type that matches neither branch
                                    // skips the GUID work and goes straight to the success
                                    // branches.
                                    bool bolGUIDUpdated = true;

                                    if (RV.SourceServerType == 0)
                                    {
                                        // For source type 0, the mailbox GUID read from the source
                                        // is checked against the target object and written to it.
                                        object objMailboxGUID = MbxMigOperationsObj.GetExchangeMailboxGUID(strMailbox, strDomain);
                                        bolGUIDUpdated = MbxMigOperationsObj2.CheckAndUpdateMailboxGUIDex(strDomain, strMailbox, objMailboxGUID, LookupString(1388), RV.TargetMFA == 0 ? false : true, true, false);
                                    }
                                    else if (RV.SourceServerType == 1)
                                    {
                                        // For source type 1, both the primary and the archive GUID
                                        // are read. The archive GUID is applied only when one came
                                        // back, and &= lets any failed update fail the whole step.
                                        // For example, a primary update true and an archive update
                                        // false give false, so DisableUser is skipped.
                                        object objMailboxGUID = MbxMigOperationsObj.GetExchangeMailboxGUIDEx(strMailbox, strDomain, LookupString(1388), true, RV.SourceMFA == 0 ? false : true);
                                        object objArchiveGUID = MbxMigOperationsObj.GetExchangeMailboxGUIDEx(strMailbox, strDomain, LookupString(1416), true, RV.SourceMFA == 0 ? false : true);

                                        bolGUIDUpdated = MbxMigOperationsObj2.CheckAndUpdateMailboxGUIDex(strDomain, strMailbox, objMailboxGUID, LookupString(1388), false, false, false);

                                        if (objArchiveGUID != null)
                                        {
                                            bolGUIDUpdated &= MbxMigOperationsObj2.CheckAndUpdateMailboxGUIDex(strDomain, strMailbox, objArchiveGUID, LookupString(1416), false, false, false);
                                        }

                                        if (bolGUIDUpdated) MbxMigOperationsObj2.DisableUser(strMailbox, strDomain);
                                    }

                                    // A GUID that could not be set on the target fails the job.
                                    if (!bolGUIDUpdated)
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Failure, MbxMigOperationsObj2.GetError(), "");
                                    }
                                    else if (RV.TargetServerType == 0)
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(1442), "");
                                    }
                                    else if (RV.TargetServerType == 1)
                                    {
                                        // For a type 1 target, the usage location and default
                                        // license from the domain's stored detail JSON are applied
                                        // when non-empty. A null detail skips both. Their results
                                        // do not affect the Success written after them.
                                        AcceptedDomainDetailItem DomainDetailObj = JsonConvert.DeserializeObject<AcceptedDomainDetailItem>(sqlObj.GetAcceptedDomainDetail(strDomain));

                                        if (DomainDetailObj != null)
                                        {
                                            if (DomainDetailObj.UsageLocation != string.Empty)
                                            {
                                                MbxMigOperationsObj2.SetUsageLocation(strDomain, strMailbox, DomainDetailObj.UsageLocation, true, RV.TargetMFA == 0 ? false : true);
                                            }

                                            if (DomainDetailObj.DefaultUserLicense != string.Empty)
                                            {
                                                MbxMigOperationsObj2.SetUserDefaultLicense(strDomain, strMailbox, DomainDetailObj.DefaultUserLicense, true, RV.TargetMFA == 0 ? false : true);
                                            }
                                        }

                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(1514), "");
                                    }
                                }
                                else if (tmpJobItem.JobStatus == _JobStatus.Success)
                                {
                                    // all jobs done
                                    sqlObj.RemoveMailboxJob(strMailbox, strDomain);
                                    sqlObj.UpdateMailbox(strMailbox, strDomain, _MoveStatus.Moved);
                                }
                            }
                            else if (tmpJobItem.CurrentJob == MailboxJob.SetMailboxPassword)
                            {
                                if (tmpJobItem.JobStatus == _JobStatus.NotRunning)
                                {
                                    // update status
                                    sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Running, tmpJobItem.JobStatusDetail, "");

                                    // The SAM account name comes from the store first. When it is
                                    // empty, it is looked up on the target by UPN, and the user
                                    // info filled by that lookup is not used.
                                    string strSAMAccountName = sqlObj.GetSAMaccountName(strMailbox, strDomain);
                                    string strUserInfo = "";

                                    if (strSAMAccountName == "")
                                    {
                                        MbxMigOperationsObj2.GetUserSystemStatusByUPN(strMailbox, strDomain, ref strSAMAccountName, ref strUserInfo);
                                    }

                                    string strRootOU = RV.AcceptedDomains[z].RootOU;

                                    // Runs the password migration with the PES and ADMT executable
                                    // paths from the settings and the domain's root OU. A false
                                    // result stores the second object's GetError text as the
                                    // failure detail.
                                    if (!MbxMigOperationsObj2.MigratePasswordUsingADMT(strSAMAccountName, strDomain, strRootOU, RV.TargetPES, RV.TargetADMTexe))
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Failure, MbxMigOperationsObj2.GetError(), "");
                                    }
                                    else
                                    {
                                        sqlObj.UpdateMailboxJob(strMailbox, strDomain, _JobStatus.Success, LookupString(1600), "");
                                    }
                                }
                                else if (tmpJobItem.JobStatus == _JobStatus.Success)
                                {
                                    // all jobs done
                                    sqlObj.RemoveMailboxJob(strMailbox, strDomain);
                                    sqlObj.UpdateMailbox(strMailbox, strDomain, _MoveStatus.Moved);
                                }
                            }
                        }
                    }

                    // completion
                    MbxMigOperationsObj.Dispose();
                    MbxMigOperationsObj2.Dispose();
                }
                catch (Exception _EX)
                {
                    WriteEventLog(_EX.Message, EventLogEntryType.Error);
                }
            }

            // update batch records
            try
            {
                // Runs once per pass, after all domains, not once per domain. Which listing is
                // used depends on the source type, in the same way as stage 1.
                List<BatchItem> batches = new List<BatchItem>();
                MbxMigOperations MbxMigOperationsObj = new MbxMigOperations(RV);
                bool bolBatchesGot = false;

                if (RV.SourceServerType == 0)
                {
                    // For source type 0, the flags follow the target type, and MFA is true only
                    // for a nonzero target type with a nonzero TargetMFA.
                    bolBatchesGot = MbxMigOperationsObj.GetAllBatches(ref batches, RV.TargetServerType != 0, (RV.TargetServerType != 0) && (RV.TargetMFA == 0 ? false : true));
                }
                else if (RV.SourceServerType == 1)
                {
                    bolBatchesGot = MbxMigOperationsObj.GetAllBatchesEx(ref batches, true, RV.SourceMFA == 0 ? false : true);
                }

                if (bolBatchesGot)
                {
                    // Each server batch's status and its total, synced, finalized and failed
                    // counts are written to the store under its batch name.
                    for (int i = 0; i < batches.Count; i++)
                    {
                        // update batch db records
                        sqlObj.UpdateBatch(batches[i].BatchName, batches[i].Status, batches[i].Total, batches[i].Synced, batches[i].Finalized, batches[i].Failed);
                    }
                }

                MbxMigOperationsObj.Dispose();
            }
            catch (Exception _EX)
            {
                // A failure here is logged but does not stop the cleanup below.
                WriteEventLog(_EX.Message, EventLogEntryType.Error);
            }

            // release
            sqlObj.Close();

            // complete
            bolSyncReady = true;

            return bolResult;
        }

        /// <summary>
        /// Builds an XML string with a root element and one container element whose name and "name"
        /// attribute come from the string table. For each accepted domain, it adds an element
        /// holding the domain name and its stored total mailbox count. For example, totals 120 and
        /// 30 give count texts "120" and "30". Any exception gives "".
        /// </summary>
        private string GenerateAcceptedDomainReport()
        {
            string strReportXML = "";

            try
            {
                //create xml
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode elReport = xmlDoc.CreateNode(XmlNodeType.Element, "FullAccessPermResiduals", "");
                XmlNode elDomains = xmlDoc.CreateNode(XmlNodeType.Element, LookupString(1948), "");
                XmlAttribute atName = xmlDoc.CreateAttribute("name");

                atName.Value = LookupString(1982);
                elDomains.Attributes.Append(atName);

                SQLite SqlObject = new SQLite(RV.InstallationPath, RV.LogType, RV.LogPath);

                //for each accepted domain
                for (int i = 0; i < RV.AcceptedDomains.Count; i++)
                {
                    int intTotalCount = 0;
                    int intInitialCount = 0;
                    int intStartCount = 0;
                    int intFinishedCount = 0;
                    int intCancelledCount = 0;

                    SqlObject.GetAcceptedDomainStats(RV.AcceptedDomains[i].AcceptedDomain, ref intTotalCount, ref intInitialCount, ref intStartCount, ref intFinishedCount, ref intCancelledCount);

                    //create node
                    XmlNode elDomain = xmlDoc.CreateNode(XmlNodeType.Element, LookupString(2006), "");
                    XmlNode elDomainName = xmlDoc.CreateNode(XmlNodeType.Element, LookupString(2034), "");
                    elDomainName.InnerText = RV.AcceptedDomains[i].AcceptedDomain;
                    XmlNode elMailboxCount = xmlDoc.CreateNode(XmlNodeType.Element, LookupString(2070), "");
                    elMailboxCount.InnerText = intTotalCount.ToString();

                    //append node
                    elDomain.AppendChild(elDomainName);
                    elDomain.AppendChild(elMailboxCount);
                    elDomains.AppendChild(elDomain);
                }

                SqlObject.Close();

                elReport.AppendChild(elDomains);

                // The root is never attached to xmlDoc, but OuterXml still serializes the node and
                // its children.
                strReportXML = elReport.OuterXml;

            }
            catch (Exception)
            {
                strReportXML = "";
            }

            return strReportXML;
        }

        /// <summary>
        /// Reads ULVer, using 0 when the value is missing, writes 0 back, and reports through
        /// bolDBReset. ULVer "0" sets bolDBReset to true directly, and "3" sets it false and then
        /// true in the if below, so a completed inner block always leaves it true. If the key
        /// cannot be opened for writing, rKeyAppReg is null and the method returns false with
        /// bolDBReset false.
        /// </summary>
        private bool CheckResetFlag(ref bool bolDBReset)
        {
            bool bolResult = false;
            bolDBReset = false;

            try
            {
                RegistryKey rKeyLocalMachine = Registry.LocalMachine;
                RegistryKey rKeyAppReg = rKeyLocalMachine.OpenSubKey(APPREG, true);

                // DB reset check
                try
                {
                    string strULVer = rKeyAppReg.GetValue("ULVer", 0).ToString();
                    bolDBReset = strULVer.Equals("0");

                    // An int passed to SetValue is stored as a DWORD, so after any successful call
                    // ULVer reads back as "0".
                    rKeyAppReg.SetValue("ULVer", 0);

                    if (!bolDBReset)
                    {
                        bolDBReset = true;
                    }

                    bolResult = true;
                }
                catch
                {
                }

                rKeyAppReg.Close();
                rKeyLocalMachine.Close();
            }
            catch
            {
            }

            return bolResult;
        }

        /// <summary>
        /// Loads every setting into RV, then loads the domain list from the store. Any exception
        /// returns false and leaves RV partly updated with the fields set before the failure.
        /// </summary>
        private bool LoadRegistryValues()
        {
            try
            {
                RegistryKey rKeyLocalMachine = Registry.LocalMachine;
                RegistryKey rKeyAppReg = rKeyLocalMachine.OpenSubKey(APPREG);

                // GetValue returns null for a missing value, and ToString then throws. Each value
                // read this way must exist, or the whole load returns false.
                RV.ReleaseDate = rKeyAppReg.GetValue("ReleaseDate").ToString();

                RV.GUID = rKeyAppReg.GetValue("GUID").ToString();

                RV.LogPath = rKeyAppReg.GetValue("LogPath").ToString();

                RV.LogType = rKeyAppReg.GetValue("LogType").ToString();

                RV.InstallationPath = rKeyAppReg.GetValue("InstallationPath").ToString();

                // create if not exists
                if (RV.GUID == "")
                {
                    RegistryKey rKeyAppReg2 = Registry.LocalMachine;
                    RegistryKey rKeyAppReg3 = rKeyAppReg2.OpenSubKey(APPREG, true);

                    // generate GUID 1st time, save to reg
                    Guid _GUID = Guid.NewGuid();
                    RV.GUID = _GUID.ToString();

                    rKeyAppReg3.SetValue("GUID", RV.GUID.ToString());

                    string strHostName = Environment.MachineName;
                    string strHostIP = "";

                    foreach (IPAddress ip in Dns.GetHostAddresses(Dns.GetHostName()).Where(addr => addr.AddressFamily == AddressFamily.InterNetwork))
                    {
                        strHostIP = ip.ToString();
                    }

                    // Licensing failures are swallowed. Because the GUID is already saved, later
                    // loads find it non-empty and never try this registration again.
                    try
                    {
                        ElvoTra.Licensing Licensing = new ElvoTra.Licensing();

                        Licensing.SetLicenseKey(
                            RV.GUID,
                            string.Format("{0}|{1}", strHostName, strHostIP),
                            LookupString(2342),
                            ""
                            );
                    }
                    catch (Exception)
                    {
                    }

                    rKeyAppReg3.Close();
                    rKeyAppReg2.Close();
                }

                // source
                try
                {
                    // Convert.ToInt32(null) returns 0, so a missing value already gives 0. The
                    // catch covers values that cannot be converted, such as non-numeric text.
                    RV.SourceServerType = Convert.ToInt32(rKeyAppReg.GetValue("SourceServerType"));
                }
                catch
                {
                    RV.SourceServerType = 0;
                }

                try
                {
                    RV.SourceMFA = Convert.ToInt32(rKeyAppReg.GetValue("SourceMFA"));
                }
                catch
                {
                    RV.SourceMFA = 0;
                }

                RV.SourceDC = rKeyAppReg.GetValue("SourceDC").ToString();

                RV.SourceDCadmin = rKeyAppReg.GetValue("SourceDCadmin").ToString();

                // The decryption key is the admin name read on the line before, so these two reads
                // must stay in this order. The same holds for each of the other three passwords.
                RV.SourceDCadminPwd = DecryptAppReg(rKeyAppReg.GetValue("SourceDCadminPwd").ToString(), RV.SourceDCadmin);

                RV.SourceExchange = rKeyAppReg.GetValue("SourceExchange").ToString();

                // This read is not wrapped like the server type reads. A missing value gives 0,
                // but non-numeric text throws and fails the whole load.
                RV.SourceCredentialsSame = Convert.ToInt32(rKeyAppReg.GetValue("SourceCredentialsSame"));

                RV.SourceExchangeAdmin = rKeyAppReg.GetValue("SourceExchangeAdmin").ToString();

                RV.SourceExchangeAdminPwd = DecryptAppReg(rKeyAppReg.GetValue("SourceExchangeAdminPwd").ToString(), RV.SourceExchangeAdmin);

                RV.SourceHostName = rKeyAppReg.GetValue("SourceHostName").ToString();

                RV.SourceDomain = rKeyAppReg.GetValue("SourceDomain").ToString();

                try
                {
                    // Optional value. A missing one becomes "", which stage 3 treats as no extra
                    // SMTP address to add to the source mailbox.
                    RV.SourceSMTP = rKeyAppReg.GetValue("SourceSMTP").ToString();
                }
                catch
                {
                    RV.SourceSMTP = "";
                }

                // target
                try
                {
                    // Same rule as SourceServerType: missing gives 0 through Convert, and text
                    // that cannot be converted falls back to 0 in the catch.
                    RV.TargetServerType = Convert.ToInt32(rKeyAppReg.GetValue("TargetServerType"));
                }
                catch
                {
                    RV.TargetServerType = 0;
                }

                try
                {
                    RV.TargetMFA = Convert.ToInt32(rKeyAppReg.GetValue("TargetMFA"));
                }
                catch
                {
                    RV.TargetMFA = 0;
                }

                RV.TargetDC = rKeyAppReg.GetValue("TargetDC").ToString();

                RV.TargetDCadmin = rKeyAppReg.GetValue("TargetDCadmin").ToString();

                RV.TargetDCadminPwd = DecryptAppReg(rKeyAppReg.GetValue("TargetDCadminPwd").ToString(), RV.TargetDCadmin);

                RV.TargetExchange = rKeyAppReg.GetValue("TargetExchange").ToString();

                RV.TargetCredentialsSame = Convert.ToInt32(rKeyAppReg.GetValue("TargetCredentialsSame"));

                RV.TargetExchangeAdmin = rKeyAppReg.GetValue("TargetExchangeAdmin").ToString();

                RV.TargetExchangeAdminPwd = DecryptAppReg(rKeyAppReg.GetValue("TargetExchangeAdminPwd").ToString(), RV.TargetExchangeAdmin);

                // TargetPES and TargetADMTexe are required to exist here, even though an empty
                // value only means the password migration step is skipped.
                RV.TargetPES = rKeyAppReg.GetValue("TargetPES").ToString();

                RV.TargetADMTexe = rKeyAppReg.GetValue("TargetADMTexe").ToString();

                try
                {
                    // TargetHostName, like SourceSMTP, is optional and defaults to empty. Every
                    // other string value here is required, and a missing one makes the load fail.
                    RV.TargetHostName = rKeyAppReg.GetValue("TargetHostName").ToString();
                }
                catch
                {
                    RV.TargetHostName = "";
                }

                RV.TargetDomain = rKeyAppReg.GetValue("TargetDomain").ToString();

                // now load all accepted domain objects
                SQLite SqlObject = new SQLite(RV.InstallationPath, RV.LogType, RV.LogPath);

                // DoSync replaces this list again right after the load, from the same store.
                RV.AcceptedDomains = SqlObject.GetAllAcceptedDomains();

                SqlObject.Close();

                // completion
                rKeyAppReg.Close();
                rKeyLocalMachine.Close();

                // fall back to the default log type
                if ((RV.LogType != LookupString(3102)) && (RV.LogType != "0") && (RV.LogType != LookupString(3108)))
                {
                    RV.LogType = LookupString(3102);
                }

                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes one entry to a fixed custom event log under a fixed source name. Any failure is
        /// swallowed, so logging can never throw out of a pass.
        /// </summary>
        private void WriteEventLog(string strMessage, EventLogEntryType type)
        {
            try
            {
                EventLog MyLog = new EventLog();

                MyLog.Source = "EFHKWNXGQSCGEFFAZYJKE";
                MyLog.Log = "EffluxMigratorLogs";

                MyLog.WriteEntry(strMessage, type);
                MyLog.Dispose();
            }
            catch
            {
            }
        }
    }
}
