/*
 * View model for a wizard page where the user chooses folders to scan and which image file
 * extensions to include. The folder list is created on first access, and its changes raise
 * notifications for the dependent system-folder and Next state. Extension checkboxes come from an
 * IntegrationPageVM; archive types start unchecked, and any change to an extension refreshes the
 * select-all state and label. The two include options are saved to static fields and restored
 * after Clear has reset folders and extensions to their defaults.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using UacHelper.SharedClasses;
using EngineLib;
using System.Windows.Forms;

namespace DTClient.ViewModel.Wizards.Pages
{
    public class ScanThisPCVM : DTWizardPageBaseVM
    {
        private RelayCommand _resetToDefaults;
        #region Commands
        public ICommand ResetToDefaultsCommand
        {
            get
            {
                // Created on first access and then reused.
                return _resetToDefaults ?? (_resetToDefaults = new RelayCommand(ResetToDefaults, ResetToDefaultsCanExecute));
            }
        }
        private void ResetToDefaults()
        {
            // Resets only the folder list, and only on Yes; extension checks are left as they are.
            if (DTMessageBox.Show(DTLocalization.GetString(6163), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                ScanFoldersCollection.ResetToDefault();
            }
        }
        private bool ResetToDefaultsCanExecute()
        {
            return true;
        }
        #endregion

        #region Observable Properties

        #region IsIncludeSysFolders

        /// <summary>
        /// Static, so the value is shared by every instance: one instance's SaveFieldStates feeds
        /// another's LoadFieldStates.
        /// </summary>
        private static bool saved_IsIncludeSysFolders;
        private bool _isIncludeSysFolders;
        /// <summary>
        /// Gets or sets the saved IsIncludeSysFolders, for so called FastReset operation
        /// </summary>
        /// <value>The saved IsIncludeSysFolders.</value>

        public bool IsIncludeSysFolders
        {
            // A stored true reads as false while no logical or system folder is in the list. The
            // setter compares against the raw field rather than this getter.
            get { return _isIncludeSysFolders && IsIncludeSysFoldersEnabled; }
            set
            {
                if (_isIncludeSysFolders == value) return;

                _isIncludeSysFolders = value;
                OnPropertyChanged("IsIncludeSysFolders");
            }
        }
        public bool IsIncludeSysFoldersEnabled
        {
            // Recomputed on every read; the folder collection's change handler raises the
            // notification for it.
            get { return ScanFoldersCollection.Any(folder => folder.IsLogical || folder.IsSystem); }
        }

        #endregion

        #region IsIncludeSubFolders
        private static bool saved_IsIncludeSubFolders;
        private bool _isIncludeSubFolders;
        /// <summary>
        /// Gets or sets the saved IsIncludeSubFolders, for so called FastReset operation
        /// </summary>
        /// <value>The saved IsIncludeSubFolders.</value>
        public bool IsIncludeSubFolders
        {
            get { return _isIncludeSubFolders; }
            set
            {
                if (_isIncludeSubFolders == value) return;
                _isIncludeSubFolders = value;
                OnPropertyChanged("IsIncludeSubFolders");
            }
        }

        #endregion

        #region Extensions
        private IntegrationPageVM _extensionPage;

        public IntegrationPageVM ExtensionPage
        {
            get { return _extensionPage; }
            set
            {
                if (_extensionPage == value)
                    return;
                _extensionPage = value;
                OnPropertyChanged(nameof(ExtensionPage));
            }
        }

        #endregion

        #endregion // Observable Properties

        #region AddCommand

        private RelayCommand _add;
        public ICommand AddCommand
        {
            get { return _add ?? (_add = new RelayCommand(Add)); }
        }
        private void Add()
        {
            AddItem();
        }

        #endregion

        #region SelectUnselectAllCommand

        private RelayCommand _selectUnselectAllCommand;
        public ICommand SelectUnselectAllCommand
        {
            get { return _selectUnselectAllCommand ?? (_selectUnselectAllCommand = new RelayCommand(SelectUnselectAll)); }
        }
        /// <summary>
        /// Toggles as a group: if every extension is checked, all become unchecked; otherwise all
        /// become checked. For example, with 3 of 5 checked, all 5 end up checked.
        /// </summary>
        private void SelectUnselectAll()
        {
            var allAreSelected = IsAllExtensionsChecked;
            foreach (var extension in ExtensionPage.ImageExtensions)
            {
                extension.Checked = !allAreSelected;
            }
            OnExtChanged();
            OnPropertyChanged(nameof(IsAllExtensionsChecked));
        }

        #endregion

        #region CheckAllLocalizable
        private Localizable _checkAllLocalizable;

        public Localizable CheckAllLocalizable
        {
            get
            {
                return _checkAllLocalizable;
            }
        }

        public bool IsAllExtensionsChecked
        {
            get
            {
                // Returns true for an empty extension list.
                foreach (var extension in ExtensionPage.ImageExtensions)
                {
                    if (!extension.Checked)
                        return false;
                }
                return true;
            }
        }
        #endregion

        public ScanThisPCVM(DTWizardBase wizard) : base(wizard)
        {
            // Set through the field, so no change notification is raised during construction.
            _isIncludeSubFolders = true;
            ExtensionPage = new IntegrationPageVM(null);

            _checkAllLocalizable = new Localizable();
            // ZIP, WIM, 7Z, 7Z001 and RAR start unchecked; every other file type starts checked.
            // Clear applies the same rule.
            foreach (var extension in ExtensionPage.ImageExtensions)
            {
                if (extension.FileType == SupportedFileType.sftZIP ||
                    extension.FileType == SupportedFileType.sftWIM ||
                    extension.FileType == SupportedFileType.sft7Z ||
                    extension.FileType == SupportedFileType.sft7Z001 ||
                    extension.FileType == SupportedFileType.sftRAR)
                {
                    extension.Checked = false;
                }
                else
                {
                    extension.Checked = true;
                }
                // Any property change on an extension refreshes the select-all state, the label
                // and Next.
                extension.PropertyChanged += (s, e) =>
                {
                    OnExtChanged();
                };
            }
            OnExtChanged();
            OnPropertyChanged("CheckAllLocalizable");
        }

        public override void SetInitialValues()
        {
            base.SetInitialValues();
            // Resets both options before Clear restores the default folders and extension checks.
            IsIncludeSubFolders = true;
            IsIncludeSysFolders = false;

            Clear();
            OnExtChanged();
        }

        public override void SaveFieldStates()
        {
            base.SaveFieldStates();

            saved_IsIncludeSubFolders = IsIncludeSubFolders;
            // Saves the getter's result, which is already false when no logical or system folder
            // is present.
            saved_IsIncludeSysFolders = IsIncludeSysFolders;
        }
        protected override void LoadFieldStates()
        {
            base.LoadFieldStates();

            // Clear runs first, so folders and extension checks go back to their defaults and are
            // not restored. Only the two flags are set afterwards.
            Clear();

            IsIncludeSubFolders = saved_IsIncludeSubFolders;
            IsIncludeSysFolders = saved_IsIncludeSysFolders;
        }

        /// <summary>
        /// Raises notifications, then chooses the select-all label: 5085 when any extension is
        /// unchecked, 5086 when all are checked, including when the list is empty.
        /// </summary>
        public void OnExtChanged()
        {
            OnPropertyChanged(nameof(IsAllExtensionsChecked));
            OnPropertyChanged("NextIsEnabled");
            var allAreChecked = true;
            foreach (var extension in ExtensionPage.ImageExtensions)
            {
                if (!extension.Checked)
                {
                    allAreChecked = false;
                    break;
                }
            }
            if (!allAreChecked)
            {
                _checkAllLocalizable.TranslationId = 5085;
            }
            else
            {
                _checkAllLocalizable.TranslationId = 5086;
            }

            OnPropertyChanged("CheckAllLocalizable");
        }

        /// <summary>
        /// Does not call the base check, and the parameters are unused. Next needs at least one
        /// folder and at least one checked extension.
        /// </summary>
        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            if (ScanFoldersCollection.Count == 0)
                return false;
            if (!ExtensionPage.IsAtLeastOneChecked())
                return false;
            return true;
        }

        public void Clear()
        {
            ScanFoldersCollection.ResetToDefault();
            foreach (var extension in ExtensionPage.ImageExtensions)
            {
                if (extension.FileType == SupportedFileType.sftZIP ||
                    extension.FileType == SupportedFileType.sftWIM ||
                    extension.FileType == SupportedFileType.sft7Z ||
                    extension.FileType == SupportedFileType.sft7Z001 ||
                    extension.FileType == SupportedFileType.sftRAR)
                {
                    extension.Checked = false;
                }
                else
                {
                    extension.Checked = true;
                }
            }
            OnPropertyChanged("NextIsEnabled");
        }

        public bool IsAnyItemSelected
        {
            get { return SelectedItems != null && SelectedItems.Any(); }
        }

        public List<ScanFolder> SelectedItems
        {
            get;
            private set;
        }

        /// <summary>
        /// Replaces SelectedItems with a new list. The old list is cleared first, which also
        /// empties it for anyone still holding it. Items that are not ScanFolder are added as null.
        /// </summary>
        public void Select(IList _selectedItems)
        {
            if (SelectedItems != null)
                SelectedItems.Clear();
            SelectedItems = new List<ScanFolder>();

            foreach (object item in _selectedItems)
                SelectedItems.Add(item as ScanFolder);

            OnPropertyChanged("IsDeleteItemVisible");
        }

        public void AddItem()
        {
            // The dialog's result is not checked; a cancelled dialog is handled by the empty-path
            // check below.
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.ShowNewFolderButton = false;
            // The flag is set only for as long as the dialog is open.
            BaseApp.bFileDialogOpened = true;
            dialog.ShowDialog();
            BaseApp.bFileDialogOpened = false;
            try
            {
                string folderPath = dialog.SelectedPath;
                if (string.IsNullOrEmpty(folderPath))
                {
                    // Returning here also skips the NextIsEnabled notification at the end.
                    return;
                }
                ScanFolder newFolder = new ScanFolder(folderPath, false);
                // Duplicates are detected through ScanFolderList.Contains, so what counts as the
                // same folder depends on ScanFolder equality.
                if (!ScanFoldersCollection.Contains(newFolder))
                {
                    ScanFoldersCollection.Add(newFolder);
                }
            }
            catch (Exception)
            {
                DTMessageBox.Show(DTLocalization.GetString(6280), MessageBoxButton.OK, MessageBoxImage.Error);
            }
            OnPropertyChanged("NextIsEnabled");
        }

        public bool DeleteItem()
        {
            if (SelectedItems == null || SelectedItems.Count == 0)
                return false;
            // The selection is copied before the message box, so removal walks a snapshot even if
            // the selection changes meanwhile.
            List<ScanFolder> _selectedItems = new List<ScanFolder>();
            _selectedItems.AddRange(SelectedItems);
            if (DTMessageBox.Show(DTLocalization.GetString(526), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                foreach (ScanFolder item in _selectedItems)
                {
                    ScanFoldersCollection.Remove(item);
                    OnPropertyChanged("NextIsEnabled");
                }
                // Returns true on Yes even if some selected folders were not in the collection.
                return true;
            }
            return false;
        }

        public bool IsDeleteItemVisible
        {
            get
            {
                // Requires both a non-empty folder list and a non-empty selection. Select raises
                // this property's notification; folder list changes do not.
                return ScanFoldersCollection != null &&
                    ScanFoldersCollection.Count > 0 &&
                    SelectedItems != null &&
                    SelectedItems.Count > 0;
            }
        }

        #region ScanFoldersCollection

        private ScanFolderList _scanFoldersCollection;
        public ScanFolderList ScanFoldersCollection
        {
            get
            {
                // Created and hooked on first access, so every later add, remove or reset makes
                // the view re-read the sys-folder option, its enabled state and Next.
                if (_scanFoldersCollection == null)
                {
                    _scanFoldersCollection = new ScanFolderList();
                    _scanFoldersCollection.CollectionChanged += (s, e) =>
                    {
                        OnPropertyChanged("IsIncludeSysFolders");
                        OnPropertyChanged("IsIncludeSysFoldersEnabled");
                        OnPropertyChanged("NextIsEnabled");
                    };
                }
                return _scanFoldersCollection;
            }
        }

        #endregion

        public override void SetNextButtonText()
        {
            // The Next and Previous captions are set by fixed translation ids.
            _nextButtonText.TranslationId = 8998;
        }
        protected override void SetPreviousButtonText()
        {
            _previousButtonText.TranslationId = 8458;
        }
    }
}
