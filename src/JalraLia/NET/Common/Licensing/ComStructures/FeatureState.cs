/*
 * Describes one feature's license status and its remaining trial days as a fixed-size element,
 * which both license structures embed fifty times inline.
 */
using System.Runtime.InteropServices;
using JalraLia.NET.Common.Licensing.Enums;

namespace JalraLia.NET.Common.Licensing.ComStructures
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct FeatureState
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string pszFeatureId;
        public FeatureLicenseStatus licenseStatus;
        public int TrialDaysLeft;
    };
}
