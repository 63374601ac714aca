// Stand-in for the licence component (the ElvoTra COM server and its interop types), written from
// this project's callers. There is no licence server here, so it always refuses: a key never checks
// out, activation and registration fail, every enabled flag is 0 and every count is 0. No setting,
// key or date changes that.
using System.Runtime.InteropServices;

namespace ElvoTra
{
    [Guid("EC024DAC-07AE-4FD3-B846-971CACCCC766")]
    public interface ILicensing
    {
        short CheckLicenseKey(string szServerGUID);
        short IsDemoLicense { get; }
        short IsDemoExpired { get; }
        short DemoExpiredRemainingDays { get; }
        short IsLocallyActivated { get; }
        int MigrationUsers { get; }
        short IsMigrationEnabled { get; }
    }

    public class Licensing : ILicensing
    {
        private const string NotLicensed = "The licence component is not available: not licensed.";

        public string ErrorReason { get; private set; } = string.Empty;

        public short CheckLicenseKey(string szServerGUID) => Refuse();

        public short SetLicenseKey(string szServerGUID, string szMachine, string szProduct, string szKey) => Refuse();

        public short RefreshLicenseKey(string szServerGUID) => Refuse();

        public string GetLicenseKey(string szServerGUID)
        {
            Refuse();
            return string.Empty;
        }

        public void Refresh() => Refuse();

        public short IsDemoLicense => 0;
        public short IsDemoExpired => 0;
        public short DemoExpiredRemainingDays => 0;
        public short IsLocallyActivated => 0;
        public int MigrationUsers => 0;
        public short IsMigrationEnabled => 0;

        public bool IsFree => false;
        public bool IsExpired => false;
        public bool IsActivated => false;
        public bool IsLimited => false;
        public int MailboxLimit => 0;
        public string LicenseType => string.Empty;

        public short HasPerUserLicensing => 0;
        public short HasBaseLicensing => 0;
        public short HasArchiveMailboxLicensing => 0;
        public short HasMailboxCountLimit => 0;
        public decimal TotalLicensedMailboxCount => 0;

        private short Refuse()
        {
            ErrorReason = NotLicensed;
            return 0;
        }
    }
}
