using System;

namespace Evnonex.License.Core
{
    /// <summary>
    /// What a licence grants: its type, the product it is for and the day it expires.
    /// </summary>
    public class LicenseInfo
    {
        public enum LicenseType { Trial, Timebomb, Unlimited }

        public LicenseType License { get; private set; }

        public byte ProductId { get; private set; }

        public DateTime ExpireDate { get; private set; }

        public bool IsValid { get; private set; }

        /// <summary>
        /// The expire date lies before today; an unlimited licence never expires.
        /// </summary>
        public bool Expired
        {
            get { return License != LicenseType.Unlimited && ExpireDate < DateTime.Today; }
        }

        public bool IsInvalidOrExpired
        {
            get { return !IsValid || Expired; }
        }

        public LicenseInfo(LicenseType license, byte productId, DateTime expireDate, bool isValid)
        {
            License = license;
            ProductId = productId;
            ExpireDate = expireDate;
            IsValid = isValid;
        }

        /// <summary>
        /// A valid trial for the product that expires the given number of days from today.
        /// </summary>
        public static LicenseInfo CreateTrialLicenseInfo(int days, byte productId)
        {
            return new LicenseInfo(LicenseType.Trial, productId, DateTime.Today.AddDays(days), true);
        }

        public static LicenseInfo CreateInvalidLicense()
        {
            return new LicenseInfo(LicenseType.Trial, 0, DateTime.Today, false);
        }
    }
}
