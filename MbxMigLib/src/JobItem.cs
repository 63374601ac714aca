/*
 * Tracks one mailbox job: the step it is on, its status, a status message and a tag. The two
 * setters turn status and step names given as text into enum values. They need an exact,
 * case-sensitive match and fall back to a default for anything else, including null.
 */
namespace MbxMigLib
{
    public class JobItem
    {
        public MailboxJob CurrentJob { get; set; }
        public _JobStatus JobStatus { get; set; }
        public string JobStatusDetail { get; set; }
        /// <summary>
        /// The job's tag (the mailbox's source OU when the job is created).
        /// </summary>
        public string TagDetail { get; set; }

        public void SetJobStatus(string currentStatus)
        {
            switch (currentStatus)
            {
                case "Success":
                    JobStatus = _JobStatus.Success;
                    break;
                case "Failure":
                    JobStatus = _JobStatus.Failure;
                    break;
                case "Running":
                    JobStatus = _JobStatus.Running;
                    break;
                // Any other text, such as "success" in lower case, an empty string or null, ends
                // up as NotRunning.
                default:
                    JobStatus = _JobStatus.NotRunning;
                    break;
            }
        }
        /// <summary>
        /// Only the nine names listed below are recognised, and each must match exactly, including
        /// case.
        /// </summary>
        public void SetCurrentJob(string currentJob)
        {
                switch (currentJob)
                {
                case "CheckMailboxExistenceOnSource":
                    CurrentJob = MailboxJob.CheckMailboxExistenceOnSource;
                    break;
                case "AddNewSMTP":
                    CurrentJob = MailboxJob.AddNewSMTP;
                    break;
                case "SetUserMailEnable":
                        CurrentJob = MailboxJob.SetUserMailEnable;
                        break;
                    case "CheckMailEnableStatus":
                        CurrentJob = MailboxJob.CheckMailEnableStatus;
                        break;
                    case "CheckMailboxDependencies":
                        CurrentJob = MailboxJob.CheckMailboxDependencies;
                        break;
                    case "CheckUserExistenceOnTarget":
                        CurrentJob = MailboxJob.CheckUserExistenceOnTarget;
                        break;
                    case "SetMailboxPassword":
                        CurrentJob = MailboxJob.SetMailboxPassword;
                        break;
                    case "PrepareMailbox":
                        CurrentJob = MailboxJob.PrepareMailbox;
                        break;
                    case "FinalizingMailbox":
                        CurrentJob = MailboxJob.FinalizingMailbox;
                        break;
                    // Unknown or null names map to CheckMailboxExistenceOnSource, the same value
                    // its own case sets, so afterwards a bad name cannot be told apart from a real
                    // request for that step.
                    default:
                        CurrentJob = MailboxJob.CheckMailboxExistenceOnSource;
                        break;
                }
        }
    }

}
