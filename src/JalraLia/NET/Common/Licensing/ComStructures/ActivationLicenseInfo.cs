/*
 * Packs the license type, serial and email that the native activation call reads, laid out as one
 * sequential block.
 */
using System.Runtime.InteropServices;
using JalraLia.NET.Common.Licensing.Enums;

namespace JalraLia.NET.Common.Licensing.ComStructures
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ActivationLicenseInfo
    {
        public LicenseType licenseType;
        /// <summary>
        /// Holds at most 32 characters, because SizeConst counts the terminating null.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 33)]
        public string serial;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string email;
    };
}
