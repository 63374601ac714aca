using System;

namespace MbxMigLib
{
    /// <summary>
    /// Holds one mailbox's move, account and job state; the move and account state convert to
    /// display text through the methods below.
    /// </summary>
    public partial class MailboxItem
    {
        #region |  Private Properties  |

        private string _GUID;
        private string _Mailbox;
        private string _SAMaccountName;
        private string _DisplayName;
        private string _AcceptedDomain;
        /// <summary>
        /// Fields use the enum types whose names share the leading underscore, so the field and
        /// property names coincide with type names.
        /// </summary>
        private _MoveStatus _MoveStatus;
        private _SystemStatus _SystemStatus;
        private string _MailboxDatabase;
        private int _BatchId;
        private string _MoveParameters;
        private string _MoveStatusDetail;
        private _JobStatus _JobStatus;
        private string _JobStatusDetail;
        private string _JobTagDetail;
        private string _msEvent;
        private string _Alias;
        #endregion

        #region | Public Properties |

        /// <summary>
        /// User SID
        /// Primary Key
        /// </summary>
        public string GUID { get => _GUID; set => _GUID = value; }
        /// <summary>
        /// Mailbox
        /// </summary>
        public string Mailbox { get => _Mailbox; set => _Mailbox = value; }
        /// <summary>
        /// User Old Domain Account
        /// </summary>
        public string SAMaccountName { get => _SAMaccountName; set => _SAMaccountName = value; }
        public string DisplayName { get => _DisplayName; set => _DisplayName = value; }
        public string AcceptedDomain { get => _AcceptedDomain; set => _AcceptedDomain = value; }
        public _MoveStatus MoveStatus { get => _MoveStatus; set => _MoveStatus = value; }
        public _SystemStatus SystemStatus { get => _SystemStatus; set => _SystemStatus = value; }
        /// <summary>
        /// Mailbox Database name
        /// </summary>
        public string MailboxDatabase { get => _MailboxDatabase; set => _MailboxDatabase = value; }
        /// <summary>
        /// Groups mailboxes into batches; zero is the default when no batch has been assigned.
        /// </summary>
        public int BatchId { get => _BatchId; set => _BatchId = value; }
        /// <summary>
        /// Credentials, and domain controllers
        /// </summary>
        public string MoveParameters { get => _MoveParameters; set => _MoveParameters = value; }
        /// <summary>
        /// The current move status detail.
        /// </summary>
        public string MoveStatusDetail { get => _MoveStatusDetail; set => _MoveStatusDetail = value; }
        public _JobStatus JobStatus { get => _JobStatus; set => _JobStatus = value; }
        public string JobStatusDetail { get => _JobStatusDetail; set => _JobStatusDetail = value; }
        /// <summary>
        /// Job status, detail and tag are stored as set and are not converted to or from text here.
        /// </summary>
        public string JobTagDetail { get => _JobTagDetail; set => _JobTagDetail = value; }
        /// <summary>
        /// The last event text stored for the mailbox's migration row.
        /// </summary>
        public string msEvent { get => _msEvent; set => _msEvent = value; }
        /// <summary>
        /// Exchange alias of the mailbox.
        /// </summary>
        public string Alias { get => _Alias; set => _Alias = value; }
        #endregion

        #region | Public Methods |
        /// <summary>
        /// Gets the current MoveStatus.
        /// </summary>
        public string GetMoveStatus()
        {
            // Any value not listed below, including the enum default, reads as "New", which
            // SetMoveStatus also maps back to New.
            switch (MoveStatus)
            {
                // Prepared shows as the combined text "Pending/Prepared", which SetMoveStatus
                // expects back verbatim.
                case _MoveStatus.Prepared:
                    return "Pending/Prepared";
                case _MoveStatus.InProgress:
                    return "In-Progress";
                case _MoveStatus.Queued:
                    return "Queued";
                case _MoveStatus.Synced:
                    return "Synced";
                case _MoveStatus.Completed:
                    return "Completed";
                case _MoveStatus.Failed:
                    return "Failed";
                default:
                    return "New";
            }
        }
        /// <summary>
        /// Sets the current MoveStatus.
        /// </summary>
        public void SetMoveStatus(string currentStatus)
        {
            // The strings matched here must stay identical to those returned by GetMoveStatus so a
            // status survives a round trip through display text.
            if (currentStatus == "In-Progress")
            {
                MoveStatus = _MoveStatus.InProgress;
            }
            // After the move request is set, the user is queued. 
            else if (currentStatus == "Queued")
            {
                MoveStatus = _MoveStatus.Queued;
            }
            // In some cases a move can fail. In this case the Admin has the option to set the user into a 'Failed' status.
            else if (currentStatus == "Failed")
            {
                MoveStatus = _MoveStatus.Failed;
            }
            // When the user is created in Exchange, and the properties are synchronized, move to 'Synced'. 
            else if (currentStatus == "Synced")
            {
                MoveStatus = _MoveStatus.Synced;
            }
            // Set the status to completed, and no further modifications are required for this user.
            else if (currentStatus == "Completed")
            {
                MoveStatus = _MoveStatus.Completed;
            }
            // Set the status to pending. At this point the user is added to the database.
            else if (currentStatus == "Pending/Prepared")
            {
                MoveStatus = _MoveStatus.Prepared;
            }
            // Set move status to 'New'.
            else
            {
                // Unrecognized, empty or null text resets the move status to New instead of
                // keeping the previous value.
                MoveStatus = _MoveStatus.New;
            }
        }
        /// <summary>
        /// Only Enabled produces "Enabled"; every other value, including ones outside the enum,
        /// shows as "Disabled".
        /// </summary>
        public string GetSystemStatus()
        {
            if (SystemStatus == _SystemStatus.Enabled)
            {
                return "Enabled";
            }
            else if (SystemStatus == _SystemStatus.Disabled)
            {
                return "Disabled";
            }
            else
            {
                return "Disabled";
            }
        }
        #endregion
    }
}
