/*
 * Defines numeric codes for move status, mailbox job steps, job status and system status. Every
 * enum starts at 1, so a value of 0 matches no named member.
 */
using System.Data.SQLite;
using System.DirectoryServices;
using System.Management.Automation;
using System.Security;
using System.Security.Cryptography;
using System.Windows.Forms;
using ElvoTra;

namespace MbxMigLib
{
    /// <summary>
    /// Only Prepared has an explicit value and the rest count up by one, so InProgress is 2 and
    /// Started is 20.
    /// </summary>
    public enum _MoveStatus
    {
        Prepared = 1,
        InProgress,
        Queued,
        Completed,
        New,
        Failed,
        Synced,
        Completing,
        Syncing,
        Moved,
        Pending,
        Running,
        Staged,
        Stopped,
        Success,
        Suspended,
        ToCutOver,
        WaitingToResume,
        Validated,
        Started
    }

    /// <summary>
    /// The steps run from 1 to 9, ending with SetMailboxPassword.
    /// </summary>
    public enum MailboxJob
    {
        CheckMailboxExistenceOnSource = 1,
        CheckUserExistenceOnTarget,
        CheckMailEnableStatus,
        SetUserMailEnable,
        CheckMailboxDependencies,
        PrepareMailbox,
        AddNewSMTP,
        FinalizingMailbox,
        SetMailboxPassword
    }

    /// <summary>
    /// Inserting a member mid-list would shift every later value, for example Failure from 4.
    /// </summary>
    public enum _JobStatus
    {
        NotRunning = 1,
        Running,
        Success,
        Failure,
        FailParent
    }

    /// <summary>
    /// Job takes the value 5.
    /// </summary>
    public enum _SystemStatus
    {
        Enabled = 1,
        Disabled,
        Unknown,
        Allocated,
        Job
    }
}
