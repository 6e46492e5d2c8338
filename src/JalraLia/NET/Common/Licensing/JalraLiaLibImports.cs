/*
 * Binds managed calls to the JalraLiaLib.dll exports of the same names. Each ref struct is copied
 * into a native buffer before the call and copied back after it. The bool returns and the ref bool
 * are marshalled as four-byte Win32 BOOL values, where any nonzero value means true.
 */
using System.Runtime.InteropServices;
using JalraLia.NET.Common.Licensing.ComStructures;

namespace JalraLia.NET.Common.Licensing
{
    /// <summary>
    /// P/Invoke declarations for JalraLiaLib.dll. Each struct passed by ref is filled by the native
    /// side, so its layout must match the native definition field for field.
    /// </summary>
    public static class JalraLiaLibImports
    {
        /// <summary>
        /// Returns nothing, so the filled struct is the only result.
        /// </summary>
        [DllImport("JalraLiaLib.dll", EntryPoint = "GetLicenseInfo")]
        public static extern void GetLicenseInfo(ref LicenseInfo pInstanceInfo);

        [DllImport("JalraLiaLib.dll", EntryPoint = "CheckLicense")]
        public static extern bool CheckLicense(
            bool forceOnlineCheck,
            ref LicenseCheckResult licenseCheckResult);

        [DllImport("JalraLiaLib.dll", EntryPoint = "ActivateLicense")]
        public static extern bool ActivateLicense(
            ref ActivationLicenseInfo licenseInfo,
            ref LicenseCheckResult licenseCheckResult);

        [DllImport("JalraLiaLib.dll", EntryPoint = "CheckForUpdate")]
        public static extern bool CheckForUpdate(ref LicenseCheckResult licenseCheckResult);

        /// <summary>
        /// CharSet.Unicode sends feautreId as a UTF-16 pointer; without it the string would be
        /// converted to ANSI, since DllImport defaults to Ansi.
        /// </summary>
        [DllImport("JalraLiaLib.dll", EntryPoint = "ActivateTrialFeature", CharSet = CharSet.Unicode)]
        public static extern bool ActivateTrialFeature(
            string feautreId,
            ref LicenseCheckResult licenseCheckResult);

        [DllImport("JalraLiaLib.dll", EntryPoint = "IsHTMLOfferExist")]
        public static extern bool IsHTMLOfferExist(ref bool exists);

        [DllImport("JalraLiaLib.dll", EntryPoint = "GetHTMLOffer")]
        public static extern bool GetHTMLOffer(ref HtmlOffer offer);

        [DllImport("JalraLiaLib.dll", EntryPoint = "ClearHTMLOffer")]
        public static extern bool ClearHTMLOffer();
        
        /// <summary>
        /// The returned ANSI string is copied into a managed string, and the native buffer is
        /// released with CoTaskMemFree, so the library must allocate it in a way that call can
        /// free.
        /// </summary>
        [DllImport("JalraLiaLib.dll", EntryPoint = "GetUserId", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.LPStr)]
        public static extern string GetUserId();
    }
}
