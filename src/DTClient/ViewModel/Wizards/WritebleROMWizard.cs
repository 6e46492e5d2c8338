using System;
using System.IO;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.MainWindow;
using DTClient.ViewModel.ImageCatalog;

namespace DTClient.ViewModel.Wizards
{
    /// <summary>
    /// The wizard that creates a writable virtual disc image; its choices are in WritableRomVM.
    /// Next creates the (blank) image file and raises OnWritableRomCreationFinished, whose handler
    /// in the wizard host adds the image to the catalog; a wizard thrown away before that raises it
    /// as cancelled.
    /// </summary>
    public class WritebleROMWizard : DTWizardBase
    {
        private bool _finished;

        public WritebleROMWizard(ProjectType wizardType) : base(wizardType)
        {
            WritableRomVM = new WritableRomVM();
        }

        public WritableRomVM WritableRomVM { get; private set; }

        protected override bool OnNext(WizardPageViewAndModel page)
        {
            int result = CreateImageFile(WritableRomVM.ImagePath);
            _finished = result == 0;
            EventAggregator.FireWritableRomCreationFinished(this, false, result);
            if (result != 0)
            {
                page.Model.ErrorText.TranslationId = 4180;
                return false;
            }
            if (!WritableRomVM.ShouldAddImageToIC)
                return true;
            // The host added the image to the engine's catalog: the catalog reads it again and is
            // shown, which closes this wizard.
            var catalog = CatalogListViewModel.Instance;
            catalog.imageCatalogVM.ItemsModel.Refresh();
            catalog.UpdateICListViewModels();
            DTLiteUltraMainWindowVM.Instance.ShowImageCatalog();
            return false;
        }

        /// <summary>
        /// 0 when the file is created (an existing file is overwritten), else the error's HRESULT.
        /// </summary>
        private static int CreateImageFile(string path)
        {
            try
            {
                File.Create(path).Dispose();
                return 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return e.HResult;
            }
        }

        public override void Destroy()
        {
            if (!_finished)
            {
                _finished = true;
                EventAggregator.FireWritableRomCreationFinished(this, true, -1);
            }
            base.Destroy();
        }
    }

    /// <summary>
    /// The writable image's file, the name it gets in the image catalog and whether it is added
    /// there once created.
    /// </summary>
    public class WritableRomVM : NotifyPropertyChangedObject
    {
        private string _imagePath;
        private string _imageNameInIC;
        private bool _shouldAddImageToIC = true;

        public string ImagePath
        {
            get { return _imagePath; }
            set { _imagePath = value; OnPropertyChanged(); }
        }

        public string ImageNameInIC
        {
            get { return _imageNameInIC; }
            set { _imageNameInIC = value; OnPropertyChanged(); }
        }

        public bool ShouldAddImageToIC
        {
            get { return _shouldAddImageToIC; }
            set { _shouldAddImageToIC = value; OnPropertyChanged(); }
        }
    }
}
