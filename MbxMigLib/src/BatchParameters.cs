/*
 * Holds the settings for one migration batch, with limits and counts kept as strings and on/off
 * choices as booleans. The constructor fills in defaults, so a caller only needs to set what
 * differs.
 */
using System;

namespace MbxMigLib
{
    public partial class BatchParameters
    {
        public string BadItemLimit { get; set; }
        public string LargeItemLimit { get; set; }
        public bool AutoStart { get; set; }
        public string AutoRetryCount { get; set; }
        public bool AutoComplete { get; set; }
        public bool ChangePasswordAtNextLogon { get; set; }
        public string MaxMigrations { get; set; }
        public string IncrementalSyncs { get; set; }
        public string ArchiveDatabase { get; set; }
        /// <summary>
        /// StartAfter and CompleteAfter are not set by the constructor, so they stay at
        /// DateTime.MinValue until a caller assigns them.
        /// </summary>
        public DateTime StartAfter { get; set; }
        public DateTime CompleteAfter { get; set; }

        public BatchParameters()
        {
            // Default constructor
            BadItemLimit = "0";
            LargeItemLimit = "0";
            AutoStart = true;
            AutoRetryCount = "3";
            AutoComplete = false;
            ChangePasswordAtNextLogon = false;
            MaxMigrations = String.Empty;
            IncrementalSyncs = String.Empty;
            ArchiveDatabase = String.Empty;
        }

    }
}
