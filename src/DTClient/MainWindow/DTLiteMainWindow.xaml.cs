/*
 * Hosts the application's main window. After the first render it finishes app start-up, binds the
 * shared view model, may show a trial-offer overlay and, on first run, a guide overlay, and then
 * starts an asynchronous license check whose callbacks refresh license data. Command-line actions
 * are run from a restore window message that carries the action in wParam, with its argument read
 * from the registry; each action either starts a trial or purchase flow or opens a wizard through
 * the view model's WizardHost. The activation state of the "win-integration" feature is kept in a
 * field and compared on every license-ready event to switch shell extensions on or off. A static
 * routine collects video adapter and processor details through WMI and records each newly seen one
 * in the registry.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Shell;
using System.Reflection;
using System.Windows.Controls;
using JalraLia.NET.Common.Utils;
using DotNetCommon;
using DotNetCommon.App;
using DotNetCommon.License;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Common;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.MainWindow.Base;
using DTClient.View.Controls;
using DTClient.View.SecondaryWindows;
using DTClient.Themes;
using DotNetCommon.Interfaces;
using Microsoft.Win32;
using System.Timers;
using System.Windows.Media.Effects;
using System.Management;
using EngineLib;

namespace DTClient.MainWindow
{
    public partial class DTLiteMainWindow : DTLiteUltraBaseWindow
    {
        /// <summary>
        /// Sizes in device-independent pixels. During the first-run guide the window is forced to
        /// the small minimum pair, 806 x 728, and then put back to its earlier size.
        /// </summary>
        public const double MAIN_WINDOW_MIN_WIDTH_SMALL = 806.0;
        public const double MAIN_WINDOW_MIN_WIDTH = 935.0;
        public const double MAIN_WINDOW_MAX_WIDTH = 1290.0;
        public const double MAIN_WINDOW_MIN_HEIGHT_SMALL = 728.0;
        public const double MAIN_WINDOW_MIN_HEIGHT = 760.0;
        public const double MAIN_WINDOW_MAX_HEIGHT = 700.0;

        public const double CATCH_WINDOW_MIN_WIDTH = 806.0;
        public const double CATCH_WINDOW_MIN_HEIGHT = 670.0;

        public const double MAIN_WINDOW_DEFAULT_WIDTH = 954.0;
        public const double MAIN_WINDOW_DEFAULT_HEIGHT = 670.0;
        
        /// <summary>
        /// Created only on first run. It fires once and then stops and closes itself.
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Windows message sent when the DWM colorization color changes. WndProcVirtual reapplies
        /// the theme when it arrives.
        /// </summary>
        const int WM_DWMCOLORIZATIONCOLORCHANGED = 0x0320;                                                        

        /// <summary>
        /// Last known activation state of "win-integration". OnContentRendered seeds it and
        /// CheckFeatures updates it, so TurnOnShellExtensions runs only when the state goes from
        /// inactive to active.
        /// </summary>
        private bool IsIntegrationFeatureActivated;

        /// <summary>
        /// Passes null to the base window and registers itself as the app's main window at once.
        /// The title is built from the executing assembly's product version, so major 10 and minor
        /// 14 give "DAEMON Tools Lite 10.14". The rest of the setup waits for OnContentRendered.
        /// </summary>
        public DTLiteMainWindow()
            : base(null)
        {
            InitializeComponent();
            DTLiteUltraBaseApp.m_MainWnd = this;
            FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            this.Title = "DAEMON Tools Lite " + fvi.ProductMajorPart.ToString() + "." + fvi.ProductMinorPart.ToString();

            ContentRendered += OnContentRendered;
            EventAggregator.OnLicenseStateSavedAndReady += CheckFeatures;

        }

        public override bool IsFeatureActivated(string featureGuid)
        {
            return BaseMainWindowVM.LicenseViewModel.IsFeatureActivated(featureGuid);
        }

        protected override void FixMinHeightWidthAccordingToDPIAndResolution()
        {
        }

        /// <summary>
        /// Reads SystemParameters.HighContrast on every access, so it follows live changes to the
        /// system setting.
        /// </summary>
        public bool IsHighContrastTheme
        {
            get
            {
                return SystemParameters.HighContrast;
            }
        }


        /// <summary>
        /// Both handled messages return zero and leave handled unchanged, so base handling still
        /// runs.
        /// </summary>
        protected override IntPtr WndProcVirtual(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == (int)(DotNetCommon.BaseMainWindow.RestoreWindow))
            {
                // The sender packs the CommandLineParam value into wParam. The argument string
                // cannot travel in a message, so it is read from the CommandLine registry key.
                DotNetCommon.BaseApp.commandLineParam = (DotNetCommon.BaseApp.CommandLineParam)((int)wParam);
                DotNetCommon.BaseApp.commandLineAdditionalParam = RegistryHelper.GetString("CommandLine", "CommandLineAddArg");
                ExecuteCommandLineParameters();
            }
            else if (msg == WM_DWMCOLORIZATIONCOLORCHANGED)
            {
                // Any accent-color change resets the theme to Default.
                ThemeManager.Instance.SetCurrentTheme(ThemeManager.ThemeType.Default);
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Checks if must to show trial offer
        /// </summary>
        private bool NeedToShowTrialOffer()
        {
            // OfferDate holds milliseconds since the Unix epoch in UTC. If the value is missing or
            // does not parse, the method returns true, so the offer counts as due.
            double l_OfferDate;
            if (double.TryParse(RegistryHelper.GetString("Config", "OfferDate"), out l_OfferDate))
            {
                bool l_VersionDiff = (RegistryHelper.GetString("Config", "OfferProductVersion") != BaseApp.m_ProductVersionString);
                
                // For example, a stored 86400000 becomes 1970-01-02 00:00 UTC, which is converted
                // to local time before it is compared with DateTime.Now.
                DateTime offerDate = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddMilliseconds(l_OfferDate);
                offerDate = offerDate.ToLocalTime();
                // The offer is due once the saved date has passed, or when the product version
                // differs from the one recorded at the last offer.
                return (offerDate < DateTime.Now || l_VersionDiff);
            }
            return true;
        }

        /// <summary>
        /// Runs on first render and again from UpdateLicense. When an offer is due, it collects
        /// every feature that is not activated but still has trial days left and, if there is at
        /// least one, shows HardOffersPage as an overlay.
        /// </summary>
        private void CheckAndShowTrialOffer()
        {
            if (NeedToShowTrialOffer())
            {

                ObservableCollection<HardOffer> boughtOffers = new ObservableCollection<HardOffer>();

                TCheckingResultInfo l_Result = new TCheckingResultInfo();
                // Fills l_Result with a state for each feature, and FeaturesCount bounds the loop
                // that reads them.
                EngineHelper.DaemonEngine.CheckActivation(TCheckType.Regular,out l_Result);

                string l_FeatureId;
                for (int i = 0; i < l_Result.FeaturesCount; i++)
                {   
                    // The feature id arrives as a ushort array and is turned into a string.
                    l_FeatureId = DSUtils.GetStringFromUshortArray(l_Result.FeaturesStates[i].pszFeatureId);
                    if (l_Result.FeaturesStates[i].licenseStatus == FeatureLicenseStatus.flsNotActivated && l_Result.FeaturesStates[i].TrialDaysLeft > 0)
                    {
                        HardOffer l_HardOffer = new HardOffer();
                        l_HardOffer.Id = l_FeatureId;
                        boughtOffers.Add(l_HardOffer);
                    }
                }

                // If no feature qualifies, neither the offer date nor the broadcast is updated, so
                // the check runs again next time.
                if (boughtOffers.Count > 0)
                {
                    // setup last offer date
                    DateTime l_NextOfferDate = DateTime.Now.AddDays(30);
                    // Stored in the same millisecond-since-epoch form that NeedToShowTrialOffer
                    // parses, which postpones the next offer by 30 days.
                    RegistryHelper.SetString("Config", "OfferDate", (l_NextOfferDate.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds.ToString());
                    RegistryHelper.SetString("Config", "OfferProductVersion", BaseApp.m_ProductVersionString);
                    // Registering the same string name gives every process the same message id, so
                    // windows listening for it receive the broadcast with wParam 1.
                    uint l_RegisterWindowMessage = BaseApp.RegisterWindowMessage("{0096367B-A96C-4803-91A0-733D59AB6220}");
                    // HWND_BROADCAST as the window handle broadcasts the registered message to all
                    // top-level windows.
                    BaseApp.PostMessage(new IntPtr(BaseApp.HWND_BROADCAST), l_RegisterWindowMessage, 0x1, 0);

                    // The page sits over MainGrid and content stays disabled until OnFinished
                    // removes the page and enables content again.
                    HardOffersPage licensePage = new HardOffersPage(boughtOffers);
                    MainGrid.Children.Add(licensePage);
                    content.IsEnabled = false;
                    licensePage.OnFinished += () =>
                    {
                        MainGrid.Children.Remove(licensePage);
                        content.IsEnabled = true;
                    };
                }
                
            }
        }

        /// <summary>
        /// Branches on BaseApp.commandLineParam and passes commandLineAdditionalParam as the
        /// argument. tryFeature starts a trial when the feature allows one and otherwise starts a
        /// purchase. The wizard branches cast DataContext to DTLiteUltraMainWindowVM, which is only
        /// assigned in OnContentRendered. Any other value does nothing.
        /// </summary>
        public void ExecuteCommandLineParameters()
        {
            if (BaseApp.commandLineParam == BaseApp.CommandLineParam.tryFeature)
            {
                if (BaseApp.FeatureCanBeTrial(BaseApp.commandLineAdditionalParam))
                {
                    BaseApp.TryFeature(BaseApp.commandLineAdditionalParam);
                }
                else
                {
                    BaseApp.BuyFeature(BaseApp.commandLineAdditionalParam);
                }
            }
            else if (BaseApp.commandLineParam == BaseApp.CommandLineParam.editImage)
            {
                ((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).WizardHost.CreateEditImageWizard(BaseApp.commandLineAdditionalParam, ProjectType.Image);
            }
            else if (BaseApp.commandLineParam == BaseApp.CommandLineParam.burnImage)
            {
                ((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).WizardHost.CreateBurnWizard(BaseApp.commandLineAdditionalParam);
            }
            else if (BaseApp.commandLineParam == BaseApp.CommandLineParam.convertImage)
            {
                // The convert wizard takes a collection, so the single path is wrapped in one.
                StringCollection col = new StringCollection();
                col.Add(BaseApp.commandLineAdditionalParam);
                ((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).WizardHost.CreateConvertWizard(col);
            }
            else if (BaseApp.commandLineParam == BaseApp.CommandLineParam.createImage)
            {
                StringCollection col = new StringCollection();
                // The paths for a new image are stored in the registry as a serialized map keyed
                // "0", "1", and so on.
                string l_PathsStr = RegistryHelper.GetString("CommandLine", "PathsForImage");

                if (!String.IsNullOrEmpty(l_PathsStr))
                {
                    SerializableMap l_PathsMap = new SerializableMap();
                    l_PathsMap.LoadMap(l_PathsStr);

                    // Reads keys in order and stops at the first missing one. For example, keys 0,
                    // 1 and 3 yield two paths and 3 is ignored. An empty or missing string leaves
                    // the collection empty, and the wizard still opens.
                    bool flag;
                    int pc = 0;
                    do
                    {
                        flag = false;
                        string l_SinglePath;
                        if (l_PathsMap.GetValue(pc.ToString(), out l_SinglePath))
                        {
                            pc++;
                            flag = true;
                            col.Add(l_SinglePath);
                        }
                    }
                    while (flag) ;

                }

                ((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).WizardHost.CreateCreateImageWizard(col);
            }
            else if (BaseApp.commandLineParam == BaseApp.CommandLineParam.grabDiskImage)
            {
                ((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).WizardHost.CreateGrabDiskWizard(BaseApp.commandLineAdditionalParam);
            }
            else if (BaseApp.commandLineParam == BaseApp.CommandLineParam.createRamImage)
            {
                ((DTLiteUltraMainWindowVM)DTLiteUltraBaseApp.m_MainWnd.DataContext).WizardHost.CreateRamWizard(BaseApp.commandLineAdditionalParam);
            }
        }

        /// <summary>
        /// While the guide is shown, this is hooked to MouseDown so that pressing the left button
        /// anywhere drags the window.
        /// </summary>
        void DT10FirstRunGuide_MouseLeftButtonDown(object sender, MouseButtonEventArgs mouseButtonEventArgs)
        {
            if (mouseButtonEventArgs.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// The order matters here. FinishInitialization runs first, then the view model is bound,
        /// and it must be bound before ActivateWizardCatalog casts DataContext. MainGrid stays
        /// hidden while the trial offer and guide overlays are added and is shown afterwards.
        /// </summary>
        void OnContentRendered(object sender, EventArgs e)
        {
            ThemeManager.Instance.UpdateWindowColorTitle();

            ((DotNetCommon.BaseApp)Application.Current).FinishInitialization();
            SetDataContext(DTLiteUltraMainWindowVM.Instance);
            ((DTLiteUltraMainWindowVM)DataContext).ActivateWizardCatalog(WizardCatalogType.Disks2Image);

            content.ContentTemplate = (DataTemplate)this.Resources["FullWindowTemplate"];

           

            CanRestoreWindow = true;

            MainGrid.Visibility = Visibility.Hidden;

            CheckAndShowTrialOffer();
            // A missing ApplicationFirstRun value counts as true.
            if (RegistryHelper.GetBool("Config", "ApplicationFirstRun", true))
            {
                // The current size and resize mode are saved so the guide's OnFinished handler can
                // put them back.
                double curWidth = ActualWidth;
                double curHeight = ActualHeight;
                ResizeMode curResizeMode = this.ResizeMode;
                WindowState = WindowState.Normal;
                ResizeMode = ResizeMode.NoResize;


                Width = MAIN_WINDOW_MIN_WIDTH_SMALL;
                Height = MAIN_WINDOW_MIN_HEIGHT_SMALL;
                DT10FirstRunGuide guide = new DT10FirstRunGuide();



                // Only children that are enabled right now get disabled and later re-enabled, so
                // an element that was already disabled stays that way after the guide closes.
                List<UIElement> enabledChildren = new List<UIElement>();
                foreach(UIElement el in MainGrid.Children)
                {
                    if (el.IsEnabled)
                    {
                        enabledChildren.Add(el);
                        el.IsEnabled = false;
                    }
                }

                

                MainGrid.Children.Add(guide);
                KeyUp += guide.DT10FirstRunGuide_OnKeyUp;
                MouseDown += DT10FirstRunGuide_MouseLeftButtonDown;
                // Unhooks both input handlers, removes the guide, re-enables the children it
                // disabled, tells the view model the minimum size changed, and restores the saved
                // resize mode and size.
                guide.OnFinished += delegate
                    {
                        KeyUp -= guide.DT10FirstRunGuide_OnKeyUp;
                        MouseDown -= DT10FirstRunGuide_MouseLeftButtonDown;
                        MainGrid.Children.Remove(guide);
                        foreach (var el in enabledChildren)
                        {
                            el.IsEnabled = true;
                        }
                        DTLiteUltraMainWindowVM.Instance.MinSizeChanged();
                        ResizeMode = curResizeMode;
                        Width = curWidth;
                        Height = curHeight;
                        
                    };

                // A System.Timers.Timer fires on a thread-pool thread, and this handler touches no
                // WPF elements. After 3000 ms it reads the network device count and sends it as an
                // event. A COMException from the device manager is swallowed.
                _timer = new Timer(3000);
                _timer.Elapsed += new ElapsedEventHandler((object source, ElapsedEventArgs eea) =>
                    {
                        _timer.Stop();
                        _timer.Close();

                        try
                        {
                            var l_DevCount = BaseDSServiceApp.networkDeviceManager.DeviceCount;
                            SenderGoogleAnalytics.SendMessageEvent("GUI", "CatchDevices", l_DevCount.ToString(), 0);
                        }
                        catch (System.Runtime.InteropServices.COMException)
                        {
                        }
                    });
                _timer.Start();

            }

            MainGrid.Visibility = Visibility.Visible;
            

            // Writes true only when the value is absent, so an existing value is never
            // overwritten.
            if (!RegistryHelper.ValueExists("GuiNamespace", "CatchAnnouncement"))
            {
                RegistryHelper.SetValue("GuiNamespace", "CatchAnnouncement", true);
            }
            

            // Both the pre-check hook and the end-of-check delegate call UpdateLicense. They are
            // attached before CheckLicenseAsync starts, so results from the check reach them.
            BaseApp.m_License.PreCheckActivationResult += (TCheckingResultInfo result) =>
                {
                    UpdateLicense();
                };
            BaseApp.m_License.PreEndCheckUpdate = UpdateLicense;
            BaseApp.m_License.CheckLicenseAsync();

            // The HWInfo registry key is deleted on every start-up.
            RemoveObsoleteHWInfo();

            // The field is seeded before CheckFeatures runs, so a feature that is already active
            // does not call TurnOnShellExtensions at start-up. An inactive feature still disables
            // registration.
            IsIntegrationFeatureActivated = BaseApp.IsFeatureActivated("win-integration");
            CheckFeatures();
        }


        public void RemoveObsoleteHWInfo()
        {
            RegistryHelper.DeleteKey("HWInfo");
        }

        /// <summary>
        /// Queries WMI for video controllers and processors, stores each name not seen before under
        /// HWInfo in the registry, and sends an event for it. Any exception stops the rest of the
        /// method without a report.
        /// </summary>
        public static void SendHWInfo()
        {
            try
            {
                ManagementObjectSearcher mos_video = new ManagementObjectSearcher("SELECT Name, AdapterRAM FROM Win32_VideoController");
                int num_video = 0;
                foreach (ManagementObject mo in mos_video.Get())
                {
                    string Name = mo["Name"].ToString();
                    string info = Name;
                    if (mo["AdapterRAM"] != null)
                    {
                        // AdapterRAM is in bytes, so 2147483648 gives 2048 MB. When the integer
                        // part is 4095 or 0, the method looks through registry subkeys for an
                        // adapter whose description strings match Name and uses its qwMemorySize
                        // value instead.
                        double mem = double.Parse(mo["AdapterRAM"].ToString())/1024/1024;
                        if(((int)mem == 4095) || ((int)mem == 0))
                        {
                            using RegistryKey root = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Class\{4d36e968-e325-11ce-bfc1-08002be10318}");
                            try
                            {
                                string[] keys = root.GetSubKeyNames();
                                if (keys.Length > 0)
                                {
                                    foreach (string key in keys)
                                    {
                                        try
                                        {
                                            using (RegistryKey adapter = root.OpenSubKey(key))
                                            {
                                                // A missing value makes ToString throw on null. The
                                                // inner catch then skips only that subkey.
                                                string devDesc = adapter.GetValue("Device Description").ToString();
                                                string drvDesc = adapter.GetValue("DriverDesc").ToString();
                                                string adStr = adapter.GetValue("HardwareInformation.AdapterString").ToString();
                                                string ctStr = adapter.GetValue("HardwareInformation.ChipType").ToString();
                                                if((devDesc == Name)
                                                    || (drvDesc == Name)
                                                    || (adStr == Name)
                                                    || (ctStr == Name))
                                                {
                                                    Object o_mem = adapter.GetValue("HardwareInformation.qwMemorySize");
                                                    if(o_mem != null)
                                                    {
                                                        mem = double.Parse(o_mem.ToString())/1024/1024;
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception) { }
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                        // mem is appended unformatted, so fractional megabytes appear with
                        // decimals.
                        info += " " + mem.ToString() + "MB";
                    }

                    // Name is used as a registry subkey, so each adapter is stored and reported
                    // only the first time it is seen.
                    if (!RegistryHelper.KeyExists(@"HWInfo\VideoAdapters", Name))
                    {
                        RegistryHelper.SetString(@"HWInfo\VideoAdapters\" + Name, "Info", info);
                        SenderGoogleAnalytics.SendMessageEvent("GUI", "VideoAdapter", info, 0);
                    }
                    ++num_video;
                }
                // Compared with the stored Number, which defaults to 0. An event is sent only when
                // the count changes, so a machine with no adapters and no stored value sends
                // nothing.
                if (num_video != RegistryHelper.GetValue(@"HWInfo\VideoAdapters", "Number", 0))
                {
                    RegistryHelper.SetValue(@"HWInfo\VideoAdapters", "Number", num_video);
                    SenderGoogleAnalytics.SendMessageEvent("GUI", "VideoAdapterNumber", num_video.ToString(), 0);
                }
                ManagementObjectSearcher mos_cpu = new ManagementObjectSearcher("SELECT Name, MaxClockSpeed FROM Win32_Processor");
                foreach (ManagementObject mo in mos_cpu.Get())
                {
                    string Name = mo["Name"].ToString();
                    string info = Name;
                    if (mo["MaxClockSpeed"] != null)
                    {
                        double frq = double.Parse(mo["MaxClockSpeed"].ToString());
                        // MaxClockSpeed is already in MHz and is appended as it is.
                        info += " " + frq.ToString() + "MHz";
                    }

                    if (!RegistryHelper.KeyExists(@"HWInfo\Processors", Name))
                    {
                        RegistryHelper.SetString(@"HWInfo\Processors\" + Name, "Info", info);
                        SenderGoogleAnalytics.SendMessageEvent("GUI", "Processor", info, 0);
                    }
                }
            }
            catch(Exception)
            { }
        }



        protected override void OnClosingAllowed()
        {
            base.OnClosingAllowed();
        }

        /// <summary>
        /// Refreshes the feature list and license info first, so the trial-offer check that follows
        /// sees current feature states.
        /// </summary>
        public override void UpdateLicense()
        {
            MainWindowVM.LicenseViewModel.RefreshFeatures();
            MainWindowVM.LicenseViewModel.RefreshLicenseInfo();
            CheckAndShowTrialOffer();
        }

        /// <summary>
        /// When the feature is inactive, it disables registration and clears the field every time.
        /// When it is active, it turns extensions on only if the field recorded it as inactive. It
        /// then asks ShellUtils whether the registration state must change, applies that through
        /// AdminOperationsDecider, and fires the recheck event on every call.
        /// </summary>
        void CheckFeatures()
        {
            bool IsIntegrationFeatureActivatedNow = BaseApp.IsFeatureActivated("win-integration");
            if (!IsIntegrationFeatureActivatedNow)
            {
                IsIntegrationFeatureActivated = false;
                ShellUtils.DisableShellExtensionsRegistration();
            }
            else                                   
            {
                if (!IsIntegrationFeatureActivated)
                {
                    IsIntegrationFeatureActivated = true;
                    ShellUtils.TurnOnShellExtensions();       
                }
            }

            bool enable;
            if(ShellUtils.IsShellExtensionsNeedChangeState(out enable))
            {                                                     
                BaseApp.AdminOperationsDecider.RegisterShellExtensions(enable);  
            }

            EventAggregator.FireRecheckWinIntegration();
        }
    }


    /// <summary>
    /// Builds the main window for the app. The window's constructor registers itself as m_MainWnd.
    /// </summary>
    internal class DTLiteMainWindowFactory : IMainWindowFactory
    {
        public BaseMainWindow CreateMainWindow()
        {
            return new DTLiteMainWindow();
        }
    }
}
