/*
 * Serves as the single view model behind the main window. It holds view/model pairs for local
 * devices, network devices, the image catalog, the wizard catalogs and network-device file
 * browsing, and moves CurrentContent between them. Menu commands and event-aggregator events both
 * lead into a few routines (ActivateWizardCatalog, ShowWizard, ShowImageCatalog and
 * OnMainGUIContentChanged), which keeps the shown page, the WizardChanged event and the removal of
 * the open wizard in step. Instance builds the object and then runs InitVM, which creates every
 * host before it subscribes to events. Network-device actions go through the shared device
 * manager, and a COMException from it is handled as the service having stopped.
 */
using DTClient.View;
using DTClient.View.ImageCatalog;
using DTClient.View.SecondaryWindows;
using DTClient.View.WizardControls;
using DTClient.ViewModel;
using DTClient.ViewModel.ImageCatalog;
using DTClient.ViewModel.ImageCatalog.Items;
using DTClient.ViewModel.NetworkDeviceFiles;
using DotNetCommon;
using DotNetCommon.App;
using DotNetCommon.Licensing;
using DotNetCommon.Structs;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.ViewModel.Wizards;
using DotNetCommon.ViewModel.Wizards.Base;
using DotNetCommon.ViewModel.Wizards.Pages;
using DotNetCommon.ViewModel.Wizards.Pages.Base;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.Utils.ExtensionMethods;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using JalraLiaBusServiceLib;
using EngineLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Window = System.Windows.Window;
using Application = System.Windows.Application;

namespace DTClient.MainWindow
{
    public class DTLiteUltraMainWindowVM : BaseMainWindowVM
    {
        private DevicesViewModel _devicesHost;
        /// <summary>
        /// The setter is private and is called only from InitVM. Its equality check means that
        /// assigning the same instance raises no PropertyChanged.
        /// </summary>
        public DevicesViewModel DevicesHost
        {
            get
            {
                return _devicesHost;
            }

            private set
            {
                if (_devicesHost == value)
                    return;
                _devicesHost = value;
                OnPropertyChanged("DevicesHost");
            }
        }

        private NetworkDevicesViewModel _networkDevicesHost;
        /// <summary>
        /// Unlike the other hosts, this one has a public setter. Swapping it also changes where the
        /// refresh, add and closing paths send their device calls.
        /// </summary>
        public NetworkDevicesViewModel NetworkDevicesHost
        {
            get
            {
                return _networkDevicesHost;
            }

            set
            {
                if (_networkDevicesHost == value)
                    return;
                _networkDevicesHost = value;
                OnPropertyChanged("NetworkDevicesHost");
            }
        }

        private ViewModelPair<CatalogListViewModel> _imageCatalogHost;
        public ViewModelPair<CatalogListViewModel> ImageCatalogHost
        {
            get
            {
                return _imageCatalogHost;
            }

            private set
            {
                if (_imageCatalogHost == value)
                    return;
                _imageCatalogHost = value;
                OnPropertyChanged("ImageCatalogHost");
            }
        }

        private ViewModelPair<DTLiteUltraWizardHost> _homeHost;
        /// <summary>
        /// Setting this also sets the base class's WizardHost to value.Model, so HomeHost.Model and
        /// WizardHost are one object. The setter reads value.Model before it raises the
        /// notification.
        /// </summary>
        public ViewModelPair<DTLiteUltraWizardHost> HomeHost
        {
            get
            {
                return _homeHost;
            }

            private set
            {
                if (_homeHost == value)
                    return;

                _homeHost = value;
                WizardHost = value.Model;
                OnPropertyChanged("HomeHost");
            }
        }

        private ViewModelPair<NetDevicesListViewModel> _netDeviceListHost;
        public ViewModelPair<NetDevicesListViewModel> NetDeviceListHost
        {
            get
            {
                return _netDeviceListHost;
            }

            private set
            {
                if (_netDeviceListHost == value)
                    return;
                _netDeviceListHost = value;
                OnPropertyChanged("NetDeviceListHost");
            }
        }

        /// <summary>
        /// Computed fresh on every read. Bindings learn of changes only through the
        /// OnUpdateIsAvailable subscription in InitVM, which raises PropertyChanged for this name.
        /// </summary>
        public bool IsUpdateAvailable
        {
            get
            {
                return BaseApp.IsUpdateAvailable();
            }
        }

