/*
 * Receives the result of a license check, an activation, an update check or a trial-feature
 * activation, filled by the native library through a ref parameter. Field order, types and buffer
 * sizes fix every native offset, so adding, removing or resizing any field, the private ones
 * included, moves everything after it. Each ByValTStr string keeps at most SizeConst minus one
 * characters.
 */
using System.Runtime.InteropServices;
using JalraLia.NET.Common.Licensing.Enums;

namespace JalraLia.NET.Common.Licensing.ComStructures
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct LicenseCheckResult
    {
        /// <summary>
        /// Crosses as the enum's underlying int, so a code outside LicenseCheckingResultEnum still
        /// arrives unchanged.
        /// </summary>
        public LicenseCheckingResultEnum Result;

        public int IsSuccessResult;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 2048)]
        public string Message;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string URL;

        public int NewVersionAvailable;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string UpdateURL;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8192)]
        public string UpdateNotes;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string PaidSerial;

        public int PaidMajorVersion;

        public int TrialDaysLeft;

        public ServerMessageType MessageType;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string MessageOpenLinkBtnText;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string MessageCloseBtnText;

        public int MessageHideCloseBtn;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8192)]
        public string OfferText;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string OfferLink;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string OfferButtonText;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AdditionalURL;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AdditionalURLText;

        public int ConfigurationInstances;

        public int IsInstanceActivated;

        public int IsInstanceMajorUpgraded;
        
        public int IsProlonged;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string Email;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 11)]
        public string Expires;

        public SubscriptionType Subscription;
        
        /// <summary>
        /// These are private but still marshalled, and removing them would put FeaturesCount and
        /// FeaturesStates at the wrong offsets.
        /// </summary>
        private int SubscriptionDaysLeft;
        private int IsEmailConfirmed;

        public int FeaturesCount;

        /// <summary>
        /// Always fifty FeatureState elements inline, whatever FeaturesCount holds, and on return
        /// the managed array is created with that length.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public FeatureState[] FeaturesStates;
    }
}
