/*
 * View model for a catalog pane that pairs a navigation tree with a content list and exposes WPF
 * ICommands for context and main menus. It switches the displayed list between an image catalog,
 * an iSCSI list and a backup list. Two pieces of state are shared by many members: CurrentList,
 * the list on screen, and _selectedTreeViewItem, the tree node last chosen. The Can... predicates
 * read these two to enable commands, and the command bodies forward work to the selected
 * ItemModel, to one of the three list view models, or to a modal dialog or wizard on the main
 * window. Construction builds the lists through the virtual CreateListViewModels before anything
 * reads them, and restores a list view mode from the registry that is written back on application
 * close.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using DotNetCommon.Utils;
using JalraLia.NET.Common;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Localization;
using System.Windows.Controls;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using Microsoft.Win32;
using DTClient.ViewModel.ImageCatalog.Items;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Base;

namespace DTClient.ViewModel.ImageCatalog.Base
{
    /// <summary>
    /// Base for catalog view models; a derived class can override CreateListViewModels to supply a
    /// different set of lists.
    /// </summary>
    public class BaseCatalogVM : JalraLia.NET.Common.Utils.Clases.NotifyPropertyChangedObject
	{
		#region Fields
        /// <summary>
        /// Resolves the main window's view model on first use and caches it in _baseMainWindowVM.
        /// The explicit cast throws InvalidCastException if the DataContext is another type, and
        /// Application.Current.MainWindow must exist by the time a create-image command first runs.
        /// </summary>
        private BaseMainWindowVM BaseMainWndVM
        {
            get 
            {
                if (_baseMainWindowVM == null)
                {
                    _baseMainWindowVM = (BaseMainWindowVM)Application.Current.MainWindow.DataContext;
                }
                return _baseMainWindowVM; 
            }
        }

        /// <summary>
        /// Tree roots bound to the view. The TreeModel getter fills it once from ListItems, so
        /// lists added to _listItems later do not appear here.
        /// </summary>
        private ObservableCollection<ListViewModel> _treeModel;
        /// <summary>
        /// Lists that own a tree root; the base CreateListViewModels puts only imageCatalogVM here.
        /// </summary>
        private List<ListViewModel> _listItems;
        /// <summary>
        /// Filtered image-catalog lists that UpdateICListViewModels resynchronises from
        /// imageCatalogVM; the base CreateListViewModels leaves it empty.
        /// </summary>
        private List<ICListViewModel> _listFilterItems;
        /// <summary>
        /// Backing field for CurrentList; while it is null, the getter falls back to ListItems[0].
        /// </summary>
        private ListViewModel _currentList;
        /// <summary>
        /// Tree node last chosen through UpdateListView; null means no node is chosen, which
        /// several predicates treat as permission.
        /// </summary>
        private ItemModel _selectedTreeViewItem;
        /// <summary>
        /// Unfiltered image catalog (MT_None). In the base class it is ListItems[0] and receives
        /// imports when no folder node applies.
        /// </summary>
        public ICListViewModel imageCatalogVM;
        /// <summary>
        /// iscsiCatalog and backupCatalog are not in ListItems; they are reached through
        /// UpdateListView(ItemModel) and ShowBackupPage.
        /// </summary>
        public ISCSIListViewModel iscsiCatalog;
        public BackupListViewModel backupCatalog;
        private BaseMainWindowVM _baseMainWindowVM;
        /// <summary>
        /// Each command is created lazily by its property getter and cached here, so bindings get
        /// the same instance on every read.
        /// </summary>
        private RelayCommand _addServerCommand;
        private RelayCommand _addServerMainMenuCommand;
        private RelayCommand _showTargetsSettingsCommand;
        private RelayCommand _showTargetsSettingsMainMenuCommand;
        private RelayCommand _addImagesICCommand;
        private RelayCommand _addImagesICMainMenuCommand;
        private RelayCommand _removeICCommand;
        private RelayCommand _PropertiesServerCommand;
        private RelayCommand _renameICCommand;
        private RelayCommand _removeOrphanedImagesICCommand;
        private RelayCommand _newBackupTaskCommand;
        private RelayCommand _enableAllBackupTasksCommand;
        private RelayCommand _disableAllBackupTasksCommand;
        private RelayCommand _removeAllBackupTasksCommand;
        private RelayCommand _refreshCommand;
        private RelayCommand _backCommand;
        private RelayCommand _createDataImage;
        private RelayCommand _createVHD;
        private RelayCommand _createAudioImage;
        private RelayCommand _createTrueCrypt;
        private RelayCommand _createVeraCrypt;
        private RelayCommand _writableROMCommand;
		#endregion

		#region Constructor

        /// <summary>
		/// Initializes a new instance of the BaseCatalogVM class.
		/// </summary>
        public BaseCatalogVM()
        {
            // CreateListViewModels is virtual, so an override runs here before the derived class's
            // own constructor body and cannot rely on fields set there.
            CreateListViewModels();

            // Restores the list view mode saved at the last close, passing DetailedMediumIcons as
            // the fallback value.
            ViewManager.Instance.ICViewMode = (DTLiteUltraBaseApp.ICView)RegistryHelper.GetValue("GuiNamespace", "ICListViewMode", Convert.ToInt32(DTLiteUltraBaseApp.ICView.DetailedMediumIcons));

            // The handler stays subscribed for the application's lifetime, so the mode in effect
            // at shutdown is the one the next start reads back.
            EventAggregator.OnApplicationClosing += delegate
            {
                RegistryHelper.SetValue("GuiNamespace", "ICListViewMode", Convert.ToInt32(ViewManager.Instance.ICViewMode));
            };
        }
		#endregion

		#region Public Methods

        /// <summary>
        /// Switches to another list view model and ignores a null model. It clears the selection in
        /// the old list, calls OnHide on it and swaps CurrentList. It then resets tree selection,
        /// clears the selection in the new list, reloads it and calls OnShow.
        /// </summary>
        public void UpdateListView(ListViewModel model)
        {
            if (model == null)
            {
                return;
            }

            // Runs against the outgoing list; the second call below runs against the incoming one
            // after the swap, so neither keeps stale selected items.
            DeSelectCurrentList();

            // Reading CurrentList here may trigger the lazy default in its getter, which re-enters
            // this method once for ListItems[0] before continuing.
            CurrentList.OnHide();
            // The setter returns early when model is already current, which is why this method
            // raises the CurrentList notification itself at the end.
            CurrentList = model;
            // Only the image catalog is in the tree: while another list is shown no tree node stays
            // selected, so choosing the catalog or one of its folders shows it again.
            if (model != imageCatalogVM)
            {
                imageCatalogVM.IsSelectedInTree = false;
                _selectedTreeViewItem.IsSelectedInTree = false;
            }
            // The selected node becomes the root item of the shown list, so the itemType-based
            // predicates follow the list now displayed.
            _selectedTreeViewItem = model.ItemsModel;
            
            DeSelectCurrentList();
            
            CurrentList.UpdateListView();
            CurrentList.OnShow();
            OnPropertyChanged("CurrentList");            
        }

        /// <summary>
        /// Only an ICListViewModel has its items deselected here; other list types keep their
        /// selection.
        /// </summary>
        private void DeSelectCurrentList()
        {
            if (CurrentList is ICListViewModel)
            {
                (CurrentList as ICListViewModel).DeSelectAll();
            }
        }

        /// <summary>
        /// Shows a tree node's content and ignores a null node. ISCSI nodes go to iscsiCatalog and
        /// every other type goes to imageCatalogVM, which loads the node through
        /// UpdateListView(item). Unlike the ListViewModel overload, the outgoing list gets neither
        /// OnHide nor DeSelectAll on this path.
        /// </summary>
        public void UpdateListView(ItemModel item)
        {
            if (item == null)
            {
                return;
            }

            _selectedTreeViewItem = item;

            if (item.itemType == ItemType.ISCSI)
            {
                CurrentList = iscsiCatalog;
            }
            else
            {
                CurrentList = imageCatalogVM;
            }

            CurrentList.UpdateListView(item);
            // Only the iSCSI list receives OnShow on this path; the image catalog relies on
            // UpdateListView(item) alone.
            if (CurrentList is ISCSIListViewModel)
            {
                (CurrentList as ISCSIListViewModel).OnShow();
            }
            // Raised unconditionally because the setter stays silent when the same list is already
            // current, for example when moving between two folders of the image catalog.
            OnPropertyChanged("CurrentList");
        }

        /// <summary>
        /// Shows the backup list and flags it selected in the tree. _selectedTreeViewItem is left
        /// as it was, so IsBackupSelected reflects only the node last set through UpdateListView.
        /// </summary>
        public void ShowBackupPage()
        {
            CurrentList = backupCatalog;
            CurrentList.IsSelectedInTree = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Normally filled by the constructor. Creating the lists here would replace
        /// imageCatalogVM, iscsiCatalog and backupCatalog with new instances, so it happens only
        /// while _listItems is still null.
        /// </summary>
        public List<ListViewModel> ListItems
        {
            get
            {
                if (_listItems == null)
                {
                    CreateListViewModels();
                }
                return _listItems;
            }
        }

        /// <summary>
        /// Builds all list view models and resets both collections. Only imageCatalogVM goes into
        /// _listItems, and so into the tree, and it starts selected. The iSCSI and backup lists get
        /// an ItemPadding of 2.
        /// </summary>
        protected virtual void CreateListViewModels()
        {
            _listItems = new List<ListViewModel>();
            _listFilterItems = new List<ICListViewModel>();
            
            imageCatalogVM = new ICListViewModel(ICBaseListViewModel.ICListViewModelFilterType.MT_None);
            imageCatalogVM.IsSelectedInTree = true;
            _listItems.Add(imageCatalogVM);

            iscsiCatalog = new ISCSIListViewModel();
            iscsiCatalog.ItemPadding = 2;
            backupCatalog = new BackupListViewModel();
            backupCatalog.ItemPadding = 2;
        }

        /// <summary>
        /// On first read, the getter picks ListItems[0] and runs UpdateListView on it. The field is
        /// set before that call, so the nested read returns it instead of recursing, and the setter
        /// sees the same value and returns early.
        /// </summary>
        public ListViewModel CurrentList
        {
            get
            {
                if (_currentList == null)
                {
                    _currentList = ListItems.First();
                    UpdateListView(_currentList);
                }
                return _currentList;
            }
            // A new value resynchronises a matching filter list and notifies bindings of
            // IsCurrentListIC and CurrentList; assigning the current list again does nothing.
            set
            {
                if (value == _currentList)
                    return;
                _currentList = value;
                UpdateICListViewModels();
                OnPropertyChanged("IsCurrentListIC");
                OnPropertyChanged("CurrentList");
            }
        }

        /// <summary>
        /// Built once by copying the ListItems references on first access; later changes to
        /// ListItems are not mirrored here.
        /// </summary>
        public ObservableCollection<ListViewModel> TreeModel
        {
            get
            {
                if (_treeModel == null)
                {
                    _treeModel = new ObservableCollection<ListViewModel>();
                    for (int i = 0; i < ListItems.Count; i++)
                    {
                        _treeModel.Add(ListItems[i]);
                    }
                }
                return _treeModel;
            }
        }
        #endregion 

        #region Methods
        /// <summary>
        /// Only a filter list that is currently displayed is refreshed from the unfiltered
        /// imageCatalogVM. When CurrentList is not an ICListViewModel, the cast yields null and
        /// nothing matches. This runs on every list switch, after a removal and after a refresh.
        /// </summary>
        public void UpdateICListViewModels()
        {
            foreach (ICListViewModel tempVM in _listFilterItems)
            {
                if (tempVM == CurrentList as ICListViewModel)
                {
                    tempVM.UpdateICListViewModel(imageCatalogVM);
                }
            }
        }

        /// <summary>
        /// Clears the list-side selection flag on each child of the current list's parent node;
        /// nothing happens when that parent is null.
        /// </summary>
        public void DeselectListItems()
        {
            if (CurrentList != null)
            {
                if (CurrentList.ParentItemsModel != null)
                {
                    foreach (var item in CurrentList.ParentItemsModel.ListChildren)
                    {
                        item.IsSelectedInList = false;
                    }
                }
            }
        }

        /// <summary>
        /// Appends the descendants of item to allItems. With bOnlyVisible, each child is added
        /// before its children and collapsed branches are skipped, matching the on-screen order.
        /// Otherwise every branch is walked and each child is added after its own descendants.
        /// Example: node R whose collapsed child A holds B gives [A] when visible-only and [B, A]
        /// otherwise.
        /// </summary>
        private void FillItemsList(List<ItemModel> allItems, ItemModel item, bool bOnlyVisible)
        {
            foreach (ItemModel child in item.Children)
            {
                if (bOnlyVisible)
                {
                    allItems.Add(child);
                }

                if (!bOnlyVisible || child.IsExpanded)
                {
                    FillItemsList(allItems, child, bOnlyVisible);
                }

                if (!bOnlyVisible)
                {
                    allItems.Add(child);
                }
            }
        }

        /// <summary>
        /// Flattens the tree: each list's root node comes first, followed by its descendants, but
        /// only when that list is expanded, even if bOnlyVisible is false. With one expanded list R
        /// over collapsed children A and C, the visible result is [R, A, C].
        /// </summary>
        public List<ItemModel> GetAllItems(bool bOnlyVisible)
        {
            List<ItemModel> allItems = new List<ItemModel>();
            for (int i = 0; i < ListItems.Count; i++)
            {
                allItems.Add(ListItems[i].ItemsModel);
                // A collapsed list contributes only its root row.
                if (ListItems[i].IsExpanded)
                {
                    FillItemsList(allItems, ListItems[i].ItemsModel, bOnlyVisible);
                }
            }
            return allItems;
        }

        /// <summary>
        /// Moves the tree selection one row up in visible order, wrapping from the first row to the
        /// last. It does nothing when no node is chosen or when that node sits under a collapsed
        /// parent, because IndexOf then returns -1.
        /// </summary>
        public void SelectPrevious()
        {
            if (_selectedTreeViewItem != null)
            {
                List<ItemModel> allItems = GetAllItems(true);
                int index = allItems.IndexOf(_selectedTreeViewItem);
                if (index == -1)
                {
                    return;
                }

                ItemModel prevItem = null;
                if (index == 0)
                {
                    // Wraparound example: in [R, A, C] with R selected, index 0 picks C.
                    prevItem = allItems[allItems.Count - 1];
                }
                else
                {
                    prevItem = allItems[index - 1];
                }

                // A root is selected through the ListViewModel whose ItemsModel it is, because the
                // top level of the tree is bound to ListViewModel objects.
                if (!prevItem.IsRoot)
                {
                    prevItem.IsSelectedInTree = true;
                }
                else
                {
                    ListItems.Find(item => item.ItemsModel == prevItem).IsSelectedInTree = true;
                }
            }
        }

        /// <summary>
        /// Moves the tree selection one row down in visible order. In [R, A, C], R moves to A, and
        /// C wraps back to the first list.
        /// </summary>
        public void SelectNext()
        {
            if (_selectedTreeViewItem != null)
            {
                List<ItemModel> allItems = GetAllItems(true);
                int index = allItems.IndexOf(_selectedTreeViewItem);
                if (index == -1)
                {
                    return;
                }

                if (index == allItems.Count - 1)
                {
                    CurrentList = ListItems[0];
                    // The wrap sets CurrentList directly, running the setter's resync and
                    // notifications; the other branches only flag IsSelectedInTree.
                    CurrentList.IsSelectedInTree = true;
                }
                else
                {
                    ItemModel nextItem = allItems[index + 1];
                    // Uses the same root handling as SelectPrevious: a root is selected through
                    // its owning ListViewModel.
                    if (!nextItem.IsRoot)
                    {
                        nextItem.IsSelectedInTree = true;
                    }
                    else
                    {
                        ListItems.Find(item => item.ItemsModel == nextItem).IsSelectedInTree = true;
                    }
                }
            }
        }   
        #endregion

        //Add server
        #region Add server (iSCSI)
        public ICommand AddServerMainMenuCommand
        {
            // Main-menu variant: enabled whenever the main window's wizard panel is hidden,
            // regardless of tree selection.
            get
            {
                if (_addServerMainMenuCommand == null)
                {
                    _addServerMainMenuCommand = new RelayCommand(() => AddServer(),
                        () => CanAddServerMainMenu);
                }
                return _addServerMainMenuCommand;
            }
        }

        /// <summary>
        /// Context variant: enabled only while the iSCSI root node is selected.
        /// </summary>
        public ICommand AddServerCommand
        {
            get
            {
                if (_addServerCommand == null)
                {
                    _addServerCommand = new RelayCommand(() => AddServer(),
                        () => CanAddServer);
                }
                return _addServerCommand;
            }
        }

        bool CanAddServer
        {
            get
            {
                if (_selectedTreeViewItem != null)
                {
                    if ((_selectedTreeViewItem.itemType == ItemType.ISCSI) && (_selectedTreeViewItem.IsRoot))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reads the wizard panel state from the view model of DTLiteUltraBaseApp.m_MainWnd;
        /// CanShowTargetsSettingsMainMenu and CanAddImagesMainMenu use the same test.
        /// </summary>
        bool CanAddServerMainMenu
        {
            get
            {
                var t = (DTLiteUltraBaseApp.m_MainWnd.DataContext as MainWindow.DTLiteUltraMainWindowVM);
                if (!t.IsWizardPanelShown)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Opens the server and port dialog modally over the main window. On OK, the server is
        /// added under the iSCSI root item and the iSCSI list is flagged selected in the tree; any
        /// other result leaves the catalog unchanged.
        /// </summary>
        public void AddServer()
        {
            DTClient.View.SecondaryWindows.ServerAndPortDialog window = new DTClient.View.SecondaryWindows.ServerAndPortDialog();
            window.Owner = DTLiteUltraBaseApp.m_MainWnd;
            window.ShowDialog();
            if (window.WindowResult == MessageBoxResult.OK)
            {
                (iscsiCatalog.ItemsModel as DTClient.ViewModel.ImageCatalog.Items.ISCSIItem).AddServer(window.ServerName, window.Port, true);
                iscsiCatalog.IsSelectedInTree = true;
            }
        }
        #endregion

        #region Targets settings
        public ICommand ShowTargetsSettingsMainMenuCommand
        {
            // The main-menu and context variants below run the same dialog; the first is gated by
            // the wizard panel, the second by selection of the iSCSI root.
            get {
                if (_showTargetsSettingsMainMenuCommand == null)
                {
                    _showTargetsSettingsMainMenuCommand = new RelayCommand(() => ShowTargetsSettings(),
                        () => CanShowTargetsSettingsMainMenu);
                }
                return _showTargetsSettingsMainMenuCommand;
            }
        }

        public ICommand ShowTargetsSettingsCommand
        {
            get
            {
                if (_showTargetsSettingsCommand == null)
                {
                    _showTargetsSettingsCommand = new RelayCommand(() => ShowTargetsSettings(),
                        () => CanShowTargetsSettings);
                }
                return _showTargetsSettingsCommand;
            }
        }

        bool CanShowTargetsSettings
        {
            get
            {
                if (_selectedTreeViewItem != null)
                {
                    if ((_selectedTreeViewItem.itemType == ItemType.ISCSI) && (_selectedTreeViewItem.IsRoot))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        bool CanShowTargetsSettingsMainMenu
        {
            get
            {
                var t = (DTLiteUltraBaseApp.m_MainWnd.DataContext as MainWindow.DTLiteUltraMainWindowVM);
                if (!t.IsWizardPanelShown)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Shows the targets settings dialog modally; its result is not read here.
        /// </summary>
        public void ShowTargetsSettings()
        {
            DTClient.View.SecondaryWindows.TargetsSettingsDialog window = new DTClient.View.SecondaryWindows.TargetsSettingsDialog();
            window.Owner = DTLiteUltraBaseApp.m_MainWnd;
            window.ShowDialog();
        }
        #endregion
        
        //Add image
        #region Add images (IC)
        public ICommand AddImagesMainMenuCommand
        {
            // Main-menu variant, gated only by the wizard panel.
            get
            {
                if (_addImagesICMainMenuCommand == null)
                {
                    _addImagesICMainMenuCommand = new RelayCommand(() => AddImagesIC(),
                        () => CanAddImagesMainMenu);
                }
                return _addImagesICMainMenuCommand;
            }
        }

        public ICommand AddImagesICCommand
        {
            // Context variant, gated by CanAddRemoveItemInTree.
            get
            {
                if (_addImagesICCommand == null)
                {
                    _addImagesICCommand = new RelayCommand(() => AddImagesIC(),
                        () => CanAddImagesIC);
                }
                return _addImagesICCommand;
            }
        }

        bool CanAddImagesMainMenu
        {
            get
            {
                var t = (DTLiteUltraBaseApp.m_MainWnd.DataContext as MainWindow.DTLiteUltraMainWindowVM);
                if (!t.IsWizardPanelShown)
                {
                    return true;
                }
                return false;
            }
        }

        bool CanAddImagesIC
        {
            get
            {
                if (CanAddRemoveItemInTree())
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Shared edit rule: the selection is empty or an IC node, and the shown list is either not
        /// an image-catalog list or the unfiltered one. With a filtered IC list such as MT_Audio
        /// displayed, adding, removing and renaming are all disabled.
        /// </summary>
        bool CanAddRemoveItemInTree()
        {
            return	((_selectedTreeViewItem == null) || (_selectedTreeViewItem.itemType == ItemType.IC)) &&
                    ((CurrentList as ICListViewModel == null) || ((CurrentList as ICListViewModel).ListViewModelType == ICBaseListViewModel.ICListViewModelFilterType.MT_None));
        }

        /// <summary>
        /// Lets the user pick one or more existing files matching the engine's readable-image
        /// filter, then passes them to the StringCollection overload. bFileDialogOpened is raised
        /// while the dialog is open and cleared whether the user confirms or cancels.
        /// </summary>
        public void AddImagesIC()
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = EngineHelper.GetReadImageMask();
            dialog.CheckFileExists = true;
            dialog.Multiselect = true;
            DTLiteUltraBaseApp.bFileDialogOpened = true;
            if (dialog.ShowDialog() == true)
            {
                // The file names are copied into a StringCollection, the type that the import
                // overload and AddImages take.
                StringCollection fileNames = new StringCollection();
                fileNames.AddRange(dialog.FileNames);
                AddImagesIC(fileNames);
            }
            DTLiteUltraBaseApp.bFileDialogOpened = false;
        }

        /// <summary>
        /// Chooses where imported files land. If a folder node is selected and the unfiltered image
        /// catalog is shown, the files go into that ICItem. With a filtered IC list or a non-IC
        /// list shown, they go to imageCatalogVM.
        /// </summary>
        public void AddImagesIC(StringCollection fileNames)
        {
            // Both branches pass this false value, so this overload never requests a DVD import.
            bool importFromDVD = false;

            if (CurrentList as ICListViewModel != null)
            {
                if ((_selectedTreeViewItem as ICItem != null) && ((CurrentList as ICListViewModel).ListViewModelType == ICBaseListViewModel.ICListViewModelFilterType.MT_None))
                {
                    (_selectedTreeViewItem as ICItem).AddImages(fileNames, importFromDVD);                    
                }
                else
                {
                    imageCatalogVM.AddImages(fileNames, importFromDVD);
                }
            }
            else
            {
                imageCatalogVM.AddImages(fileNames, importFromDVD);
            }
        }
        #endregion

        //Delete image
        #region Remove IC
        public ICommand RemoveICCommand
        {
            get
            {
                if (_removeICCommand == null)
                {
                    _removeICCommand = new RelayCommand(() => RemoveIC(),
                        () => CanRemoveIC);
                }
                return _removeICCommand;
            }
        }

        /// <summary>
        /// Enabled for a selected non-root tree item of type IC or ISCSI that also passes
        /// CanAddRemoveItemInTree.
        /// </summary>
        bool CanRemoveIC
        {
            get
            {
                if (_selectedTreeViewItem != null)
                {
                    if ((_selectedTreeViewItem.itemType == ItemType.IC) || (_selectedTreeViewItem.itemType == ItemType.ISCSI))
                    {
                        if ((_selectedTreeViewItem.IsTreeItem) && (!_selectedTreeViewItem.IsRoot) && CanAddRemoveItemInTree())
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Asks for confirmation with a localized yes/no message; only Yes removes the node, after
        /// which a displayed filter list is resynchronised.
        /// </summary>
        public void RemoveIC()
        {
            if (_selectedTreeViewItem != null)
            {
                if (DTMessageBox.Show(DTLocalization.GetString(526), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    _selectedTreeViewItem.Remove();
                    UpdateICListViewModels();
                }
            }
        }
        #endregion

        #region Properties server
        public ICommand PropertiesServerCommand
        {
            get
            {
                if (_PropertiesServerCommand == null)
                {
                    _PropertiesServerCommand = new RelayCommand(() => PropertiesServer(),
                        () => CanPropertiesServer);
                }
                return _PropertiesServerCommand;
            }
        }

        bool CanPropertiesServer
        {
            get
            {
                // True for a non-root iSCSI node shown in the tree.
                return ((_selectedTreeViewItem != null) && (_selectedTreeViewItem.itemType == ItemType.ISCSI) && (_selectedTreeViewItem.IsTreeItem) && (!_selectedTreeViewItem.IsRoot));
            }
        }

        /// <summary>
        /// Rechecks the command predicate, so a direct call with another node selected does
        /// nothing; the as-cast with ?. also skips nodes whose class is not ISCSIItem.
        /// </summary>
        public void PropertiesServer()
        {
            if (CanPropertiesServer)
            {
                if (_selectedTreeViewItem != null)
                {
                    var iscsiItem = _selectedTreeViewItem as ISCSIItem;
                    iscsiItem?.PropertiesServer();
                }
            }
        }
        #endregion

        //Rename image
        #region Rename IC
        public ICommand RenameICCommand
        {
            get
            {
                if (_renameICCommand == null)
                {
                    _renameICCommand = new RelayCommand(() => RenameIC(),
                        () => CanRenameIC);
                }
                return _renameICCommand;
            }
        }

        /// <summary>
        /// Same rule as CanRemoveIC, but limited to IC nodes.
        /// </summary>
        bool CanRenameIC
        {
            get
            {
                if (_selectedTreeViewItem != null)
                {
                    if (_selectedTreeViewItem.itemType == ItemType.IC)
                    {
                        if ((_selectedTreeViewItem.IsTreeItem) && (!_selectedTreeViewItem.IsRoot) && CanAddRemoveItemInTree())
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Only switches the node into in-place editing in the tree; no name is changed here.
        /// </summary>
        public void RenameIC()
        {
            if (_selectedTreeViewItem != null)
            {
                _selectedTreeViewItem.IsEditingInTree = true;
            }
        }
        #endregion

        //Remove Orphaned Images
        #region Remove Orphaned Images IC
        public ICommand RemoveOrphanedImagesICCommand
        {
            get
            {
                if (_removeOrphanedImagesICCommand == null)
                {
                    _removeOrphanedImagesICCommand = new RelayCommand(() => RemoveOrphanedImagesIC(),
                        () => CanRemoveOrphanedImagesIC);
                }
                return _removeOrphanedImagesICCommand;
            }
        }

        /// <summary>
        /// With an ICItem selected, delegates to imageCatalogVM's RemoveOrphanedImagesCommand; a
        /// selected node of another class does nothing. With no selection, it takes the parent of
        /// the current list's first entry as an ICItem and calls RemoveOrphaned on it.
        /// </summary>
        public void RemoveOrphanedImagesIC()
        {
            if (_selectedTreeViewItem != null)
            {
                if (_selectedTreeViewItem is ICItem)
                {
                    imageCatalogVM.RemoveOrphanedImagesCommand.Execute(null);
                }
            }
            else
            {
                (CurrentList.ListChildren[0].Parent as ICItem).RemoveOrphaned();
            }
        }

        /// <summary>
        /// Enabled when the selection is empty or an IC or RU node, and the shown list is not a
        /// filtered IC list.
        /// </summary>
        bool CanRemoveOrphanedImagesIC
        {
            get
            {
                if (((_selectedTreeViewItem==null) || (_selectedTreeViewItem.itemType == ItemType.IC) || (_selectedTreeViewItem.itemType == ItemType.RU))
                    && ((CurrentList as ICListViewModel == null) || ((CurrentList as ICListViewModel).ListViewModelType == ICBaseListViewModel.ICListViewModelFilterType.MT_None)))
                {
                    return true;
                }
                return false;

            }
        }
        #endregion

        #region New Backup Task
        /// <summary>
        /// Backup commands key off the selected node's itemType, not off which list is displayed;
        /// returns false when nothing is selected.
        /// </summary>
        private bool IsBackupSelected()
        {
            return _selectedTreeViewItem != null && _selectedTreeViewItem.itemType == ItemType.Backup;
        }

        public ICommand NewBackupTaskCommand
        {
            get
            {
                if (_newBackupTaskCommand == null)
                {
                    _newBackupTaskCommand = new RelayCommand(() => NewBackupTask(),
                        () => CanShowNewBackupTask);
                }
                return _newBackupTaskCommand;
            }
        }

        bool CanShowNewBackupTask
        {
            get
            {
                return IsBackupSelected();
            }
        }

        /// <summary>
        /// Forwards to the backup list by calling its NewTaskCommand.Execute directly, without
        /// asking that command's CanExecute.
        /// </summary>
        public void NewBackupTask()
        {
            if (_selectedTreeViewItem != null)
            {
                backupCatalog.NewTaskCommand.Execute(null);            
            }
        }
        #endregion

        #region Enable All Backup Tasks
        public ICommand EnableAllBackupTasksCommand
        {
            get
            {
                if (_enableAllBackupTasksCommand == null)
                {
                    _enableAllBackupTasksCommand = new RelayCommand(() => EnableAllBackupTasks(),
                        () => CanEnableAllBackupTasks());
                }
                return _enableAllBackupTasksCommand;
            }
        }

        public void EnableAllBackupTasks()
        {
            if (_selectedTreeViewItem != null)
            {
                backupCatalog.EnableAllTasksCommand.Execute(null);
            }
        }

        /// <summary>
        /// Also requires at least one task under the backup root; the disable-all and remove-all
        /// predicates use the same test.
        /// </summary>
        bool CanEnableAllBackupTasks()
        {
            return IsBackupSelected() && backupCatalog.rootItem.ListChildren.Count > 0;
        }
        #endregion

        #region Disable All Backup Tasks
        public ICommand DisableAllBackupTasksCommand
        {
            get
            {
                if (_disableAllBackupTasksCommand == null)
                {
                    _disableAllBackupTasksCommand = new RelayCommand(() => DisableAllBackupTasks(),
                        () => CanDisableAllBackupTasks());
                }
                return _disableAllBackupTasksCommand;
            }
        }

        public void DisableAllBackupTasks()
        {
            if (_selectedTreeViewItem != null)
            {
                backupCatalog.DisableAllTasksCommand.Execute(null);
            }
        }

        bool CanDisableAllBackupTasks()
        {
            return IsBackupSelected() && backupCatalog.rootItem.ListChildren.Count > 0;
        }
        #endregion

        #region Remove All Backup Tasks
        public ICommand RemoveAllBackupTasksCommand
        {
            get
            {
                if (_removeAllBackupTasksCommand == null)
                {
                    _removeAllBackupTasksCommand = new RelayCommand(() => RemoveAllBackupTasks(),
                        () => CanRemoveAllBackupTasks());
                }
                return _removeAllBackupTasksCommand;
            }
        }

        public void RemoveAllBackupTasks()
        {
            if (_selectedTreeViewItem != null)
            {
                backupCatalog.RemoveAllTasksCommand.Execute(null);
            }
        }

        bool CanRemoveAllBackupTasks()
        {
            return IsBackupSelected() && backupCatalog.rootItem.ListChildren.Count > 0;
        }
        #endregion

        #region Refresh
        public ICommand RefreshCommand
        {
            get
            {
                if (_refreshCommand == null)
                {
                    _refreshCommand = new RelayCommand(() => Refresh(),
                        () => CanRefresh);
                }
                return _refreshCommand;
            }
        }

        /// <summary>
        /// Refreshes only the selected node when there is one; with no selection, each tree root's
        /// model is refreshed. A displayed filter list is then resynchronised.
        /// </summary>
        public void Refresh()
        {
            if (_selectedTreeViewItem != null)
            {
                _selectedTreeViewItem.Refresh();
            }
            else
            {
                foreach (var item in TreeModel)
                {
                    item.ItemsModel.Refresh();
                }
            }
            UpdateICListViewModels();
        }

        /// <summary>
        /// Always true, so Refresh is never disabled.
        /// </summary>
        bool CanRefresh
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region Go back
        public ICommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                {
                    // Created without a can-execute predicate; Back checks
                    // BackToParentCommand.CanExecute itself.
                    _backCommand = new RelayCommand(Back);
                }
                return _backCommand;
            }
        }

        /// <summary>
        /// Moves the image catalog up one level only when the selected node is IC and the catalog's
        /// own back command allows it.
        /// </summary>
        public void Back()
        {
            if ((_selectedTreeViewItem.itemType == ItemType.IC) && imageCatalogVM.BackToParentCommand.CanExecute(null))
            {
                imageCatalogVM.BackToParentCommand.Execute(null);
            }
        }
        #endregion

        //New image       
        #region Create data image
        public ICommand CreateDataImageCommand =>
            _createDataImage ?? (_createDataImage = new RelayCommand(CreateDataImage, CanCreateDataImage));

        /// <summary>
        /// Every create-image method follows this pattern: select a ProjectType on the main
        /// window's WizardHost, then show the wizard panel.
        /// </summary>
        private void CreateDataImage()
        {
            BaseMainWndVM.WizardHost.ActivateWizard(ProjectType.Data);
            BaseMainWndVM.ShowWizard();
        }

        /// <summary>
        /// Allowed when the selection is empty or an IC node, and the shown list is not an IC list
        /// or is the unfiltered one; the other create predicates differ only in the filter type
        /// they accept.
        /// </summary>
        private bool CanCreateDataImage()
        {
            if ((_selectedTreeViewItem == null) || (_selectedTreeViewItem.itemType == ItemType.IC))
            {
                if ((CurrentList as ICListViewModel == null) || ((CurrentList as ICListViewModel).ListViewModelType == ICBaseListViewModel.ICListViewModelFilterType.MT_None))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Create VHD
        public ICommand CreateVHDCommand
        {
            get
            {
                if (_createVHD == null)
                {
                    _createVHD = new RelayCommand(() => CreateVHD(),
                        () => CanCreateVHD());
                }
                return _createVHD;
            }
        }

        void CreateVHD()
        {
            BaseMainWndVM.WizardHost.ActivateWizard(ProjectType.Virtual_HDD);
            BaseMainWndVM.ShowWizard();
        }

        /// <summary>
        /// Accepts MT_HDD instead of MT_None. With the unfiltered catalog shown, this is disabled
        /// while CanCreateDataImage is enabled.
        /// </summary>
        bool CanCreateVHD()
        {
            if ((_selectedTreeViewItem == null) || (_selectedTreeViewItem.itemType == ItemType.IC))
            {
                if ((CurrentList as ICListViewModel == null) || ((CurrentList as ICListViewModel).ListViewModelType == ICBaseListViewModel.ICListViewModelFilterType.MT_HDD))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        /// <summary>
        /// Starts the ProjectType.CDPerf wizard; enabled with no IC list shown or with the MT_Audio
        /// filter list shown.
        /// </summary>
        public ICommand CreateAudioImageCommand =>
            _createAudioImage ?? (_createAudioImage = new RelayCommand(CreateAudioImage, CanCreateAudioImage));

        private void CreateAudioImage()
        {
            BaseMainWndVM.WizardHost.ActivateWizard(ProjectType.CDPerf);
            BaseMainWndVM.ShowWizard();
        }

        private bool CanCreateAudioImage()
        {
            if ((_selectedTreeViewItem == null) || (_selectedTreeViewItem.itemType == ItemType.IC))
            {
                if ((CurrentList as ICListViewModel == null) || ((CurrentList as ICListViewModel).ListViewModelType == ICBaseListViewModel.ICListViewModelFilterType.MT_Audio))
                {
                    return true;
                }
            }
            return false;
        }

        #region Create TrueCrypt image
        public ICommand CreateTrueCryptCommand
        {
            get
            {
                if (_createTrueCrypt == null)
                {
                    _createTrueCrypt = new RelayCommand(() => CreateTrueCryptImage(),
                        () => CanCreateTrueCryptImage());
                }
                return _createTrueCrypt;
            }
        }
        
        void CreateTrueCryptImage()
        {
            BaseMainWndVM.WizardHost.ActivateWizard(ProjectType.TrueCrypt);
            BaseMainWndVM.ShowWizard();
        }

        /// <summary>
        /// Enabled with no IC list shown or with the MT_TrueCrypt filter list shown.
        /// </summary>
        bool CanCreateTrueCryptImage()
        {
            if ((_selectedTreeViewItem == null) || (_selectedTreeViewItem.itemType == ItemType.IC))
            {
                if ((CurrentList as ICListViewModel == null) || ((CurrentList as ICListViewModel).ListViewModelType == ICBaseListViewModel.ICListViewModelFilterType.MT_TrueCrypt))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Create VeraCrypt image
        public ICommand CreateVeraCryptCommand
        {
            get
            {
                if (_createVeraCrypt == null)
                {
                    _createVeraCrypt = new RelayCommand(() => CreateVeraCryptImage(),
                        () => CanCreateVeraCryptImage());
                }
                return _createVeraCrypt;
            }
        }

        /// <summary>
        /// Starts the ProjectType.VeraCrypt wizard through the same activate-then-show sequence.
        /// </summary>
        void CreateVeraCryptImage()
        {
            BaseMainWndVM.WizardHost.ActivateWizard(ProjectType.VeraCrypt);
            BaseMainWndVM.ShowWizard();
        }

        bool CanCreateVeraCryptImage()
        {
            if ((_selectedTreeViewItem == null) || (_selectedTreeViewItem.itemType == ItemType.IC))
            {
                if ((CurrentList as ICListViewModel == null) || ((CurrentList as ICListViewModel).ListViewModelType == ICBaseListViewModel.ICListViewModelFilterType.MT_TrueCrypt))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        //Create VB image
        #region Create WritableROM image
        public ICommand WritableROMCommand
        {
            get
            {
                if (_writableROMCommand == null)
                {
                    _writableROMCommand = new RelayCommand(() => WritableROM(),
                        () => CanCreateWritableROM());
                }
                return _writableROMCommand;
            }
        }

        void WritableROM()
        {
            BaseMainWndVM.WizardHost.ActivateWizard(ProjectType.WritableROM);
            BaseMainWndVM.ShowWizard();
        }

        /// <summary>
        /// Enabled with no IC list shown or with the MT_VirtualBurner filter list shown; the wizard
        /// it gates is ProjectType.WritableROM.
        /// </summary>
        bool CanCreateWritableROM()
        {
            if ((_selectedTreeViewItem == null) || (_selectedTreeViewItem.itemType == ItemType.IC))
            {
                if ((CurrentList as ICListViewModel == null) || ((CurrentList as ICListViewModel).ListViewModelType == ICBaseListViewModel.ICListViewModelFilterType.MT_VirtualBurner))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion
    }
}
