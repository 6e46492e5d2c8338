/*
 * Backs a preferences page where the user enables custom folders and picks a path for each of four
 * folder kinds. SetInitialValues copies the stored settings into the bound properties and into a
 * private snapshot. The user then edits paths by typing or through BrowseFolderCommand, whose
 * handler writes back through the same property setters. IsAnyOptionChanged compares the
 * properties with the snapshot. Apply writes the switch and all four paths to the registry under
 * Config\CustomFolders.
 */
using System;
using System.Windows;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

namespace DTClient.ViewModel.Wizards.Pages
{
    internal sealed class DefaultImageSavePathPageVM : Preferences.PreferencesPageBase
    {
        #region Data members
        /// <summary>
        /// Snapshot of the values loaded by SetInitialValues. IsAnyOptionChanged compares the live
        /// properties against these fields, and nothing else in this class writes them.
        /// </summary>
        private bool _isCustomFoldersCheckedOld;
        private string _imagesPathOld;
        private string _vhdPathOld;
        private string _tcPathOld;
        private string _virtualBurnerPathOld;
        /// <summary>
        /// Cached command, created on the first read of BrowseFolderCommand.
        /// </summary>
        private RelayCommand<DotNetCommon.BaseApp.CustomFolder> _browseFolder;
        #endregion

        #region Constructors

        public DefaultImageSavePathPageVM(DotNetCommon.ViewModel.Wizards.Base.DTWizardBase wizard) : base(wizard)
        { }
        #endregion

        #region Committed settings
        /// <summary>
        /// Live values bound to the view. They start equal to the snapshot and drift away from it
        /// as the user edits.
        /// </summary>
        private bool _isCustomFoldersChecked;
        private string _imagesPath;
        private string _vhdPath;
        private string _tcPath;
        private string _virtualBurnerPath;
        #endregion

