/*
 * Runs a dialog where a game's box art picture is picked from disk, previewed, and paired with an
 * image source choice and a fit mode. BrowseSource checks and decodes the chosen file, re-encodes
 * it into memory and puts the result in IconMedium. The two Create methods fill the option lists
 * and select one entry in each. Selecting an entry raises PropertyChanged on it, and the matching
 * handler copies that entry into CurrentImageSource or CurrentImagePosition. The position choice
 * sets the stored fit mode, but IcoMediumStretch only reports it while a picture is loaded, so the
 * setters that affect it raise its change notice too.
 */
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.ViewModel.Base;
using EngineLib;
using DTClient.ViewModel.ImageCatalog.Items;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DTClient.ViewModel.SecondaryWindows
{
    /// <summary>
    /// Dialog model for a game's box art: holds the picked picture, the image source (default or
    /// custom) and the fit mode.
    /// </summary>
    public class AddChangeGameSpaceBoxArtVM : NotifyPropertyChangedObject
    {
        /// <summary>
        /// Backing list for AvailableImageSources; its entries only appear once
        /// CreateAvailableImageSources runs.
        /// </summary>
        private ObservableCollection<ViewModelItemWithDescription<BoxArtImageSource>> _availableImageSources = new ObservableCollection<ViewModelItemWithDescription<BoxArtImageSource>>();

        #region Commands
        private RelayCommand _browseSource;
        public ICommand BrowseSourceCommand
        {
            // The command is built on first access and the same instance is returned after that,
            // so bindings always see one command object.
            get { return _browseSource ?? (_browseSource = new RelayCommand(BrowseSource, BrowseSourceCanExecute)); }
        }
        private void BrowseSource()
        {
            OpenFileDialog dlg = new OpenFileDialog();
            // Filter shows only .png and .jpg files.
            dlg.Filter = "*.png, *.jpg |*.png;*.jpg";
            // With CheckFileExists set, the dialog itself refuses names of files that do not
            // exist, so the code below only sees existing paths.
            dlg.CheckFileExists = true;
            try
            {
                // Any path error, including a null ImagePath, is ignored so the dialog simply
                // opens without a starting folder.
                FileInfo fi = new FileInfo(_imagePath);
                if (fi.Directory != null && fi.Directory.Exists)
                {
                    dlg.InitialDirectory = fi.Directory.FullName;
                }
            }
            catch (Exception)
            { }

            // ShowDialog returns a nullable bool, so comparing with true treats both cancel
            // (false) and no result (null) as no selection.
            if (dlg.ShowDialog() == true)
            {
                // Any failure from here on is swallowed. A file that cannot be decoded as an image
                // throws in the Bitmap constructor, before ImagePath is assigned, so neither
                // ImagePath nor the preview changes.
                try
                {
                    FileInfo fi = new FileInfo(dlg.FileName);
                    // Files over 1048576 bytes (1 MiB) are refused with a message, and ImagePath
                    // stays unchanged.
                    if (fi.Length > 1048576L)
                    {
                        DTMessageBox.Show(JalraLia.NET.Common.Localization.DTLocalization.GetString(9235), MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    using Bitmap bitmap = new Bitmap(dlg.FileName);
                    // ImagePath is set only after the file has decoded. A failure in the
                    // re-encoding below would leave the new path with the previous IconMedium
                    // picture.
                    ImagePath = dlg.FileName;
                    // A JPEG stays JPEG; anything else is re-encoded as PNG.
                    var format = System.Drawing.Imaging.ImageFormat.Png;
                    // The extension is lowercased before the comparison, so "photo.JPG" keeps JPEG
                    // while "photo.jpeg" or "photo.png" becomes PNG.
                    if (fi.Extension.ToLower() == ".jpg")
                    {
                        format = System.Drawing.Imaging.ImageFormat.Jpeg;
                    }
                    // The bitmap is re-encoded into memory, and Position is rewound to 0 so
                    // BitmapImage reads it from the start.
                    MemoryStream ms = new MemoryStream();
                    bitmap.Save(ms, format);
                    ms.Position = 0;
                    BitmapImage bImg = new BitmapImage();
                    bImg.BeginInit();
                    // BitmapImage accepts its source only between BeginInit and EndInit; EndInit
                    // is where the image is read from the stream.
                    bImg.StreamSource = ms;
                    bImg.EndInit();
                    // The IconMedium setter also announces IsIconPresent and IcoMediumStretch, so
                    // the preview and its fit mode refresh together.
                    IconMedium = bImg;
                }
                catch (Exception)
                {
                   
                }
            }
        }
        /// <summary>
        /// Always true, so the browse button is never disabled by this command.
        /// </summary>
        private bool BrowseSourceCanExecute()
        {
            return true;
        }
        #endregion

        #region Properties

        private string _imagePath;

        public string ImagePath
        {
            get { return _imagePath; }
            set
            {
                // The equality check avoids a change notice when the same path is assigned again;
                // the other setters here follow the same pattern.
                if (_imagePath == value) return;
                _imagePath = value;
                OnPropertyChanged(nameof(ImagePath));
            }
        }

        #region IsRenameMode
        private bool _isRenameMode;

        public bool IsRenameMode
        {
            get { return _isRenameMode; }
            set
            {
                if (_isRenameMode == value) return;
                _isRenameMode = value;
                OnPropertyChanged(nameof(IsRenameMode));
            }
        }

        #endregion

        #region Title
        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title == value) return;
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }
        #endregion

        #region Genre
        private string _genre;

        public string Genre
        {
            get { return _genre; }
            set
            {
                if (_genre == value) return;
                _genre = value;
                OnPropertyChanged(nameof(Genre));
            }
        }
        #endregion

        #region IcoMediumStretch
        private Stretch _icoMediumStretch;

        public Stretch IcoMediumStretch
        {
            get
            {
                // With no picture loaded, Stretch.None is reported no matter which fit mode is
                // stored.
                if (!IsIconPresent)
                    return Stretch.None;
                return _icoMediumStretch;
            }
            set
            {
                // The comparison uses the stored value, not the reported one. For example, with no
                // picture loaded the getter reports None while the stored mode may be Fill, and
                // assigning Fill raises nothing.
                if (value == _icoMediumStretch) return;
                _icoMediumStretch = value;
                OnPropertyChanged(nameof(IcoMediumStretch));
            }
        }
        #endregion

        #region IconMedium
        private ImageSource _iconMedium;

        public ImageSource IconMedium
        {
            get { return _iconMedium; }
            set
            {
                // The static object.Equals accepts null on either side, so clearing an already
                // empty picture raises no notices.
                if (Equals(_iconMedium, value)) return;
                _iconMedium = value;
                OnPropertyChanged(nameof(IconMedium));
                OnPropertyChanged(nameof(IsIconPresent));
                OnPropertyChanged(nameof(IcoMediumStretch));
            }
        }
        #endregion

        #region IsIconPresent
        public bool IsIconPresent
        {
            // This has no backing field; its change notice comes from the IconMedium setter.
            get { return IconMedium != null; }
        }
        #endregion

        public bool IsCustomBoxArt
        {
            // Reports false until a source entry has been selected, and false for the Default
            // option.
            get { return CurrentImageSource != null && CurrentImageSource.Value == BoxArtImageSource.typeCustom; }
        }

        #region AvailableImageSources
        public ObservableCollection<ViewModelItemWithDescription<BoxArtImageSource>> AvailableImageSources
        {
            get { return _availableImageSources; }
        }

        #endregion

        #region CurrentImageSource
        private ViewModelItemWithDescription<BoxArtImageSource> _currentImageSource;

        public ViewModelItemWithDescription<BoxArtImageSource> CurrentImageSource
        {
            get { return _currentImageSource; }
            set
            {
                if (_currentImageSource == value) return;
                _currentImageSource = value;
                OnPropertyChanged(nameof(CurrentImageSource));
                OnPropertyChanged(nameof(IsCustomBoxArt));
                // IcoMediumStretch is raised here as well so the bound fit mode refreshes along
                // with the selected source.
                OnPropertyChanged(nameof(IcoMediumStretch));
            }
        }
        #endregion

        #region AvailableImageSources
        /// <summary>
        /// Backing list for AvailableImagePositons, filled by CreateAvailableImagePositions; the
        /// name is used as spelled by bindings to the property below.
        /// </summary>
        private ObservableCollection<ViewModelItemWithDescription<BoxArtImagePosition>> _availableImagePositons = new ObservableCollection<ViewModelItemWithDescription<BoxArtImagePosition>>();
        public ObservableCollection<ViewModelItemWithDescription<BoxArtImagePosition>> AvailableImagePositons
        {
            get { return _availableImagePositons; }
        }

        #endregion

        #region CurrentImagePosition
        private ViewModelItemWithDescription<BoxArtImagePosition> _currentImagePosition;

        public ViewModelItemWithDescription<BoxArtImagePosition> CurrentImagePosition
        {
            get { return _currentImagePosition; }
            set
            {
                if (_currentImagePosition == value) return;
                _currentImagePosition = value;
                // Fit mode is derived from the chosen position; a null assignment would throw
                // here.
                IcoMediumStretch = ICItem.GetStretchByPosition(_currentImagePosition.Value);
                // The position notice is raised after IcoMediumStretch has been updated, so
                // listeners see the new fit mode when they react to the position change.
                OnPropertyChanged(nameof(CurrentImagePosition));
            }
        }
        #endregion

        #endregion

        /// <summary>
        /// Nothing is set up here: both option lists are empty and nothing is selected until the
        /// Create methods are called.
        /// </summary>
        public AddChangeGameSpaceBoxArtVM()
        {
        }

        /// <summary>
        /// Example: with source = typeCustom, the second entry matches and is marked selected, and
        /// its handler sets CurrentImageSource to it. A value that matches no entry falls back to
        /// the first entry, Default.
        /// </summary>
        public void CreateAvailableImageSources(BoxArtImageSource source)
        {
            // The field is initialized at declaration, so this only matters if it was set to null
            // elsewhere. The same collection instance is reused, so existing bindings keep working
            // after the rebuild.
            if (_availableImageSources == null)
                _availableImageSources = new ObservableCollection<ViewModelItemWithDescription<BoxArtImageSource>>();

            _availableImageSources.Clear();
            // The list is rebuilt each time as Default then Custom; selecting an item later sets
            // CurrentImageSource through OnImageSourceOptionPropertyChanged.
            _availableImageSources.Add(new ViewModelItemWithDescription<BoxArtImageSource>(4174, 0, BoxArtImageSource.typeDefault));
            _availableImageSources.Add(new ViewModelItemWithDescription<BoxArtImageSource>(10520, 0, BoxArtImageSource.typeCustom));

            // Handlers are attached before the selection below so that setting IsSelected updates
            // CurrentImageSource.
            foreach (var s in _availableImageSources)
                s.PropertyChanged += OnImageSourceOptionPropertyChanged;

            OnPropertyChanged(nameof(AvailableImageSources));
            (_availableImageSources.FirstOrDefault(baType => baType.Value == source) ?? _availableImageSources.ElementAt(0)).IsSelected = true;
        }

        /// <summary>
        /// Example: with pos = posStretch, the second entry is selected. Its handler assigns
        /// CurrentImagePosition, and that setter maps the position to a Stretch through
        /// ICItem.GetStretchByPosition and stores it in IcoMediumStretch.
        /// </summary>
        public void CreateAvailableImagePositions(BoxArtImagePosition pos)
        {
            if (_availableImagePositons == null)
                _availableImagePositons = new ObservableCollection<ViewModelItemWithDescription<BoxArtImagePosition>>();

            _availableImagePositons.Clear();
            _availableImagePositons.Add(new ViewModelItemWithDescription<BoxArtImagePosition>(9232, 0, BoxArtImagePosition.posFit));
            _availableImagePositons.Add(new ViewModelItemWithDescription<BoxArtImagePosition>(9233, 0, BoxArtImagePosition.posStretch));

            // As with the source list, handlers are attached before the selection at the end, so
            // the initial selection reaches CurrentImagePosition.
            foreach (var s in _availableImagePositons)
                s.PropertyChanged += OnImagePositionOptionPropertyChanged;

            OnPropertyChanged(nameof(AvailableImagePositons));
            (_availableImagePositons.FirstOrDefault(baType => baType.Value == pos) ?? _availableImagePositons.ElementAt(0)).IsSelected = true;
        }

        #region Comparer
        /// <summary>
        /// The handler runs on any property change of an entry, not only IsSelected. A change on an
        /// entry that is already current reassigns the same value, and the setter then ignores it.
        /// </summary>
        private void OnImageSourceOptionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var type = sender as ViewModelItemWithDescription<BoxArtImageSource>;
            // Only a change that leaves an option selected updates the current value; deselecting
            // an option is ignored.
            if (type != null && type.IsSelected)
            {
                CurrentImageSource = type;
            }
        }

        /// <summary>
        /// This mirrors the source handler. Because CurrentImagePosition is only assigned a
        /// selected, non-null entry here, its setter never reaches the null case through this path.
        /// </summary>
        private void OnImagePositionOptionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var type = sender as ViewModelItemWithDescription<BoxArtImagePosition>;
            if (type != null && type.IsSelected)
            {
                CurrentImagePosition = type;
            }
        }

        #endregion
    }
}
