/*
 * Holds a flat set of connection and setup values as plain get/set properties over private fields,
 * named for a source side, a target side and general install, release and logging data. The
 * constructor puts every string property and the accepted-domains list into a non-null empty
 * state, so code reading a fresh instance can call string or list methods without null checks,
 * while integer fields stay at 0. No property validates or transforms its value, and the class
 * does no I/O itself, so filling and storing it is left to the caller.
 */
using System.Collections.Generic;
using System.DirectoryServices;

namespace MbxMigLib
{
    public partial class RegistryValues
    {
        /// <summary>
        /// Several backing fields are named differently from their properties: gUID backs GUID, and
        /// the four fields ending in Password back the properties ending in Pwd, so a search by
        /// property name will not find the field.
        /// </summary>
        private string installationPath;
        private string sourceDC;
        private string gUID;
        private string sourceDCadmin;
        private string sourceDCadminPassword;
        private string sourceExchange;
        private string targetDC;
        private string targetDCadmin;
        private string targetDCadminPassword;
        private string targetExchange;
        /// <summary>
        /// These integer fields and the ones below have no range check and no constructor
        /// assignment, so each starts at 0 and keeps any value a caller stores.
        /// </summary>
        private int sourceCredentialsSame;
        private int targetCredentialsSame;
        private string releaseDate;
        private string sourceExchangeAdmin;
        private string sourceExchangeAdminPassword;
        private string targetExchangeAdmin;
        private string targetExchangeAdminPassword;
        private int migrateSID;
        private int sourceServerType;
        private int targetServerType;
        private int targetMFA;
        private int sourceMFA;
        private string sourceHostName;
        private string sourceDomain;
        private string targetHostName;
        private string targetDomain;
        private string sourceSMTP;
        private string targetADMTexe;
        private string targetPES;
        private string targetSMTP;
        /// <summary>
        /// Holds a reference to the list itself, and neither the getter nor the setter makes a
        /// copy.
        /// </summary>
        private List<AcceptedDomainItem> acceptedDomains;
        private string logType;
        private string logPath;

        /// <summary>
        /// The getter returns the stored list instance, so items a caller adds through it change
        /// this object, and assigning null through the setter replaces the constructor's empty list
        /// with null.
        /// </summary>
        public List<AcceptedDomainItem> AcceptedDomains
        {
            get { return acceptedDomains; }
            set { acceptedDomains = value; }
        }

        public string GUID
        {
            get { return gUID; }
            set { gUID = value; }
        }

        public string ReleaseDate
        {
            get { return releaseDate; }
            set { releaseDate = value; }
        }

        public string InstallationPath
        {
            get { return installationPath; }
            set { installationPath = value; }
        }

        public string SourceHostName
        {
            get { return sourceHostName; }
            set { sourceHostName = value; }
        }

        public string TargetHostName
        {
            get { return targetHostName; }
            set { targetHostName = value; }
        }

        public string SourceSMTP
        {
            get { return sourceSMTP; }
            set { sourceSMTP = value; }
        }

        public string SourceDomain
        {
            get { return sourceDomain; }
            set { sourceDomain = value; }
        }

        public string TargetDomain
        {
            get { return targetDomain; }
            set { targetDomain = value; }
        }

        public string TargetADMTexe
        {
            get { return targetADMTexe; }
            set { targetADMTexe = value; }
        }

        public string TargetPES
        {
            get { return targetPES; }
            set { targetPES = value; }
        }

        public string TargetSMTP
        {
            get { return targetSMTP; }
            set { targetSMTP = value; }
        }

        public string SourceDC
        {
            get { return sourceDC; }
            set { sourceDC = value; }
        }

        public string SourceDCadmin
        {
            get { return sourceDCadmin; }
            set { sourceDCadmin = value; }
        }

        public string SourceDCadminPwd
        {
            get { return sourceDCadminPassword; }
            set { sourceDCadminPassword = value; }
        }

        public string SourceExchange
        {
            get { return sourceExchange; }
            set { sourceExchange = value; }
        }

        /// <summary>
        /// Stored as an int rather than a bool, so values other than 0 and 1 are accepted
        /// unchanged.
        /// </summary>
        public int SourceCredentialsSame
        {
            get { return sourceCredentialsSame; }
            set { sourceCredentialsSame = value; }
        }

        public int MigrateSID
        {
            get { return migrateSID; }
            set { migrateSID = value; }
        }

        public string SourceExchangeAdmin
        {
            get { return sourceExchangeAdmin; }
            set { sourceExchangeAdmin = value; }
        }

        public string SourceExchangeAdminPwd
        {
            get { return sourceExchangeAdminPassword; }
            set { sourceExchangeAdminPassword = value; }
        }

        /// <summary>
        /// Server type is a plain int with no enum or range check, so its meaning rests with the
        /// code that reads it.
        /// </summary>
        public int TargetServerType
        {
            get { return targetServerType; }
            set { targetServerType = value; }
        }

        public int SourceServerType
        {
            get { return sourceServerType; }
            set { sourceServerType = value; }
        }

        public int TargetMFA
        {
            get { return targetMFA; }
            set { targetMFA = value; }
        }

        public int SourceMFA
        {
            get { return sourceMFA; }
            set { sourceMFA = value; }
        }

        public string TargetDC
        {
            get { return targetDC; }
            set { targetDC = value; }
        }

        public string TargetDCadmin
        {
            get { return targetDCadmin; }
            set { targetDCadmin = value; }
        }

        public string TargetDCadminPwd
        {
            get { return targetDCadminPassword; }
            set { targetDCadminPassword = value; }
        }

        public string TargetExchange
        {
            get { return targetExchange; }
            set { targetExchange = value; }
        }

        public int TargetCredentialsSame
        {
            get { return targetCredentialsSame; }
            set { targetCredentialsSame = value; }
        }

        public string TargetExchangeAdmin
        {
            get { return targetExchangeAdmin; }
            set { targetExchangeAdmin = value; }
        }

        public string TargetExchangeAdminPwd
        {
            get { return targetExchangeAdminPassword; }
            set { targetExchangeAdminPassword = value; }
        }

        /// <summary>
        /// Like every other string here, LogType is stored as given, and nothing checks it against
        /// a fixed set of values.
        /// </summary>
        public string LogType
        {
            get { return logType; }
            set { logType = value; }
        }

        public string LogPath
        {
            get { return logPath; }
            set { logPath = value; }
        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so every one of the 25 string
        /// properties starts as an empty string instead of null.
        /// </summary>
        public RegistryValues()
        {
            InstallationPath = "";
            SourceDC = "";
            GUID = "";
            SourceDCadmin = "";
            SourceDCadminPwd = "";
            SourceExchange = "";
            SourceSMTP = "";
            TargetDC = "";
            TargetDCadmin = "";
            TargetDCadminPwd = "";
            TargetExchange = "";
            SourceHostName = "";
            TargetHostName = "";
            SourceExchangeAdmin = "";
            SourceExchangeAdminPwd = "";
            TargetExchangeAdmin = "";
            TargetExchangeAdminPwd = "";
            ReleaseDate = "";
            SourceDomain = "";
            TargetDomain = "";
            TargetADMTexe = "";
            TargetPES = "";
            TargetSMTP = "";
            // Each instance gets its own new empty list, so two RegistryValues objects never share
            // one list unless a caller assigns the same list to both.
            AcceptedDomains = new List<AcceptedDomainItem>() { };
            // LogType and LogPath are set last, but the order has no effect because the setters
            // only store the value.
            LogType = "";
            LogPath = "";
        }


    }

}