        #region Properties
        public bool IsCustomFoldersChecked
        {
            get
            {
                return _isCustomFoldersChecked;
            }
            set
            {
                // An equal value returns early, so assigning the current value raises no
                // notifications.
                if (_isCustomFoldersChecked == value) 
                    return;

                _isCustomFoldersChecked = value;

                OnPropertyChanged("IsCustomFoldersChecked");
                // NextIsEnabled is raised on every real edit, as in each setter here, so the
                // wizard re-checks whether it can move on.
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public string ImagesPath
        {
            get
            {
                return _imagesPath;
            }
            set
            {
                if (_imagesPath == value) 
                    return;

                _imagesPath = value;

                OnPropertyChanged("ImagesPath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public string VHDPath
        {
            get
            {
                return _vhdPath;
            }
            set
            {
                if (_vhdPath == value) 
                    return;

                _vhdPath = value;

                OnPropertyChanged("VHDPath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public string TCPath
        {
            get
            {
                return _tcPath;
            }
            set
            {
                if (_tcPath == value) 
                    return;

                _tcPath = value;

                OnPropertyChanged("TCPath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public string VirtualBurnerPath
        {
            get
            {
                return _virtualBurnerPath;
            }
            set
            {
                if (_virtualBurnerPath == value) 
                    return;

                _virtualBurnerPath = value;

                OnPropertyChanged("VirtualBurnerPath");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public ICommand BrowseFolderCommand
        {
            get
            {
                // Created once and then reused, so every binding gets the same command instance.
                return _browseFolder ?? (_browseFolder =
                    new RelayCommand<DotNetCommon.BaseApp.CustomFolder>(BrowseFolder));
            }
        }
        #endregion DataBinding

        /// <summary>
        /// Opens the dialog on the current path of the chosen folder kind. Cancelling leaves every
        /// property untouched. A chosen path goes through the matching property setter, so the view
        /// and IsAnyOptionChanged see it the same way as a typed edit.
        /// </summary>
        private void BrowseFolder(DotNetCommon.BaseApp.CustomFolder folder)
        {
            using System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();

            switch (folder)
            {
                case DotNetCommon.BaseApp.CustomFolder.Images:
                    fbd.SelectedPath = ImagesPath;
                    break;
                case DotNetCommon.BaseApp.CustomFolder.VHD:
                    fbd.SelectedPath = VHDPath;
                    break;
                case DotNetCommon.BaseApp.CustomFolder.TC:
                    fbd.SelectedPath = TCPath;
                    break;
                case DotNetCommon.BaseApp.CustomFolder.VirtualBurner:
                    fbd.SelectedPath = VirtualBurnerPath;
                    break;

                // A value outside the four handled kinds throws before any dialog is shown.
                default:
                    throw new ArgumentOutOfRangeException("folder", folder, null);
            }

            // Any result other than OK, such as Cancel or closing the dialog, keeps the existing
            // path.
            if (fbd.ShowDialog() != System.Windows.Forms.DialogResult.OK) return;
            string fullPath = null;
            try
            {
                fullPath = fbd.SelectedPath;
            }
            catch (Exception)
            {
                // If reading the selection throws, a localized error is shown and no path is
                // changed.
                DTMessageBox.Show(DTLocalization.GetString(6280), MessageBoxButton.OK, MessageBoxImage.Error,
                    null, false, MessageBoxResult.None);
                return;
            }
            

            // Mirrors the first switch. An unknown kind has already thrown there, so this default
            // branch is not reached through it.
            switch (folder)
            {
                case DotNetCommon.BaseApp.CustomFolder.Images:
                    ImagesPath = fullPath;
                    break;
                case DotNetCommon.BaseApp.CustomFolder.VHD:
                    VHDPath = fullPath;
                    break;
                case DotNetCommon.BaseApp.CustomFolder.TC:
                    TCPath = fullPath;
                    break;
                case DotNetCommon.BaseApp.CustomFolder.VirtualBurner:
                    VirtualBurnerPath = fullPath;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("folder", folder, null);
            }
        }

        #region IPageVM members
        public override Visibility PreviousButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility MainWindowButtonVisibility
        {
            get { return Visibility.Collapsed; }
        }

        /// <summary>
        /// Each chained assignment fills the snapshot and the bound property with the same stored
        /// value, so the page starts with no pending change.
        /// </summary>
        public override void SetInitialValues()
        {
            base.SetInitialValues();

            IsCustomFoldersChecked = _isCustomFoldersCheckedOld = DotNetCommon.Utils.Settings.IsCustomFoldersChecked;
            ImagesPath = _imagesPathOld = DotNetCommon.Utils.Settings.ImagesCustomFolder;
            VHDPath = _vhdPathOld = DotNetCommon.Utils.Settings.VHDCustomFolder;
            TCPath = _tcPathOld = DotNetCommon.Utils.Settings.TCCustomFolder;
            VirtualBurnerPath = _virtualBurnerPathOld = DotNetCommon.Utils.Settings.VirtualBurnerCustomFolder;
        }

        public override bool IsAnyOptionChanged()
        {
            // The switch itself always counts as a change. Path edits count only while custom
            // folders are enabled. Trailing backslashes are trimmed before comparing, so
            // "D:\Images\" and "D:\Images" are equal. With the switch off and unchanged, an edited
            // path alone gives false.
            return IsCustomFoldersChecked != _isCustomFoldersCheckedOld ||
                   (IsCustomFoldersChecked && ImagesPath.TrimEnd('\\') != _imagesPathOld.TrimEnd('\\')) ||
                   (IsCustomFoldersChecked && VHDPath.TrimEnd('\\') != _vhdPathOld.TrimEnd('\\')) ||
                   (IsCustomFoldersChecked && TCPath.TrimEnd('\\') != _tcPathOld.TrimEnd('\\')) ||
                   (IsCustomFoldersChecked && VirtualBurnerPath.TrimEnd('\\') != _virtualBurnerPathOld.TrimEnd('\\'));
        }

        public override bool Apply()
        {
           // Writes all five values whether or not they changed, so paths stay stored even while
           // the switch is off. The method always reports success.
           JalraLia.NET.Common.Utils.RegistryHelper.SetValue("Config\\CustomFolders",  "CustomFoldersEnabled", this.IsCustomFoldersChecked);
           JalraLia.NET.Common.Utils.RegistryHelper.SetString("Config\\CustomFolders",  "Images", ImagesPath);
           JalraLia.NET.Common.Utils.RegistryHelper.SetString("Config\\CustomFolders",  "VHD", VHDPath);
           JalraLia.NET.Common.Utils.RegistryHelper.SetString("Config\\CustomFolders",  "TC", TCPath);
            JalraLia.NET.Common.Utils.RegistryHelper.SetString("Config\\CustomFolders", "VirtualBurner", VirtualBurnerPath);
            return true;
        }

        #endregion IPageVM members
    }
}