        /// <summary>
        /// Backing fields for the lazily created commands. Each command getter builds its
        /// RelayCommand on first access with ?? and returns that same instance after that.
        /// </summary>
        private RelayCommand<string> _showHelp;
        private RelayCommand _checkForUpdateCommand;
        private RelayCommand _addNetworkDevice;
        private RelayCommand _refreshNetworkDevices;
        private RelayCommand _networkDevices;
        private RelayCommand _preferencesCatch;
        private RelayCommand _addDriveCommand;
        private RelayCommand _mainPageCatalogCommand;
        private RelayCommand _drivesCatalogCommand;
        private RelayCommand _settingsCatalog;
        private RelayCommand _imageEditorCatalog;
        private RelayCommand _burnCatalog;
        private RelayCommand _vhdCatalog;
        private RelayCommand _uSBCatalog;
        private RelayCommand _iSCSIView;

        /// <summary>
        /// Read from the registry on every access. A missing value counts as first run, so a fresh
        /// install gets the small minimum window size.
        /// </summary>
        private bool AppInFirstRun => RegistryHelper.GetBool("Config", "ApplicationFirstRun", true);
        private bool MenuSizeSmallOrAdaptive
        {
            get
            {
                // The menu size is stored as an int. When it is missing, it defaults to Adaptive,
                // which this property treats as small.
                MenuSize menuSize = (MenuSize)BaseApp.settings.GetInt("MenuSize", "Config", (int)MenuSize.Adaptive);
                return menuSize == MenuSize.Adaptive || menuSize == MenuSize.Small;
            }
        }
        private bool MenuSizeSmall
        {
            get
            {
                return BaseApp.settings.GetInt("MenuSize", "Config", (int)MenuSize.Adaptive) == (int)MenuSize.Small;
            }
        }
        /// <summary>
        /// Raises change notifications for both limits so the window re-reads them. InitVM wires it
        /// to OnMenuSizeChanged.
        /// </summary>
        public void MinSizeChanged()
        {
            OnPropertyChanged("MinHeight");
            OnPropertyChanged("MinWidth");
        }
        public double MinWidth
        {
            get
            {
                // The width uses the small limit for Adaptive or Small menus, but the height below
                // uses it only for Small. So with Adaptive and no first run, the width is small
                // and the height is regular.
                return MenuSizeSmallOrAdaptive || AppInFirstRun ? DTLiteMainWindow.MAIN_WINDOW_MIN_WIDTH_SMALL : DTLiteMainWindow.MAIN_WINDOW_MIN_WIDTH;
            }
        }
        public double MinHeight
        {
            get
            {
                return MenuSizeSmall || AppInFirstRun ? DTLiteMainWindow.MAIN_WINDOW_MIN_HEIGHT_SMALL : DTLiteMainWindow.MAIN_WINDOW_MIN_HEIGHT;
            }
        }
        public ICommand ShowHelpCommand
        {
            get
            {
                return _showHelp ?? (_showHelp = new RelayCommand<string>(ShowHelp));
            }
        }
        void ShowHelp(string param)
        {
            // The wizard panel's "global" help goes to the open wizard's own help; with no wizard
            // open it falls through to the help pages below.
            if (IsWizardPanelShown && param != null && param == "global" && WizardHost.CurrentWizard != null)
            {
                WizardHost.CurrentWizard.WizardHelpCommand.Execute(null);
                return;
            }

            // An open wizard whose help was not asked from the panel is named in the event;
            // otherwise wizardType stays "Sidebar".
            string wizardType = "Sidebar";
            if (WizardHost.CurrentWizard != null)
            {
                wizardType = WizardHost.CurrentWizard.WizardType.ToString();
            }
            SenderGoogleAnalytics.SendMessageEvent("Wizards", wizardType, "Help");

            // These are reference comparisons against each host's view. The ImageCatalogHost check
            // picks a help page from the type of list currently shown in the catalog.
            if (CurrentContent == ImageCatalogHost.View)
            {
                if (ImageCatalogHost.Model.CurrentList is ISCSIListViewModel)
                {
                    DSUtils.GoUrl("https://help-portal.example/advanced/iscsi");
                }

                if (ImageCatalogHost.Model.CurrentList is ICListViewModel)
                {
                    DSUtils.GoUrl("https://help-portal.example/images/images/");
                }

                if (ImageCatalogHost.Model.CurrentList is BackupListViewModel)
                {
                    DSUtils.GoUrl("https://help-portal.example/catch/backuptasks");
                }
            }
            else if (CurrentContent == NetDeviceListHost.View)
            {
                DSUtils.GoUrl("https://help-portal.example/catch/browsing");
            }
            else
            {
                DSUtils.GoUrl("https://help-portal.example/");
            }
        }

