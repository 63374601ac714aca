using System.Collections.Generic;
using System.Linq;

namespace MbxMigLib
{
    /*
     * This object links users to security groups so that security groups can be moved into a target domain.
     * The relationship between the user and security groups are based upon the legacyExchange DN. 
     * This can be utilized to create a 'MemberOf' relationship. This object also stores all of the relevant 
     * information for moving security groups into the target domain. For the most part, if the security group 
     * is going to be utilized to set folder permissions, the security group can be placed into the target domain 
     * and this will allow for folder permissions to remain intact after the move, without additional remediation.
     */

    public class GroupItem
    {
        #region | Public Properties |
        /// <summary>
        /// The group name is the key, so two items with the same name describe the same group.
        /// </summary>
        private string _Group;
        /// <summary>
        /// Group Name and Primary key.
        /// </summary>
        public string Group { get => _Group; set => _Group = value; }
        private string _PrimarySMTPaddress;
        /// <summary>
        /// Email address that was pulled from the source-forest.
        /// </summary>
        public string PrimarySMTPaddress { get => _PrimarySMTPaddress; set => _PrimarySMTPaddress = value; }
        private string _ManagedBy;
        /// <summary>
        /// Email address of the managing party.
        /// </summary>
        public string ManagedBy { get => _ManagedBy; set => _ManagedBy = value; }
        /// <summary>
        /// List of group members that utilize this group.
        /// </summary>
        private List<string> _Members;
        /// <summary>
        /// Members starts as null, not as an empty list; callers must assign a list before adding
        /// members.
        /// </summary>
        public List<string> Members { get => _Members; set => _Members = value; }
        private string _SAMaccountName;
        /// <summary>
        /// The pre-Windows2000 SAMaccountname.
        /// </summary>
        public string SAMaccountName { get => _SAMaccountName; set => _SAMaccountName = value; }
        private string _DisplayName;
        public string DisplayName { get => _DisplayName; set => _DisplayName = value; }
        /// <summary>
        /// Scope and type are kept as free text and are not checked against any set of allowed
        /// values here.
        /// </summary>
        private string _GroupScope;
        public string GroupScope { get => _GroupScope; set => _GroupScope = value; }
        private string _GroupType;
        public string GroupType { get => _GroupType; set => _GroupType = value; }
        private string _AcceptedDomain;
        public string AcceptedDomain { get => _AcceptedDomain; set => _AcceptedDomain = value; }
        /// <summary>
        /// Defaults to false, so sender authentication is enforced only when this is set
        /// explicitly.
        /// </summary>
        private bool _SenderAuth;
        /// <summary>
        /// If this is true it will enforce the senderauth requirement on the security group.
        /// </summary>
        public bool SenderAuth { get => _SenderAuth; set => _SenderAuth = value; }
        #endregion
    }
}
