/*
 * A plain data holder naming a mailbox, whether it was already moved, and its send-as,
 * send-on-behalf and full-access flags; GetMailbox in MbxMigOperations accepts it in place of a
 * MailboxItem.
 */
namespace MbxMigLib
{
    public class MailboxDependencyItem
    {
        private string _mailbox;
        public string Mailbox { get => _mailbox; set => _mailbox = value; }

        private bool _alreadyMoved;
        public bool AlreadyMoved { get => _alreadyMoved; set => _alreadyMoved = value; }

        private bool _sendAs;
        public bool SendAs { get => _sendAs; set => _sendAs = value; }

        private bool _sendOnBehalf;
        public bool SendOnBehalf { get => _sendOnBehalf; set => _sendOnBehalf = value; }

        private bool _fullAccess;
        public bool FullAccess { get => _fullAccess; set => _fullAccess = value; }

        /// <summary>
        /// The enum has a single member, so Type defaults to MailboxDependency and can hold no
        /// other named value.
        /// </summary>
        public enum DependencyType { MailboxDependency }
        public DependencyType Type { get; set; }
    }
}