        //Menu

        #region Network

        #region Add Network Device

        public ICommand AddNetworkDeviceCommand
        {
            get
            {
                // CanExecute asks the device manager on each query, so the menu item is enabled
                // only while the service reports efsStarted.
                return _addNetworkDevice ?? (_addNetworkDevice = new RelayCommand(AddNetworkDevice, AddNetworkDeviceCanExecute));
            }
        }
        void AddNetworkDevice()
        {
            AddNetworkDeviceDialog addNetworkDeviceDialog = new AddNetworkDeviceDialog();
            addNetworkDeviceDialog.Owner = DTLiteUltraBaseApp.m_MainWnd;
            addNetworkDeviceDialog.ShowDialog();
            // Nothing happens unless the dialog closed with OK. A device picked from the list wins
            // over the typed address, and the dialog's port is used in both cases.
            if (addNetworkDeviceDialog.WindowResult == MessageBoxResult.OK)
            {
                try
                {
                    int port = addNetworkDeviceDialog.GetPort();
                    NetworkDevice? selectedDevice = addNetworkDeviceDialog.TryGetSelectedItem();
                    if (selectedDevice == null)
                    {
                        string ip = addNetworkDeviceDialog.GetIP();
                        if (!Regex.Match(ip, @"^(([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])\.){3}([0-9]|[1-9][0-9]|1[0-9]{2}|2[0-4][0-9]|25[0-5])$").Success)
                        {
                            // The DNS lookup blocks, so it runs on a new thread. The captured ip
                            // variable is overwritten with the first IPv4 address found; if there
                            // is none, the unresolved text is probed as typed.
                            new Thread(() =>
                            {
                                try
                                {
                                    IPHostEntry addresses = Dns.GetHostEntry(ip);
                                    foreach (IPAddress address in addresses.AddressList)
                                    {
                                        if (address.AddressFamily == AddressFamily.InterNetwork)
                                        {
                                            ip = address.ToString();
                                            break;
                                        }
                                    }
                                }
                                catch (SocketException ex)
                                {
                                    // Only HostNotFound stops the attempt and reports to the
                                    // devices host. Any other socket error, and any other
                                    // exception, falls through to DiscoverDevice with ip
                                    // unchanged.
                                    if (ex.ErrorCode == (int)SocketError.HostNotFound)
                                    {
                                        NetworkDevicesHost.OnDeviceNotFound(9);
                                        return;
                                    }
                                }
                                catch (Exception) { }
                                // This runs on the background thread, outside the try/catch
                                // below, so a service failure is caught here.
                                try
                                {
                                    BaseDSServiceApp.networkDeviceManager.DiscoverDevice(ip, port);
                                }
                                catch (COMException)
                                {
                                    BaseDSServiceApp.OnServiceStopped();
                                }
                            }).Start();
                        }
                        else
                        {
                            BaseDSServiceApp.networkDeviceManager.DiscoverDevice(ip, port);
                        }
                    }
                    else
                    {
                        BaseDSServiceApp.networkDeviceManager.DiscoverDevice(selectedDevice.Value.Ip, port);
                    }
                }
                catch (COMException)
                {
                    BaseDSServiceApp.OnServiceStopped();
                }
            }
        }
        bool AddNetworkDeviceCanExecute()
        {
            try
            {
                // A COMException while reading the status means the service could not be reached,
                // so the command is disabled instead of failing.
                return BaseDSServiceApp.networkDeviceManager.ServiceStatus == EFTServiceStatus.efsStarted;
            }
            catch (COMException)
            {
            }
            return false;
        }
        #endregion

        #region Refresh Network Devices

        public ICommand RefreshNetworkDevicesCommand
        {
            get
            {
                return _refreshNetworkDevices ?? (_refreshNetworkDevices = new RelayCommand(RefreshNetworkDevices, RefreshNetworkDevicesCanExecute));
            }
        }
        /// <summary>
        /// The refresh timer is restarted only after RefreshDevices returns. If the service call
        /// throws, the timer is left as it was and the stopped-service handling runs.
        /// </summary>
        void RefreshNetworkDevices()
        {
            try
            {
                BaseDSServiceApp.networkDeviceManager.RefreshDevices();
                NetworkDevicesHost.DeviceRefreshTimerInit();
            }
            catch (COMException)
            {
                BaseDSServiceApp.OnServiceStopped();
            }
        }
        bool RefreshNetworkDevicesCanExecute()
        {
            try
            {
                return BaseDSServiceApp.networkDeviceManager.ServiceStatus == EFTServiceStatus.efsStarted;
            }
            catch (COMException)
            {
            }
            return false;
        }
        #endregion

