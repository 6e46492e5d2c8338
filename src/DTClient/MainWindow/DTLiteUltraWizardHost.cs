/*
 * Hosts the Home area's wizards and decides how each one opens. It builds the seven catalog views
 * the first time they are read and tracks which one is selected, raising change notification for
 * bindings. Opening NewBackup or EditBackup first passes a licence check on the "catch" feature,
 * whether the request comes by type or from the backup entry points. Those entry points then
 * create or reuse a backup wizard, fill it from a network device or an existing backup item, and
 * pick its starting page. Creating the wizard dictionary also subscribes to engine events. After a
 * writable virtual burner image is made, the matching image catalog entry is created or updated.
 */
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Logging;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DTClient.View.WizardCatalogs;
using DTClient.ViewModel.ImageCatalog.Base;
using DTClient.ViewModel.ImageCatalog.Items;
using DTClient.ViewModel.ImageCatalog.Items.Base;
using DTClient.ViewModel.Wizards;
using DotNetCommon;
using DotNetCommon.Licensing;
using DotNetCommon.Structs;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using EngineLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace DTClient.MainWindow
{
    public partial class DTLiteUltraWizardHost : DTWizardHostBase
    {
        #region Wizard Catalog Support

        /// <summary>
        /// Stays null until WizardCatalogs is first read, then the same list and view instances are
        /// returned on every later read.
        /// </summary>
        private List<WizardCatalogBase> _wizardCatalogs;
        private WizardCatalogBase _currentWizardCatalog;

        public List<WizardCatalogBase> WizardCatalogs
        {
            get
            {
                if (_wizardCatalogs == null)
                {
                    CreateWizardCatalogs();
                }
                return _wizardCatalogs;
            }
        }

        public WizardCatalogBase CurrentWizardCatalog
        {
            get { return _currentWizardCatalog; }
            set
            {
                // Assigning the instance already selected raises no PropertyChanged, so bindings
                // are only notified on a real change.
                if (Equals(value, _currentWizardCatalog))
                    return;
                _currentWizardCatalog = value;
                OnPropertyChanged("CurrentWizardCatalog");
            }
        }

        private void CreateWizardCatalogs()
        {
            // The order here is the order anyone iterating WizardCatalogs sees.
            _wizardCatalogs = new List<WizardCatalogBase>
            {
                new MainCatalogView(),
                new DrivesCatalogView(),
                new PreferencesCatalogView(),
                new NewImageCatalogView(),
                new DiscBurnCatalogView(),
                new VirtualHDDCatalogView(),
                new USBCatalogView()
            };
        }
        #endregion

        /// <summary>
        /// Replaced by every CreateBackupWizard call that gets past the licence check, and left as
        /// it was when the check refuses.
        /// </summary>
        public SortableObservableCollection<ItemModel> _backupTasks;

        #region ToString

        /// <summary>
        /// Fixed label, so any view that shows the host through ToString displays Home.
        /// </summary>
        public override string ToString()
        {
            return "Home";
        }

        #endregion

        #region Advanced Mount Support

        /// <summary>
        /// The image decides the type: a hard-disk image opens the Explorer-style mount wizard and
        /// any other image opens advanced mount. In both cases the path is then handed to the
        /// wizard that became current.
        /// </summary>
        public void CreateAdvancedMountWizard(string imagePath)
        {
            if (DotNetCommon.Utils.EngineHelper.IsHDD(imagePath))
            {
                ActivateWizard(ProjectType.WinExplorerMount);
            }
            else // Advanced mount
            {
                ActivateWizard(ProjectType.AdvancedMount);
            }
            ((AdvancedMountWizard)CurrentWizard).SetImagePath(imagePath);
        }

        #endregion

        #region Network Backup
        /// <summary>
        /// Every way into the backup wizards (NewBackup, EditBackup) asks this first: true when the
        /// "catch" feature is activated.
        /// </summary>
        private static bool CanOpenBackupWizard()
        {
            // When the feature is not activated, no wizard opens; the user is offered a trial if
            // one is allowed, otherwise a purchase, and OK or Cancel both end with false.
            if (!BaseApp.IsFeatureActivated("catch"))
            {
                // Read only to put the feature's name into the prompt text.
                var lic = BaseApp.GetFeatureByGUID("catch");
                // The {0} placeholder in the message is replaced with the feature's big name
                // before the dialog is shown.
                if (DTMessageBox.Show(Application.Current.MainWindow,
                    DTLocalization.GetString(6624),
                    DTLocalization.GetString(8973).Replace("{0}", lic.GetBigName()),
                    MessageBoxButton.OKCancel, MessageBoxImage.Asterisk, DTLocalization.GetString(9120)) ==
                    MessageBoxResult.OK)
                {
                    // Starting a trial still returns false, so the wizard does not open in this
                    // call; launching it again runs this check anew.
                    if (BaseApp.FeatureCanBeTrial("catch"))
                    {
                        BaseApp.TryFeature("catch");
                        return false;
                    }
                    BaseApp.BuyFeature("catch");
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// The Home tiles activate wizards by type: the backup wizards only past CanOpenBackupWizard.
        /// </summary>
        public override bool ActivateWizard(ProjectType wizardType)
        {
            // A false result lets callers such as the Home tile command skip showing a page.
            if ((wizardType == ProjectType.NewBackup || wizardType == ProjectType.EditBackup) && !CanOpenBackupWizard())
                return false;
            return base.ActivateWizard(wizardType);
        }

        /// <summary>
        /// Opens a NewBackup wizard preset for one network device, after the same licence check as
        /// the other backup entry points.
        /// </summary>
        public void CreateNetworkBackupWizard(NetworkDevice device)
        {
            DTWizardBase wizard;
            if (!CanOpenBackupWizard())
                return;

            // Any existing NewBackup wizard is destroyed first, so the device is set on a newly
            // created instance rather than one left from an earlier session.
            if (Wizards.ContainsKey(ProjectType.NewBackup))
                DestroyWizard(Wizards[ProjectType.NewBackup]);

            CreateWizard(ProjectType.NewBackup, out wizard);
            ((BackupWizard)wizard).SetNetworkDevice(device);
            wizard.CurrentPage = wizard.Pages[0];
            // This overload takes the instance, not a type, so the licence gate in
            // ActivateWizard(ProjectType) is not run again; the check above covers it.
            ActivateWizard(wizard);
        }
        #endregion

        /// <summary>
        /// With no backupItem, opens NewBackup on its first page. With an item, opens EditBackup
        /// filled from that item.
        /// </summary>
        public void CreateBackupWizard(SortableObservableCollection<ItemModel> backupTasks, BaseBackupItem backupItem = null)
        {
            if (!CanOpenBackupWizard())
                return;
            _backupTasks = backupTasks;
            // Whether an item is passed picks the wizard type: EditBackup for an existing item,
            // NewBackup otherwise.
            var wizard = GetCurrentOrCreateNewWizard(backupItem != null ? ProjectType.EditBackup : ProjectType.NewBackup);
            if (backupItem != null)
            {
                // If the wizard reports it cannot close, it is not made current; a message box is
                // shown and the method ends.
                if (wizard.CanClose())
                {
                    CurrentWizard = wizard;
                    // A local BackupItem starts on page 0. A NetworkBackupItem starts on page 1,
                    // and only if SetNetworkBackupItem accepts it.
                    if (backupItem is BackupItem)
                    {
                        ((BackupWizard)wizard).SetBackupItem((BackupItem)backupItem);
                        CurrentWizard.CurrentPage = CurrentWizard.Pages[0];
                        // This path sets CurrentWizard directly instead of calling ActivateWizard,
                        // so it shows the page and raises the wizard panel itself.
                        CurrentWizard.OnShowPage(CurrentWizard.CurrentPage, null);
                        EventAggregator.FireShowWizardPanel();
                        return;
                    }
                    if (backupItem is NetworkBackupItem && ((BackupWizard)wizard).SetNetworkBackupItem((NetworkBackupItem)backupItem))
                    {
                        CurrentWizard.CurrentPage = CurrentWizard.Pages[1];
                        CurrentWizard.OnShowPage(CurrentWizard.CurrentPage, null);
                        EventAggregator.FireShowWizardPanel();
                        return;
                    }

                    // Something went wrong
                }
                else
                {
                    // The message is built by placing one localized string into the {0} of
                    // another.
                    DTMessageBox.Show(DTLocalization.GetString(8825).Replace("{0}", DTLocalization.GetString(6069)), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            else
            {
                // The licence check already ran at the top, so the instance overload is used here.
                wizard.CurrentPage = wizard.Pages[0];
                ActivateWizard(wizard);
            }
        }

        #region Protected methods

        /// <summary>
        /// Starts from an empty dictionary, and the engine event handlers are attached in the same
        /// step.
        /// </summary>
        protected override void CreateWizards()
        {
            _wizards = new Dictionary<ProjectType, DTWizardBase>();

            InitWizardEvents();
        }

        #endregion Protected methods

        #region Specific Wizard Events

        private void InitWizardEvents()
        {
            EventAggregator.OnWritableRomCreationFinished +=
                EventAggregator_WritableRomSucceded;
            EventAggregator.OnCreateTrueCryptFinished += EventAggregator_OnCreateTrueCryptSucceded;
            EventAggregator.OnCreateVHDFinished += EventAggregator_OnCreateVHDSucceded;
        }

        /// <summary>
        /// Acts only when the run was not cancelled, the view model asks for the image to be added
        /// to the catalog, and result is 0. Any other result leaves the catalog untouched.
        /// </summary>
        private void EventAggregator_WritableRomSucceded(DTWizardBase Wizard, bool bCancelled, int result)
        {
            var romVm = (Wizard as WritebleROMWizard).WritableRomVM;
            if (bCancelled == false && romVm.ShouldAddImageToIC)
            {
                if (result == 0)
                {
                    ITreeItems items;
                    EngineHelper.DaemonEngine.GetImageCatalog().GetRootFolder(out items);
                    IImageCatalog catalog = EngineHelper.DaemonEngine.GetImageCatalog();
                    ITreeItem iView = null;
                    // Looks for an entry by file name among the root folder's items; iView stays
                    // null when none has this path.
                    items.FindItem(romVm.ImagePath, FieldType.ftFileName, out iView);
                    string unique;
                    if (iView == null)
                    {
                        string name = romVm.ImageNameInIC;
                        // With no name typed, the image is named after its file, without its extension.
                        if (string.IsNullOrWhiteSpace(name))
                            name = Path.GetFileNameWithoutExtension(romVm.ImagePath);
                        // Asks for a name not already used in the root folder, starting from the
                        // wanted one.
                        items.GetUniqueName(name, out unique);
                        // AddItem fills iView through ref with the new entry, which the following
                        // steps configure.
                        catalog.AddItem(ref iView);
                    }
                    else
                    {
                        // An existing entry keeps its current name, so the rename below leaves it
                        // unchanged.
                        unique = iView.Name;
                    }
                    IImageInfo info;
                    // The path and the virtual-burner flag are set on the entry's image info and
                    // Validate is called on it; the name is written last.
                    iView.GetImageInfo(out info);
                    info.Path = romVm.ImagePath;
                    info.IsVirtualBurner = true;
                    info.Validate();
                    iView.Name = unique;
                }
            }
        }

        #endregion
        public DTLiteUltraWizardHost()
        {
        }
    }
}
