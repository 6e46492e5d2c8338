using System.Windows;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

namespace DotNetCommon.Licensing
{
    /// <summary>
    /// Licence rules that are checked before an action.
    /// </summary>
    public static class LicenseUtils
    {
        /// <summary>
        /// How many virtual drives the licence allows.
        /// </summary>
        public const int MAX_DEVICES = 4;

        /// <summary>
        /// The number of virtual drives there are now, kept by the drives view.
        /// </summary>
        public static int DeviceCount { get; set; }

        /// <summary>
        /// True when one more drive may be added; otherwise the user is told the limit and false
        /// comes back.
        /// </summary>
        public static bool CheckAddNewDevice()
        {
            if (DeviceCount < MAX_DEVICES)
                return true;
            DTMessageBox.Show(DTLocalization.GetString(9242).Replace("{0}", MAX_DEVICES.ToString()), MessageBoxButton.OK, MessageBoxImage.Information);
            return false;
        }
    }
}
