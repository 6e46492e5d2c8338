using DTEngine;

namespace JalraLiaBV
{
    /// <summary>
    /// The product's version numbers under the names the analytics sender and the installer's web
    /// client use; the numbers themselves are kept in <see cref="DTVersion"/>.
    /// </summary>
    public static class ProductInfo
    {
        public const int MajorVersion = DTVersion.VERSION_MAJOR;
        public const int MinorVersion = DTVersion.VERSION_MINOR;

        /// <summary>The third number of the version, after major and minor.</summary>
        public const int BuildPatch = DTVersion.VERSION_RELEASE;
    }
}
