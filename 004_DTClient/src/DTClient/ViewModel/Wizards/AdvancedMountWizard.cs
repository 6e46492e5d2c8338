using DotNetCommon.ViewModel.Wizards.Base;

namespace DTClient.ViewModel.Wizards
{
    /// <summary>
    /// The mount wizard (AdvancedMount, and WinExplorerMount for hard disk images): the image it
    /// mounts is given before it is shown.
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
    }
}
