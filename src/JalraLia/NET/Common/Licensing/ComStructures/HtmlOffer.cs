/*
 * Receives an offer's text, link, button caption, feature and extra URL from the native side.
 * Every string is held inline in a fixed UTF-16 buffer and is cut to one character less than its
 * SizeConst.
 */
using System.Runtime.InteropServices;
namespace JalraLia.NET.Common.Licensing.ComStructures
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct HtmlOffer
    {
        /// <summary>
        /// With CharSet.Unicode each character takes two bytes, so this field alone occupies 16384
        /// bytes of the native layout.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 8192)]
        public string OfferText;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
        public string OfferLink;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string OfferButtonText;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string OfferFeature;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AdditionalURL;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AdditionalURLText;

        public int OfferType;
    }
}
