using System.Runtime.InteropServices;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DTClient.ViewModel.Wizards
{
    /// <summary>
    /// The mount wizard (AdvancedMount, and WinExplorerMount for hard disk images): its page shows
    /// the image, given before it is shown or browsed for there, and Next mounts it through the
    /// engine.
    /// </summary>
    public class AdvancedMountWizard : DTWizardBase
    {
        private string _imagePath;

        public AdvancedMountWizard(ProjectType wizardType) : base(wizardType)
        {
        }

        public string ImagePath
        {
            get { return _imagePath; }
        }

        public void SetImagePath(string imagePath)
        {
            _imagePath = imagePath;
            OnPropertyChanged("ImagePath");
        }

        /// <summary>
        /// Mounts the image; the new state comes back through the engine's ImageMountStateChanged.
        /// An image the engine cannot mount keeps the page, with the error under it.
        /// </summary>
        protected override bool OnNext(WizardPageViewAndModel page)
        {
            try
            {
                EngineHelper.DaemonEngine.MountImage(ImagePath);
            }
            catch (COMException)
            {
                page.Model.ErrorText.TranslationId = 4910;
                return false;
            }
            return true;
        }
    }
}
