using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using DotNetCommon.Utils;
using DTClient.MainWindow;
using DTClient.View.SecondaryWindows;
using DTClient.ViewModel.ImageCatalog.Base;
using DTClient.ViewModel.SecondaryWindows;
using EngineLib;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;

namespace DTClient.ViewModel.ImageCatalog.Items
{
    /// <summary>
    /// An entry of the engine's image catalog: the root, a folder or an image. Folders and the
    /// root read their entries from the engine on Refresh; every change goes to the engine first
    /// and is read back from it.
    /// </summary>
    public class ICItem : ICBaseItem
    {
        private readonly ITreeItem _treeItem;
        private readonly ITreeItems _items;
        private bool _isMounted;
        private bool _isOrphaned;

        private ICItem(ITreeItem treeItem, ITreeItems items, ICItem parent)
        {
            _treeItem = treeItem;
            _items = items;
            itemType = ItemType.IC;
            Parent = parent;
            IsTreeItem = items != null;
        }

        /// <summary>
        /// The catalog's root folder as the engine holds it.
        /// </summary>
        public static ICItem CreateRoot()
        {
            ITreeItems items;
            EngineHelper.DaemonEngine.GetImageCatalog().GetRootFolder(out items);
            var root = new ICItem(null, items, null) { IsRoot = true, IsExpanded = true };
            root.Name = DTLocalization.GetString(4783);
            root.Refresh();
            return root;
        }

        /// <summary>
        /// A new name is written to the engine, made unique among the folder's entries.
        /// </summary>
        public override string Name
        {
            get { return base.Name; }
            set
            {
                if (_treeItem != null && !string.IsNullOrWhiteSpace(value) && value != _treeItem.Name)
                {
                    string unique = value;
                    if (ParentItems != null)
                        ParentItems.GetUniqueName(value, out unique);
                    _treeItem.Name = unique;
                    value = unique;
                }
                base.Name = value;
            }
        }

        public bool IsMounted
        {
            get { return _isMounted; }
            private set
            {
                if (_isMounted == value)
                    return;
                _isMounted = value;
                OnPropertyChanged("IsMounted");
            }
        }

        /// <summary>
        /// The image's file is missing.
        /// </summary>
        public bool IsOrphaned
        {
            get { return _isOrphaned; }
            private set
            {
                if (_isOrphaned == value)
                    return;
                _isOrphaned = value;
                OnPropertyChanged("IsOrphaned");
            }
        }

        /// <summary>
        /// How the box art fills the icon.
        /// </summary>
        public Stretch IconStretch
        {
            get { return GetStretchByPosition(ImageInfo?.BoxArtPosition ?? BoxArtImagePosition.posFit); }
        }

        private ITreeItems ParentItems
        {
            get { return (Parent as ICItem)?._items; }
        }

        private IImageInfo ImageInfo
        {
            get
            {
                IImageInfo info = null;
                if (_treeItem != null && !_treeItem.IsFolder)
                    _treeItem.GetImageInfo(out info);
                return info;
            }
        }

        public static Stretch GetStretchByPosition(BoxArtImagePosition position)
        {
            return position == BoxArtImagePosition.posStretch ? Stretch.Fill : Stretch.Uniform;
        }

        #region Catalog
        /// <summary>
        /// Adds each file the catalog does not hold yet to this folder. importFromDVD is not used:
        /// every file is added where it is.
        /// </summary>
        public void AddImages(StringCollection fileNames, bool importFromDVD)
        {
            if (_items == null)
                return;
            ITreeItems root;
            EngineHelper.DaemonEngine.GetImageCatalog().GetRootFolder(out root);
            foreach (string fileName in fileNames)
            {
                ITreeItem existing;
                root.FindItem(fileName, FieldType.ftFileName, out existing);
                if (existing != null)
                    continue;
                ITreeItem added;
                _items.AddImage(fileName, out added);
            }
            Refresh();
        }

        /// <summary>
        /// Removes the images whose files are missing from this folder and the folders below it.
        /// </summary>
        public override void RemoveOrphaned()
        {
            if (_items == null)
                return;
            RemoveOrphaned(_items);
            Refresh();
        }

