using System.Collections.ObjectModel;
using System.Linq;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Licensing;
using DotNetCommon.Utils;

namespace DTClient.ViewModel
{
    /// <summary>
    /// The virtual drives: the images the engine has mounted, kept up to date from its mount
    /// state changes.
    /// </summary>
    public class DevicesViewModel : NotifyPropertyChangedObject
    {
        public DevicesViewModel()
        {
            MountedImages = new ObservableCollection<string>();
            EngineHelper.DaemonEngine.ImageMountStateChanged += path =>
                ThreadHelper.ExecuteInMainDispatcher(() => OnMountStateChanged(path), false);
        }

        public ObservableCollection<string> MountedImages { get; private set; }

        private void OnMountStateChanged(string imagePath)
        {
            bool mounted = EngineHelper.DaemonEngine.IsImageMounted(imagePath);
            if (mounted && !MountedImages.Contains(imagePath))
                MountedImages.Add(imagePath);
            else if (!mounted)
                MountedImages.Remove(imagePath);
            LicenseUtils.DeviceCount = MountedImages.Count;
        }

        /// <summary>
        /// Drops the drives whose image the engine no longer has mounted.
        /// </summary>
        public void Refresh()
        {
            foreach (string path in MountedImages.Where(p => !EngineHelper.DaemonEngine.IsImageMounted(p)).ToList())
            {
                MountedImages.Remove(path);
            }
            LicenseUtils.DeviceCount = MountedImages.Count;
        }
    }
}