        #region NetworkDevices

        public ICommand NetworkDevicesCommand
        {
            get
            {
                return _networkDevices ?? (_networkDevices = new RelayCommand(NetworkDevices));
            }
        }
        /// <summary>
        /// Shows the wizard panel whatever ActivateWizard returns. PreferencesCatch below does the
        /// same activation but shows the panel only when it returns true.
        /// </summary>
        void NetworkDevices()
        {
            HomeHost.Model.ActivateWizard(ProjectType.enetworkdevices);
            ShowWizard();
        }
        #endregion
        #endregion

        #region Preferences
        public ICommand PreferencesCatchCommand
        {
            get
            {
                return _preferencesCatch ?? (_preferencesCatch = new RelayCommand(PreferencesCatch));
            }
        }
        void PreferencesCatch()
        {
            if (HomeHost.Model.ActivateWizard(ProjectType.enetworkdevices))
            {
                ShowWizard();
            }
        }
        #endregion

        #region Add Drive
        public ICommand AddDriveCommand
        {
            get
            {
                return _addDriveCommand ?? (_addDriveCommand = new RelayCommand(AddDrive, AddDriveCanExecute));
            }
        }
        /// <summary>
        /// The regular license check runs first. If CheckAddNewDevice refuses, no wizard is
        /// activated. Otherwise the new-drive wizard opens and any catalog selection is cleared, so
        /// it does not stay highlighted behind the wizard.
        /// </summary>
        void AddDrive()
        {
            BaseApp.m_License.CheckLicense(TCheckType.Regular);
            if (!LicenseUtils.CheckAddNewDevice())
            {
                return;
            }
            WizardHost.ActivateWizard(ProjectType.newdrive);

            ShowWizard();
            ImageCatalogHost.Model.DeselectListItems();
        }
        /// <summary>
        /// With no wizard open, adding a drive is always allowed. Otherwise it is blocked while any
        /// page of the current wizard is a ProgressPageVM whose operation is still running.
        /// </summary>
        bool AddDriveCanExecute()
        {
            if (WizardHost.CurrentWizard == null)
            {
                return true;
            }
            foreach (WizardPageViewAndModel wp in WizardHost.CurrentWizard.Pages)
            {
                ProgressPageVM progressPage = wp.Model as ProgressPageVM;
                if (progressPage != null && progressPage.IsOperationInProgress)
                {
                    return false;
                }
            }
            return true;
        }
        #endregion

        #region Menu on/off commands
        public ICommand MainPageCatalogCommand
        {
            get
            {
                return _mainPageCatalogCommand ?? (_mainPageCatalogCommand = new RelayCommand(MainPageCatalog));
            }
        }
        void MainPageCatalog()
        {
            // Each of these menu handlers only names a catalog. ActivateWizardCatalog decides
            // whether the content actually changes and whether the event fires.
            ActivateWizardCatalog(WizardCatalogType.MainPage);
        }
        public ICommand DrivesCatalogCommand
        {
            get
            {
                return _drivesCatalogCommand ?? (_drivesCatalogCommand = new RelayCommand(DrivesCatalog));
            }
        }
        void DrivesCatalog()
        {
            ActivateWizardCatalog(WizardCatalogType.DrivesCatalog);
        }
        public ICommand SettingsCatalogCommand
        {
            get
            {
                return _settingsCatalog ?? (_settingsCatalog = new RelayCommand(SettingsCatalog));
            }
        }
        void SettingsCatalog()
        {
            ActivateWizardCatalog(WizardCatalogType.SettingsCatalog);
        }
        public ICommand ImageEditorCatalogCommand
        {
            get
            {
                return _imageEditorCatalog ?? (_imageEditorCatalog = new RelayCommand(ImageEditorCatalog));
            }

        }
        void ImageEditorCatalog()
        {
            ActivateWizardCatalog(WizardCatalogType.ImageEditorCatalog);
        }
        public ICommand BurnCatalogCommand
        {
            get
            {
                return _burnCatalog ?? (_burnCatalog = new RelayCommand(BurnCatalog));
            }
        }
        void BurnCatalog()
        {
            ActivateWizardCatalog(WizardCatalogType.BurnCatalog);
        }
        public ICommand VHDCatalogCommand
        {
            get
            {
                return _vhdCatalog ?? (_vhdCatalog = new RelayCommand(VHDCatalog));
            }
        }
        void VHDCatalog()
        {
            ActivateWizardCatalog(WizardCatalogType.VHDCatalog);
        }
        public ICommand USBCatalogCommand
        {
            get
            {
                return _uSBCatalog ?? (_uSBCatalog = new RelayCommand(USBCatalog));
            }
        }
        void USBCatalog()
        {
            ActivateWizardCatalog(WizardCatalogType.USBCatalog);
        }
        #endregion

