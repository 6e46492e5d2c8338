using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DotNetCommon.Utils;
using DTClient.ViewModel.ImageCatalog.Items;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

namespace DTClient.ViewModel.ImageCatalog.Base
{
    /// <summary>
    /// The image catalog's list: the catalog root read from the engine, the folder the pane is
    /// opened on, the items selected in it and the commands on them. A filtered list
    /// (ListViewModelType other than MT_None) follows the unfiltered one through
    /// UpdateICListViewModel.
    /// </summary>
    public class ICBaseListViewModel : ListViewModel
    {
        public enum ICListViewModelFilterType
        {
            MT_None,
            MT_HDD,
            MT_Audio,
            MT_TrueCrypt,
            MT_VirtualBurner
        }

        private RelayCommand _renameCommand;
        private RelayCommand _removeOrphanedImagesCommand;
        private RelayCommand _backToParentCommand;
        private RelayCommand _removeCommand;
        private RelayCommand _locateImageFileCommand;
        private RelayCommand _changeBoxArtCommand;

        public ICBaseListViewModel(ICListViewModelFilterType type)
        {
            ListViewModelType = type;
            SelectedItems = new ObservableCollection<ICBaseItem>();
            SelectedItems.CollectionChanged += OnSelectionChanged;
            ItemsModel = ICItem.CreateRoot();
        }

        public ICListViewModelFilterType ListViewModelType { get; private set; }

        /// <summary>
        /// The items selected in the list pane; the list view keeps it in step with its selection.
        /// </summary>
        public ObservableCollection<ICBaseItem> SelectedItems { get; private set; }

        /// <summary>
        /// The item selected last, or null.
        /// </summary>
        public ICBaseItem CurrentItem
        {
            get { return SelectedItems.LastOrDefault(); }
        }

        public bool SingleSelected
        {
            get { return SelectedItems.Count == 1; }
        }

        public bool MultipleSelected
        {
            get { return SelectedItems.Count > 1; }
        }

        /// <summary>
        /// The current item is an image, not a folder.
        /// </summary>
        public bool IsImage
        {
            get { return CurrentItem != null && !CurrentItem.IsTreeItem; }
        }

        /// <summary>
        /// The current item's file is missing.
        /// </summary>
        public bool IsCurrentItemOrphaned
        {
            get { return CurrentItem is ICItem && ((ICItem)CurrentItem).IsOrphaned; }
        }

        public bool IsHDD
        {
            get { return IsImage && EngineHelper.IsHDD(CurrentItem.ImagePath); }
        }

        public bool IsTC
        {
            get { return IsImage && HasExtension(".tc", ".hc"); }
        }

        public bool IsZIP
        {
            get { return IsImage && HasExtension(".zip"); }
        }

        public bool IsISCSI
        {
            get { return CurrentItem != null && CurrentItem.itemType == ItemType.ISCSI; }
        }

        private bool HasExtension(params string[] extensions)
        {
            string ext = Path.GetExtension(CurrentItem.ImagePath ?? "");
            return extensions.Any(e => string.Equals(e, ext, StringComparison.OrdinalIgnoreCase));
        }

        #region Commands
        public ICommand RenameCommand
        {
            get { return _renameCommand ?? (_renameCommand = new RelayCommand(Rename, CanExecuteRenameCommand)); }
        }

        protected virtual bool CanExecuteRenameCommand()
        {
            return SingleSelected && !IsCurrentItemOrphaned;
        }

        /// <summary>
        /// Starts editing the name in place; the item writes the new name to the catalog.
        /// </summary>
        private void Rename()
        {
            CurrentItem.IsEditingInTree = true;
        }

        public ICommand RemoveOrphanedImagesCommand
        {
            get { return _removeOrphanedImagesCommand ?? (_removeOrphanedImagesCommand = new RelayCommand(RemoveOrphanedImages)); }
        }

