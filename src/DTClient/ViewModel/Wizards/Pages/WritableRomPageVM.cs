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
    /// The writable image wizard's page: the file to create (Browse starts in the custom folder for
    /// writable images when custom folders are on), its name in the catalog and whether it is
    /// added there. Next needs a file name.
    /// </summary>
    public class WritableRomPageVM : DTWizardPageBaseVM
    {
        private RelayCommand _browseCommand;

        public WritableRomPageVM(WritebleROMWizard wizard) : base(wizard)
        {
            wizard.WritableRomVM.PropertyChanged += (s, e) => OnPropertyChanged(nameof(NextIsEnabled));
        }

        public WritableRomVM Rom
        {
            get { return ((WritebleROMWizard)Wizard).WritableRomVM; }
        }

        public ICommand BrowseCommand
        {
            get { return _browseCommand ?? (_browseCommand = new RelayCommand(Browse)); }
        }

        private void Browse()
        {
            var dialog = new SaveFileDialog { Filter = "Disc images (*.iso)|*.iso|All files (*.*)|*.*", FileName = Rom.ImagePath ?? "" };
            if (string.IsNullOrEmpty(Rom.ImagePath) && Settings.IsCustomFoldersChecked && Directory.Exists(Settings.VirtualBurnerCustomFolder))
                dialog.InitialDirectory = Settings.VirtualBurnerCustomFolder;
            BaseApp.bFileDialogOpened = true;
            if (dialog.ShowDialog() == true)
            {
                Rom.ImagePath = dialog.FileName;
                // A chosen file names the image while it has no name.
                if (string.IsNullOrEmpty(Rom.ImageNameInIC))
                    Rom.ImageNameInIC = Path.GetFileNameWithoutExtension(dialog.FileName);
            }
            BaseApp.bFileDialogOpened = false;
        }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            base.CanMoveToNextPage(resetErrorState, notifyLinkedModel);
            return !string.IsNullOrWhiteSpace(Rom.ImagePath);
        }
    }
}