        /// <summary>
        /// Firing "License" leads to OnMainGUIContentChanged, which logs the screen. Because
        /// "License" is taken as no ProjectType name there, it also destroys the current wizard.
        /// </summary>
        protected override void ShowLicense()
        {
            CurrentContent = LicenseViewModel;
            LicenseViewModel.RefreshFeatures(true);
            EventAggregator.FireWizardChanged("License");
        }

        public ICommand CheckForUpdateCommand
        {
            get
            {
                if (_checkForUpdateCommand == null)
                {
                    _checkForUpdateCommand = new RelayCommand(CheckForUpdate);
                }
                return _checkForUpdateCommand;
            }
        }

        public void CheckForUpdate()
        {
            // Delegates to the license object. The availability flag reaches the UI only when
            // OnUpdateIsAvailable fires.
            BaseApp.m_License.CheckForUpdate();
        }


        public ICommand ISCSIViewCommand
        {
            get
            {
                return _iSCSIView ?? (_iSCSIView = new RelayCommand(ISCSIView, ISCSIViewCanExecute));
            }
        }
        void ISCSIView()
        {
            // Unlike ShowISCSITargets, this sets CurrentContent directly from the catalog model
            // and fires no WizardChanged event. ISCSIViewCanExecute always allows it.
            CurrentContent = ImageCatalogHost.Model.iscsiCatalog;
        }
        bool ISCSIViewCanExecute()
        {
            return true;
        }

        #region Preferences catalog

        private RelayCommand _preferencesGeneral;
        public ICommand PreferencesGeneralCommand
        {
            get
            {
                return _preferencesGeneral ?? (_preferencesGeneral = new RelayCommand(PreferencesGeneral));
            }
        }
        void PreferencesGeneral()
        {
            // Each preferences command opens one settings wizard through WizardHost, which is the
            // same object as HomeHost.Model, and then shows the wizard panel.
            WizardHost.ActivateWizard(ProjectType.etsGeneral);
            ShowWizard();
        }

        private RelayCommand _preferencesIntegration;
        public ICommand PreferencesIntegrationCommand
        {
            get
            {
                return _preferencesIntegration ?? (_preferencesIntegration = new RelayCommand(PreferencesIntegration));
            }
        }
        void PreferencesIntegration()
        {
            WizardHost.ActivateWizard(ProjectType.etsIntegration);
            ShowWizard();
        }

        private RelayCommand _preferencesConnection;
        public ICommand PreferencesConnectionCommand
        {
            get
            {
                return _preferencesConnection ?? (_preferencesConnection = new RelayCommand(PreferencesConnection));
            }
        }
        void PreferencesConnection()
        {
            WizardHost.ActivateWizard(ProjectType.etgConnectivityPrefs);
            ShowWizard();
        }

        private RelayCommand _preferencesConfirmation;
        public ICommand PreferencesConfirmationCommand
        {
            get
            {
                return _preferencesConfirmation ?? (_preferencesConfirmation = new RelayCommand(PreferencesConfirmation));
            }
        }
        void PreferencesConfirmation()
        {
            WizardHost.ActivateWizard(ProjectType.etsConfirmations);
            ShowWizard();
        }

        private RelayCommand _preferencesCustomFolders;
        public ICommand PreferencesCustomFoldersCommand
        {
            get
            {
                return _preferencesCustomFolders ?? (_preferencesCustomFolders = new RelayCommand(PreferencesCustomFolders));
            }
        }
        void PreferencesCustomFolders()
        {
            WizardHost.ActivateWizard(ProjectType.etsCustomisedFolderPreferenced);
            ShowWizard();
        }
        #endregion

