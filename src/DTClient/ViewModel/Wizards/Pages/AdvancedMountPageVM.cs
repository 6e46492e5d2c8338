using System.IO;
using System.Windows.Input;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using Microsoft.Win32;

namespace DTClient.ViewModel.Wizards.Pages
{
    /// <summary>
    /// The mount wizard's page: the image to mount, which Browse may change. Next needs an image
    /// file that exists.
    /// </summary>
    public class AdvancedMountPageVM : DTWizardPageBaseVM
    {
        private RelayCommand _browseCommand;

        public AdvancedMountPageVM(AdvancedMountWizard wizard) : base(wizard)
        {
            // The host gives the image after the wizard is shown.
            wizard.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName != "ImagePath")
                    return;
                // The wizard's path changes after this page exists, so the page re-raises it.
                OnPropertyChanged(nameof(ImagePath));
                // Next depends on the path, so it is raised along with it.
                OnPropertyChanged(nameof(NextIsEnabled));
            };
        }

        public string ImagePath
        {
            get { return ((AdvancedMountWizard)Wizard).ImagePath; }
        }

        public ICommand BrowseCommand
        {
            get { return _browseCommand ?? (_browseCommand = new RelayCommand(Browse)); }
        }

        private void Browse()
        {
            // The dialog starts at the current image, and CheckFileExists means only an existing
            // file comes back.
            var dialog = new OpenFileDialog { Filter = EngineHelper.GetReadImageMask(), CheckFileExists = true, FileName = ImagePath ?? "" };
            // The flag is set for as long as the dialog is open.
            BaseApp.bFileDialogOpened = true;
            if (dialog.ShowDialog() == true)
                ((AdvancedMountWizard)Wizard).SetImagePath(dialog.FileName);
            BaseApp.bFileDialogOpened = false;
        }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // The base call still runs with the given flags; only the image check decides the
            // result.
            base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
            // An empty path, or one whose file is gone since it was chosen, keeps Next disabled.
            return !string.IsNullOrEmpty(ImagePath) && File.Exists(ImagePath);
        }
    }
}
