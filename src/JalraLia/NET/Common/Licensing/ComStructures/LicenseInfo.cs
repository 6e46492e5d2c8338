/*
 * Snapshot of the installation's license that GetLicenseInfo fills: serial, installation name,
 * current and initial license type, hardware id, trial and subscription state, and fifty feature
 * slots. Like LicenseCheckResult, it mirrors the native layout exactly, so field order and every
 * SizeConst must stay in step with the library.
 */
using System.Runtime.InteropServices;
using JalraLia.NET.Common.Licensing.Enums;

namespace JalraLia.NET.Common.Licensing.ComStructures
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LicenseInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string Serial;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 129)]
        public string InstallationName;

        public LicenseType License;
        public LicenseType InitialLicense;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 65)]
        public string HardwareId;

        public int TrialDaysLeft;
        public int VerifiedLicense;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Email;

        /// <summary>
        /// Eleven UTF-16 slots leave room for ten characters before the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Expires;

        public SubscriptionType Subscription;
        public int SubscriptionDaysLeft;
        public int IsEmailConfirmed;
        public int IsLifetime;

        public int FeaturesCount;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public FeatureState[] FeaturesStates;
    }
}