        //Singleton pattern
        private static DTLiteUltraMainWindowVM _instance;
        public static DTLiteUltraMainWindowVM Instance
        {
            get
            {
                // _instance is assigned before InitVM runs. So any read of Instance made while
                // InitVM is still working returns this same object instead of building a second
                // one.
                if (_instance == null)
                {
                    _instance = new DTLiteUltraMainWindowVM();
                    _instance.InitVM();
                }
                return _instance;
            }
        }

        private DTLiteUltraMainWindowVM()
        {
            // Hands the user preference store to the message box type before any host is created,
            // so that dialogs shown during setup can read it.
            MessageBoxWithDoNotShowFromSettings.Preferences = BaseApp.UserPreferencesManager;
        }

        void InitVM()
        {
            DevicesHost = new DevicesViewModel();
            NetworkDevicesHost = new NetworkDevicesViewModel();

            // ShowISCSITargets and ShowBackupTasks cast ImageCatalogHost.View back to
            // DT10ImagesView. That cast holds because this is the only place the host is assigned.
            UserControl catalogView = new DT10ImagesView();
            ImageCatalogHost = new ViewModelPair<CatalogListViewModel>(catalogView, CatalogListViewModel.Instance);

            WizardContainerControl = new WizardContainer();
            NetDeviceListHost = new ViewModelPair<NetDevicesListViewModel>(new DTClient.View.NetworkDevices.NetDeviceFilesView(), NetDevicesListViewModel.Instance);

            // HomeHost pairs no view with a new wizard host. Its setter also makes that host the
            // base WizardHost, which the preference and drive commands use.
            HomeHost = new ViewModelPair<DTLiteUltraWizardHost>(null, new DTLiteUltraWizardHost());

            // When a network device stops browsing, the main page catalog is shown again.
            EventAggregator.OnNetworkDeviceStoppedBrowsing += (d) =>
            {
                MainPageCatalogCommand.Execute(null);
            };
            EventAggregator.OnBeforeMainContentChanged += OnBeforeMainContentChanged;
            EventAggregator.OnNetworkDevicePageChanged += ShowNetDeviceFiles;
            // Closing a network device page runs a full disconnect. OnBeforeMainContentChanged
            // fires this event, so leaving the device page also disconnects.
            EventAggregator.OnNetworkDevicePageClosed += DisconnectFromNetDevice;

            EventAggregator.OnShowWizardPanel += ShowWizardPanel;
            EventAggregator.OnHideWizardPanel += HideWizardPanel;
            EventAggregator.OnApplicationClosing += OnClosing;
            EventAggregator.OnMenuSizeChanged += (menuSize) =>
            {
                MinSizeChanged();
            };
            EventAggregator.OnWizardChanged += OnMainGUIContentChanged;
            // Decides where "back" from the first wizard tab leads. Nothing happens while the
            // license page is showing, and Pages[0] is read, so the wizard is expected to have at
            // least one page.
            EventAggregator.OnWizardTabMoveBack += (wizard) =>
            {
                if (wizard != null)
                {
                    if (CurrentContent == LicenseViewModel)
                        return;

                    ProjectType wizardType = wizard.WizardType;
                    bool isFirstPage = (wizard.CurrentPage == wizard.Pages[0]);

                    // Editing an image returns to the image catalog only from its first page; from
                    // later pages it takes the else branch and goes to its own catalog. Both
                    // backup wizards always return to the catalog and then open the backup page.
                    if ((wizardType == ProjectType.eeditimage && isFirstPage)
                        || wizardType == ProjectType.newbackup
                        || wizardType == ProjectType.newbackup_incremental)
                    {
                        //Move to image catalog
                        EventAggregator.FireWizardChanged("IC");
                        EventAggregator.FireWizardClosed(wizardType.ToString());
                        if (wizardType == ProjectType.newbackup_incremental || wizardType == ProjectType.newbackup)
                        {
                            CatalogListViewModel.Instance.ShowBackupPage();
                        }
                    }
                    else if (wizardType == ProjectType.eSafecopy || wizardType == ProjectType.eNetworkFileCopy)
                    {
                        EventAggregator.FireWizardChanged(WizardCatalogType.DrivesCatalog.ToString());
                        EventAggregator.FireWizardClosed(WizardCatalogType.DrivesCatalog.ToString());
                    }
                    else
                    {
                        EventAggregator.FireWizardChanged(BaseApp.GetWizardCatalogTypeFromProjectType(wizardType).ToString());
                        EventAggregator.FireWizardClosed(wizardType.ToString());
                    }
                }
            };
            EventAggregator.OnUpdateIsAvailable += () =>
            {
                OnPropertyChanged("IsUpdateAvailable");
            };
        }
        /// <summary>
        /// wizardType may be "License", "IC", a WizardCatalogType or ProjectType name, or a device
        /// id. Only the first three named values are logged as screen usage.
        /// </summary>
        public void OnMainGUIContentChanged(string wizardType)
        {
            if (wizardType == "License" || wizardType == "IC" || wizardType == "MainPage")
            {
                SenderGoogleAnalytics.SendScreenUsage(wizardType);
            }
            if (wizardType == "IC")
            {
                CurrentContent = ImageCatalogHost.View;
            }
            WizardCatalogType catalogType;
            // Parsing is case-sensitive. ActivateWizardCatalog fires WizardChanged again, which
            // re-enters this method, but the second call finds the catalog already current and
            // fires nothing, so the recursion stops after one level.
            if (Enum.TryParse(wizardType, false, out catalogType))
            {
                ActivateWizardCatalog(catalogType);
            }
            ProjectType wType;
            // Any value that is not a ProjectType name (catalog names, "IC", "License", device
            // ids) destroys the open wizard. Wizard switches keep it.
            if (!Enum.TryParse(wizardType, false, out wType))
            {
                HomeHost.Model.DestroyCurrentWizard();
            }
        }
        public void ShowWizardPanel()
        {
            CurrentContent = WizardContainerControl;
        }
        /// <summary>
        /// Hiding the panel is handled the same way as moving back from the wizard's first tab, so
        /// the handler in InitVM chooses the destination page.
        /// </summary>
        public void HideWizardPanel(DTWizardBase wizard)
        {
            EventAggregator.FireWizardTabMoveBack(wizard);
        }
        /// <summary>
        /// Runs on application closing. It disposes the network devices host and the backup
        /// catalog, then destroys every non-null wizard held by WizardHost.
        /// </summary>
        public void OnClosing()
        {
            if (NetworkDevicesHost != null)
            {
                NetworkDevicesHost.Dispose();
            }
            if (ImageCatalogHost != null)
            {
                if (ImageCatalogHost.Model != null)
                {
                    if (ImageCatalogHost.Model.backupCatalog != null)
                    {
                        ImageCatalogHost.Model.backupCatalog.Dispose();
                    }
                }
            }
            foreach (KeyValuePair<ProjectType, DTWizardBase> pair in WizardHost.Wizards)
            {
                if (pair.Value != null)
                {
                    pair.Value.Destroy();
                }
            }
        }