        /// <summary>
        /// Removes the entries whose files are missing from the folder the pane is opened on.
        /// </summary>
        private void RemoveOrphanedImages()
        {
            var folder = (ParentItemsModel ?? ItemsModel) as ICBaseItem;
            if (folder != null)
            {
                DeSelectAll();
                folder.RemoveOrphaned();
            }
        }

        public ICommand BackToParentCommand
        {
            get { return _backToParentCommand ?? (_backToParentCommand = new RelayCommand(BackToParent, CanBackToParent)); }
        }

        private bool CanBackToParent()
        {
            return ParentItemsModel != null && ParentItemsModel.Parent != null;
        }

        /// <summary>
        /// The catalog root is selected through this list, as in the tree.
        /// </summary>
        private void BackToParent()
        {
            if (ParentItemsModel.Parent.IsRoot)
                IsSelectedInTree = true;
            else
                ParentItemsModel.Parent.IsSelectedInTree = true;
        }

        public ICommand RemoveCommand
        {
            get { return _removeCommand ?? (_removeCommand = new RelayCommand(Remove, () => SelectedItems.Count > 0)); }
        }

        /// <summary>
        /// Removes the selected entries from the catalog after asking.
        /// </summary>
        private void Remove()
        {
            if (DTMessageBox.Show(DTLocalization.GetString(526), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            var items = SelectedItems.ToList();
            DeSelectAll();
            foreach (var item in items)
                item.Remove();
        }

        public ICommand LocateImageFileCommand
        {
            get { return _locateImageFileCommand ?? (_locateImageFileCommand = new RelayCommand(() => CurrentItem.LocateImageFile(), () => SingleSelected && IsImage)); }
        }

        public ICommand ChangeBoxArtCommand
        {
            get { return _changeBoxArtCommand ?? (_changeBoxArtCommand = new RelayCommand(() => ((ICItem)CurrentItem).ChangeBoxArt(), () => SingleSelected && IsImage && !IsCurrentItemOrphaned)); }
        }

        protected bool CanMountImage()
        {
            return SingleSelected && IsImage && !IsCurrentItemOrphaned;
        }

        /// <summary>
        /// A SCSI mount is for disc images; hard disk images have their own mount.
        /// </summary>
        protected bool CanMountSCSIImage(string s)
        {
            return CanMountImage() && !IsHDD;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Goes over a copy: the list view takes each deselected item out of SelectedItems at once.
        /// </summary>
        public void DeSelectAll()
        {
            foreach (var item in SelectedItems.ToList())
                item.IsSelectedInList = false;
            SelectedItems.Clear();
        }

        public override void UpdateListView(ItemModel item)
        {
            DeSelectAll();
            base.UpdateListView(item);
            _backToParentCommand?.FireCanExecuteChanged();
        }

        /// <summary>
        /// Takes the catalog and the open folder of the unfiltered list.
        /// </summary>
        public void UpdateICListViewModel(ICListViewModel source)
        {
            ItemsModel = source.ItemsModel;
            UpdateListView(source.ParentItemsModel ?? source.ItemsModel);
        }

        /// <summary>
        /// Adds the files to the catalog's root folder.
        /// </summary>
        public void AddImages(StringCollection fileNames, bool importFromDVD)
        {
            ((ICItem)ItemsModel).AddImages(fileNames, importFromDVD);
        }

        /// <summary>
        /// Asks for image files and adds them as the catalog screen's Add images does: to the folder
        /// selected, which is the one the pane is opened on.
        /// </summary>
        public void AddImagesIC()
        {
            CatalogListViewModel.Instance.AddImagesIC();
        }

        private void OnSelectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            foreach (var name in new[] { "CurrentItem", "SingleSelected", "MultipleSelected", "IsImage", "IsCurrentItemOrphaned", "IsHDD", "IsTC", "IsZIP", "IsISCSI" })
                OnPropertyChanged(name);
            // Every RelayCommand listens to the requery, these list commands among them.
            CommandManager.InvalidateRequerySuggested();
        }
        #endregion
    }
}
