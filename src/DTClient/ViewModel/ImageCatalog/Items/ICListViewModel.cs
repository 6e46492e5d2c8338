/*
 * Catalog list view model that adds side-bar mount commands, an add-images command and a
 * view-mode-dependent rename rule to ICBaseListViewModel. On construction it stores today's date
 * in settings and wires two listeners. Selection changes make both mount commands re-query
 * CanExecute. Changes on the localizable short name are re-raised as a NameShort change so
 * bindings refresh. Each command is created on first access and reused after that.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using DTClient.ViewModel.ImageCatalog.Base;
using DTClient.ViewModel.ImageCatalog.Items.Base;
using static DotNetCommon.BaseApp;
using FileTransfer;
using DotNetCommon;
using DotNetCommon.Utils;
using System.Text;
using System.ComponentModel;
using System.Collections.Specialized;
using DotNetCommon.Utils.FileTransfer;

namespace DTClient.ViewModel.ImageCatalog.Items
{
    public class ICListViewModel : ICBaseListViewModel
    {
        private Localizable _nameShort;

        public ICListViewModel(ICListViewModelFilterType type = ICListViewModelFilterType.MT_None)
            : base(type)
        {
            DateTime lastDateStartApp;
            // The setting is rewritten only when it is missing, cannot be parsed as a date, or
            // holds a day other than today, so repeated starts on one day leave it alone; the
            // value stored is the long date text of now.
            string lastDateStartAppStr = BaseApp.settings.GetString("LastDateStartApp", "", null);
            if (lastDateStartAppStr == null ||
                !DateTime.TryParse(lastDateStartAppStr, out lastDateStartApp) ||
                lastDateStartApp.Date != DateTime.Now.Date)
            {
                BaseApp.settings.SetString("LastDateStartApp", "", DateTime.Now.ToLongDateString());
            }

            SelectedItems.CollectionChanged += OnSelectedItemsChanged;

            _nameShort = new Localizable(4783);
            _nameShort.PropertyChanged += OnNameShortChanged;
         }


        public Localizable NameShort 
        { 
            get { return _nameShort; }
        }

        #region Mount
        private RelayCommand<string> _mountSCSIImageFromSideBarCommand;
        public RelayCommand<string> MountSCSIImageFromSideBarCommand
        {
            get
            {
                // Built once on first get; the CanExecute delegate passes the command parameter
                // through to CanMountSCSIImage.
                return _mountSCSIImageFromSideBarCommand ?? (_mountSCSIImageFromSideBarCommand = new RelayCommand<string>(MountSCSIImageFromSideBar, s => CanMountSCSIImage(s)));
            }
        }

        public void MountSCSIImageFromSideBar(string s)
        {
            // Acts on CurrentItem only when at least one item is selected; with an empty selection
            // the call does nothing.
            if (SelectedItems != null && SelectedItems.Count > 0)
            {
                CurrentItem.MountImage(true, false, true);
            }
        }
      

        private RelayCommand _mountImageFromSideBarCommand;
        public RelayCommand MountImageFromSideBarCommand
        {
            get
            {
                return _mountImageFromSideBarCommand ?? (_mountImageFromSideBarCommand =
                    new RelayCommand(MountImageFromSideBar, CanMountImage));
            }
        }

        public void MountImageFromSideBar()
        {
            if (SelectedItems != null && SelectedItems.Count > 0)
            {
                CurrentItem.MountImage(false, true, true);           
            }
        }
        #endregion

        #region AddImages
        private RelayCommand _addImagesICCommandDT10;
        public ICommand AddImagesICCommandDT10
        {
            // The can-execute delegate used here always returns true, so this command is enabled
            // whatever the selection.
            get { return _addImagesICCommandDT10 ?? (_addImagesICCommandDT10 = new RelayCommand(AddImagesIC, CanExecuteAddImagesICPanelCommand)); }
        }

        //DT10 Command Methods
        private bool CanExecuteAddImagesICCommand()
        {
            return !IsImage && !MultipleSelected;
        }

        private bool CanExecuteAddImagesICPanelCommand()
        {
            return true;
        }

        /// <summary>
        /// Rename needs exactly one selected item that is not orphaned; in DetailedMediumIcons mode
        /// that item must also be HDD, TC, ISCSI, ZIP or a tree item, while every other view mode
        /// skips that extra check.
        /// </summary>
        protected override bool CanExecuteRenameCommand()
        {
            return SingleSelected && !IsCurrentItemOrphaned && (ViewManager.Instance.ICViewMode != ICView.DetailedMediumIcons || 
                (ViewManager.Instance.ICViewMode == ICView.DetailedMediumIcons && (IsHDD || IsTC || IsISCSI || IsZIP || CurrentItem.IsTreeItem)));
        }
        #endregion

        /// <summary>
        /// Availability of both mount commands depends on the selection, and nothing else tells the
        /// UI to re-query CanExecute when items are added or removed.
        /// </summary>
        private void OnSelectedItemsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            MountImageFromSideBarCommand.FireCanExecuteChanged();
            MountSCSIImageFromSideBarCommand.FireCanExecuteChanged();
        }

        private void OnNameShortChanged(object sender, PropertyChangedEventArgs args)
        {
            OnPropertyChanged("NameShort");
        }
    }
}