        public void InitFirstPage()
        {
            // Because HomeHost has no view, this compares CurrentContent with null. Whenever some
            // page is already shown, the image catalog replaces it.
            if (CurrentContent != HomeHost.View)
            {
                ShowImageCatalog();
            }
        }

        public override void SetFirstMainPage()
        {
            CurrentContent = HomeHost.View;
        }

        protected override void Refresh()
        {
            // The base refresh runs first, then the image catalog, local devices and network
            // devices in that order.
            base.Refresh();
            ImageCatalogHost.Model.Refresh();
            DevicesHost.Refresh();
            NetworkDevicesHost.Refresh();
        }

        #region Network devices
        public void ShowNetDeviceFiles(NetworkDevice device)
        {
            // Without the activated feature, the device files are never shown. The user is offered
            // a trial when one is allowed, or a purchase otherwise, and the method returns either
            // way.
            if(!BaseApp.IsFeatureActivated("catch"))
            {
                var catchFeature = BaseApp.GetFeatureByGUID("catch");
                if (DTMessageBox.Show(Application.Current.MainWindow, DTLocalization.GetString(6624),
                    DTLocalization.GetString(8973).Replace("{0}", catchFeature.GetBigName()), MessageBoxButton.OKCancel,
                    MessageBoxImage.Asterisk, DTLocalization.GetString(9120)) == MessageBoxResult.OK)
                {
                    if (BaseApp.FeatureCanBeTrial("catch"))
                    {
                        BaseApp.TryFeature("catch");
                    }
                    else
                    {
                        BaseApp.BuyFeature("catch");
                    }
                }
                return;
            }
            // If the list page is already showing files from a different device, that device is
            // disconnected before the new one replaces it. Reopening the same device keeps its
            // connection.
            if (Equals(CurrentContent, NetDeviceListHost.View))
            {
                if (NetDeviceListHost.Model.CurrentDeviceFilesVM != null)
                {
                    if (NetDeviceListHost.Model.CurrentDeviceFilesVM.Device.Id != device.Id)
                    {
                        DisconnectFromNetDevice(NetDeviceListHost.Model.CurrentDeviceFilesVM.Device);
                    }
                }
            }
            CurrentContent = NetDeviceListHost.View;
            NetDevicesListViewModel.Instance.ShowDeviceFiles(device);
            // The device id is passed as the content name, so no screen is logged. Unless the id
            // parses as a ProjectType name, the open wizard is destroyed.
            OnMainGUIContentChanged(device.Id);
        }
        public void DisconnectFromNetDevice(NetworkDevice device)
        {
            // This is decided before the tab is closed, so it reflects the device open at call
            // time. It is true only when that device is the one being closed and no wizard is
            // open.
            bool shouldReturnToMainPage = false;
            if (NetDeviceListHost.Model.CurrentDeviceFilesVM != null)
            {
                shouldReturnToMainPage = NetDeviceListHost.Model.CurrentDeviceFilesVM.Device.Id == device.Id
                    && WizardHost.CurrentWizard == null;
            }

            CloseNetDeviceFilesTab(device);
            if (CurrentContent == NetDeviceListHost.View && shouldReturnToMainPage)
            {
                MainPageCatalogCommand.Execute(null);
            }

            try
            {
                // The browse session is ended even when the tab was not showing this device. A
                // COMException here is handled as the service having stopped.
                BaseDSServiceApp.networkDeviceManager.FinishBrowse(device.Id);
            }
            catch (COMException)
            {
                BaseDSServiceApp.OnServiceStopped();
            }
        }
        public void CloseNetDeviceFilesTab(NetworkDevice device)
        {
            NetDevicesListViewModel.Instance.CloseDeviceFiles(device);
        }