        private static void RemoveOrphaned(ITreeItems items)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                ITreeItem item = items.GetItem(i);
                if (item.IsFolder)
                {
                    ITreeItems children;
                    item.GetChildren(out children);
                    RemoveOrphaned(children);
                    continue;
                }
                IImageInfo info;
                item.GetImageInfo(out info);
                info.Validate();
                if (!info.IsValid)
                    items.RemoveItem(item);
            }
        }

        public override void Remove()
        {
            if (_treeItem == null || ParentItems == null)
                return;
            ParentItems.RemoveItem(_treeItem);
            Parent.Refresh();
        }

        /// <summary>
        /// A folder reads its entries again, keeping the items of entries it already shows; an
        /// image reads its file's state.
        /// </summary>
        public override void Refresh()
        {
            if (_items == null)
            {
                RefreshImage();
                return;
            }
            var known = ListChildren.OfType<ICItem>().ToDictionary(i => i._treeItem);
            var entries = new List<ICItem>();
            for (int i = 0; i < _items.Count; i++)
            {
                ITreeItem treeItem = _items.GetItem(i);
                ICItem item;
                if (!known.TryGetValue(treeItem, out item))
                {
                    ITreeItems children = null;
                    if (treeItem.IsFolder)
                        treeItem.GetChildren(out children);
                    item = new ICItem(treeItem, children, this);
                }
                item.Name = treeItem.Name;
                item.Refresh();
                entries.Add(item);
            }
            ListChildren.Clear();
            Children.Clear();
            foreach (var item in entries)
            {
                ListChildren.Add(item);
                if (item.IsTreeItem)
                    Children.Add(item);
            }
        }

        private void RefreshImage()
        {
            IImageInfo info = ImageInfo;
            if (info == null)
                return;
            info.Validate();
            ImagePath = info.Path;
            OnPropertyChanged("ImagePath");
            OnPropertyChanged("ImageFileName");
            nSize = info.Size;
            IsOrphaned = !info.IsValid;
            LMT = info.IsValid ? File.GetLastWriteTime(info.Path).ToString() : "";
            IsMounted = !string.IsNullOrEmpty(ImagePath) && EngineHelper.DaemonEngine.IsImageMounted(ImagePath);
            UpdateBoxArt(info);
        }
        #endregion

        #region Mount
        /// <summary>
        /// Mounts the image. An advanced mount with the wizard opens the mount wizard on it; the
        /// SCSI mount from the side bar (advanced, no wizard) and the plain mount go to the engine,
        /// which picks the drive (the stand-in has one kind). The new state comes back through
        /// the engine's ImageMountStateChanged.
        /// </summary>
        public override void MountImage(bool advancedMount = false, bool showWizard = true, bool fromSideBar = false)
        {
            if (IsTreeItem)
                return;
            if (advancedMount && showWizard)
            {
                ((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).HomeHost.Model.CreateAdvancedMountWizard(ImagePath);
                return;
            }
            try
            {
                EngineHelper.DaemonEngine.MountImage(ImagePath);
            }
            catch (COMException)
            {
                Refresh();
                DTMessageBox.Show(DTLocalization.GetString(4910), MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Reads the mount state again for every image of this folder and below whose path is
        /// imagePath (compared lowercased).
        /// </summary>
        public void ChangeImageMountState(string imagePath)
        {
            foreach (var item in ListChildren.OfType<ICItem>())
            {
                if (item.IsTreeItem)
                    item.ChangeImageMountState(imagePath);
                else if (item.ImagePath != null && item.ImagePath.ToLower() == imagePath)
                    item.IsMounted = EngineHelper.DaemonEngine.IsImageMounted(item.ImagePath);
            }
        }
        #endregion

        #region Box art
        /// <summary>
        /// Shows the box art window for the image and writes what is chosen to the engine.
        /// </summary>
        public void ChangeBoxArt()
        {
            IImageInfo info = ImageInfo;
            if (info == null)
                return;
            var vm = new AddChangeGameSpaceBoxArtVM();
            vm.Title = Name;
            vm.ImagePath = info.BoxArtPath ?? info.Path;
            vm.IconMedium = Icon as ImageSource;
            vm.CreateAvailableImageSources(info.BoxArtSource);
            vm.CreateAvailableImagePositions(info.BoxArtPosition);

            var window = new AddChangeGameSpaceBoxArt(vm);
            window.Owner = DTLiteUltraBaseApp.m_MainWnd;
            window.ShowDialog();
            if (window.WindowResult != MessageBoxResult.OK)
                return;

            info.BoxArtSource = vm.CurrentImageSource.Value;
            info.BoxArtPosition = vm.CurrentImagePosition.Value;
            if (vm.IsCustomBoxArt && vm.ImagePath != info.Path)
                info.BoxArtPath = vm.ImagePath;
            if (!string.IsNullOrWhiteSpace(vm.Title))
                Name = vm.Title;
            UpdateBoxArt(info);
        }

        /// <summary>
        /// A custom box art picture becomes the item's icon; otherwise the item has the default
        /// icon.
        /// </summary>
        private void UpdateBoxArt(IImageInfo info)
        {
            OnPropertyChanged("IconStretch");
            if (info.BoxArtSource == BoxArtImageSource.typeCustom && File.Exists(info.BoxArtPath))
                LoadBoxArt(info.BoxArtPath);
            else
                Icon = null;
        }

        private void LoadBoxArt(string path)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.UriSource = new Uri(path);
                image.EndInit();
                Icon = image;
            }
            catch (Exception)
            {
                Icon = null;
            }
        }
        #endregion
    }
}
