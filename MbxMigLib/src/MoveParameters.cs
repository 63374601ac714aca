/*
 * Holds a set of options as plain get/set properties over private fields, with no validation,
 * conversion or logic of its own. Limits and priority are kept as strings, three switches as bools
 * and two points in time as DateTime values, so callers must parse or format them themselves.
 */
using System;
using System.DirectoryServices;

namespace MbxMigLib
{
    public partial class MoveParameters
    {
        private string badItemLimit;
        private string largeItemLimit;
        private bool allowLargeItems;
        private string priority;
        private bool forceOffline;
        private bool changePasswordAtNextLogon;
        private string archiveDatabase;
        /// <summary>
        /// The DateTime fields keep whatever Kind the caller assigned, because no conversion to UTC
        /// or local time happens here.
        /// </summary>
        private DateTime startAfter;
        private DateTime completeAfter;

        public string BadItemLimit
        {
            get { return badItemLimit; }
            set { badItemLimit = value; }
        }

        public string LargeItemLimit
        {
            get { return largeItemLimit; }
            set { largeItemLimit = value; }
        }

        public bool AllowLargeItems
        {
            get { return allowLargeItems; }
            set { allowLargeItems = value; }
        }

        public string Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        public bool ForceOffline
        {
            get { return forceOffline; }
            set { forceOffline = value; }
        }

        public bool ChangePasswordAtNextLogon
        {
            get { return changePasswordAtNextLogon; }
            set { changePasswordAtNextLogon = value; }
        }

        public string ArchiveDatabase
        {
            get { return archiveDatabase; }
            set { archiveDatabase = value; }
        }

        public DateTime StartAfter
        {
            get { return startAfter; }
            set { startAfter = value; }
        }

        public DateTime CompleteAfter
        {
            get { return completeAfter; }
            set { completeAfter = value; }
        }

        /// <summary>
        /// Leaves every field at its default: the four strings are null, the three bools false, and
        /// StartAfter and CompleteAfter equal DateTime.MinValue, so an unset time cannot be told
        /// apart from one set to that value.
        /// </summary>
        public MoveParameters()
        {
        }
    }
}