        #endregion
        /// <summary>
        /// Runs before the main content changes. Closing the current device page through the event
        /// aggregator makes its subscriber, DisconnectFromNetDevice, end the browse session.
        /// </summary>
        public void OnBeforeMainContentChanged()
        {
            // If the Network Device Tree page is currently open, disconnect from the device when switching to another page
            if (CurrentContent == NetDeviceListHost.View && NetDevicesListViewModel.Instance.CurrentDeviceFilesVM != null)
            {
                EventAggregator.FireNetworkDevicePageClosed(NetDevicesListViewModel.Instance.CurrentDeviceFilesVM.Device);
            }
        }

        //MenuActivator

        public void ActivateWizardCatalog(WizardCatalogType wizardCatalogType)
        {
            // Catalog views are indexed by the enum's integer value. Choosing the same catalog
            // twice changes nothing on the second call and fires no WizardChanged event.
            if (CurrentContent != HomeHost.Model.WizardCatalogs[(int)wizardCatalogType])
            {
                CurrentContent = HomeHost.Model.WizardCatalogs[(int)wizardCatalogType];
                EventAggregator.FireWizardChanged(wizardCatalogType.ToString());
            }
        }

        protected override void HideWizardCmdExec()
        {
            // Hiding the wizard through the base command always leads to the image catalog.
            ShowImageCatalog();
        }

        public void ShowISCSITargets()
        {
            // Each of these image catalog entry points fires "IC", which again assigns the catalog
            // view and destroys any open wizard, before the view switches its own tab.
            CurrentContent = ImageCatalogHost.View;
            EventAggregator.FireWizardChanged("IC");
            ((DT10ImagesView)ImageCatalogHost.View).ShowISCSITargets();
        }
        public void ShowBackupTasks()
        {
            CurrentContent = ImageCatalogHost.View;
            EventAggregator.FireWizardChanged("IC");
            ((DT10ImagesView)ImageCatalogHost.View).ShowBackupTasks();
        }
        public void ShowImageCatalog()
        {
            // The image list is selected in the tree only when another list, such as backups or
            // iSCSI, is current, so returning here always shows images.
            CurrentContent = ImageCatalogHost.View;
            EventAggregator.FireWizardChanged("IC");
            // The image list comes back in place of another list shown there.
            if (ImageCatalogHost.Model.CurrentList != ImageCatalogHost.Model.imageCatalogVM)
                ImageCatalogHost.Model.imageCatalogVM.IsSelectedInTree = true;
        }
    }
}
