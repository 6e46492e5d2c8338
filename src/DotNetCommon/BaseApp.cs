using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using JalraLia.NET.Common.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JalraLia.NET.Common.Utils.Tracing.LogmanTracing;
using DotNetCommon.App;
using DotNetCommon.Interfaces;
using DotNetCommon.License;
using DotNetCommon.Licensing;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DotNetCommon
{
    /// <summary>
    /// The client's application: its start (one instance per user, a second start hands its
    /// command line to the first), the factories that give the program's own application, main
    /// window and wizards, the licence state and the services the windows share.
    /// </summary>
    public partial class BaseApp : Application
    {
        #region Start

        /// <summary>
        /// Gives the program's own application object.
        /// </summary>
        public static IAppFactory MainAppFactory;
        public static IMainWindowFactory MainWindowFactory;
        public static IWizardViewFactory WizardViewFactory;

        public static BaseMainWindow m_MainWnd;

        /// <summary>
        /// The product version of the running program, "major.minor.build.revision".
        /// </summary>
        public static string m_ProductVersionString = "";

        /// <summary>
        /// Set while a file dialog is open, so the main window does not react to activation.
        /// </summary>
        public static bool bFileDialogOpened;

        private const string SINGLE_INSTANCE_MUTEX = "DTLiteUltraClientInstanceMutex";
        private static Mutex _instanceMutex;
        private static ILogmanTracer _etwTracer;

        /// <summary>
        /// The actions a start with a command line asks for. A second start posts its action to the
        /// first as the RestoreWindow message's wParam and leaves the argument in
        /// CommandLine\CommandLineAddArg.
        /// </summary>
        public enum CommandLineParam
        {
            none = 0,
            tryFeature = 1,
            editImage = 2,
            burnImage = 3,
            convertImage = 4,
            createImage = 5,
            grabDiskImage = 6,
            createRamImage = 7
        }

        public static CommandLineParam commandLineParam = CommandLineParam.none;
        public static string commandLineAdditionalParam = "";

        public static void Main(string[] args)
        {
            var thrd = new Thread(() => BaseMain(args));
            thrd.SetApartmentState(ApartmentState.STA);
            thrd.Start();
        }

        /// <summary>
        /// Runs on the STA thread that Main starts. A second instance hands its command line to the
        /// running one and ends; the first creates the application and the main window and runs the
        /// message loop until the window closes.
        /// </summary>
        public static void BaseMain(string[] args)
        {
            ParseCommandLine(args);

            bool createdNew;
            _instanceMutex = new Mutex(true, SINGLE_INSTANCE_MUTEX, out createdNew);
            if (!createdNew)
            {
                TraceWrite("Another instance is running; passing the command line to it: " + commandLineParam);
                SaveCommandLineArguments();
                PostMessage(new IntPtr(HWND_BROADCAST), BaseMainWindow.RestoreWindow, (int)commandLineParam, 0);
                return;
            }

            try
            {
                FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location);
                m_ProductVersionString = fvi.ProductVersion;
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, nameof(BaseMain));
            }

            BaseApp app = MainAppFactory.CreateApp();
            app.Init();
            _etwTracer = app.GetETWTracerForCurrentApplication();
            AppDomain.CurrentDomain.UnhandledException += Tracer.CurrentDomainOnUnhandledException;
            TraceWrite("Application started, version " + m_ProductVersionString);

            BaseMainWindow window = MainWindowFactory.CreateMainWindow();
            m_MainWnd = window;
            app.MainWindow = window;
            app.Run(window);

            _instanceMutex.ReleaseMutex();
            TraceWrite("Application finished");
        }

        /// <summary>
        /// Reads "-action argument" pairs: -try, -edit, -burn, -convert, -create, -grab, -ram; -create
        /// takes any number of paths.
        /// </summary>
        public static void ParseCommandLine(string[] args)
        {
            commandLineParam = CommandLineParam.none;
            commandLineAdditionalParam = "";
            _commandLineArgs = args ?? new string[0];
            if (args == null || args.Length == 0)
                return;
            switch (args[0].TrimStart('-', '/').ToLowerInvariant())
            {
                case "try": commandLineParam = CommandLineParam.tryFeature; break;
                case "edit": commandLineParam = CommandLineParam.editImage; break;
                case "burn": commandLineParam = CommandLineParam.burnImage; break;
                case "convert": commandLineParam = CommandLineParam.convertImage; break;
                case "create": commandLineParam = CommandLineParam.createImage; break;
                case "grab": commandLineParam = CommandLineParam.grabDiskImage; break;
                case "ram": commandLineParam = CommandLineParam.createRamImage; break;
                default: return;
            }
            if (args.Length > 1)
                commandLineAdditionalParam = args[1];
        }

        private static string[] _commandLineArgs = new string[0];

        /// <summary>
        /// Leaves the action's argument where the main window reads it (CommandLine\CommandLineAddArg)
        /// and, for createImage, every path after the action as the map "0", "1", ... that it reads
        /// from CommandLine\PathsForImage.
        /// </summary>
        private static void SaveCommandLineArguments()
        {
            RegistryHelper.SetString("CommandLine", "CommandLineAddArg", commandLineAdditionalParam ?? "");
            var paths = new JObject();
            for (int i = 1; commandLineParam == CommandLineParam.createImage && i < _commandLineArgs.Length; i++)
            {
                paths[(i - 1).ToString()] = _commandLineArgs[i];
            }
            RegistryHelper.SetString("CommandLine", "PathsForImage", paths.ToString(Formatting.None));
        }

        /// <summary>
        /// Loads the application's own resources; the program's App calls InitializeComponent.
        /// </summary>
        public virtual void Init()
        {
        }

        public virtual ILogmanTracer GetETWTracerForCurrentApplication()
        {
            return null;
        }

        /// <summary>
        /// Runs once the main window has shown its content: the tray agent is started or stopped as
        /// the settings say, and an action asked on this start's command line is posted to the
        /// window the way a second start posts it.
        /// </summary>
        public virtual void FinishInitialization()
        {
            UseAgent();
            if (commandLineParam != CommandLineParam.none && m_MainWnd != null)
            {
                SaveCommandLineArguments();
                PostMessage(new System.Windows.Interop.WindowInteropHelper(m_MainWnd).Handle, BaseMainWindow.RestoreWindow, (int)commandLineParam, 0);
            }
        }

        public static void TraceWrite(string message)
        {
            Tracer.TraceWrite(message);
            if (_etwTracer != null)
            {
                try
                {
                    _etwTracer.Trace(message);
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion

        #region Tray agent

        private const string AGENT_EXE = "DTAgent.exe";

        /// <summary>
        /// Starts the tray agent when StartTrayAgent is set and it is not running; stops it when the
        /// setting is off.
        /// </summary>
        public static void UseAgent()
        {
            if (settings.GetInt("StartTrayAgent", "Config", 0) == 0)
            {
                ShutdownAgent();
                return;
            }
            if (Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(AGENT_EXE)).Length > 0)
                return;
            try
            {
                string path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AGENT_EXE);
                if (System.IO.File.Exists(path))
                    Process.Start(path);
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, nameof(UseAgent));
            }
        }

        public static void ShutdownAgent()
        {
            foreach (Process agent in Process.GetProcessesByName(System.IO.Path.GetFileNameWithoutExtension(AGENT_EXE)))
            {
                try
                {
                    agent.CloseMainWindow();
                    if (!agent.WaitForExit(3000))
                        agent.Kill();
                }
                catch (Exception ex)
                {
                    Tracer.TraceException(ex, nameof(ShutdownAgent));
                }
            }
        }

        #endregion

        #region Services

        /// <summary>
        /// How the image catalog lists its items.
        /// </summary>
        public enum ICView
        {
            DetailedMediumIcons = 0,
            LargeIcons = 1,
            List = 2
        }

        private static UserPreferences _userPreferencesManager;
        public static UserPreferences UserPreferencesManager
        {
            get { return _userPreferencesManager ?? (_userPreferencesManager = new UserPreferences()); }
        }

        private static AdminOperationsDecider _adminOperationsDecider;
        /// <summary>
        /// Operations that change the machine (shell extensions, file associations).
        /// </summary>
        public static AdminOperationsDecider AdminOperationsDecider
        {
            get { return _adminOperationsDecider ?? (_adminOperationsDecider = new AdminOperationsDecider()); }
        }

        /// <summary>
        /// The catalog of the sidebar a wizard of wizardType belongs to.
        /// </summary>
        public static WizardCatalogType GetWizardCatalogTypeFromProjectType(ProjectType wizardType)
        {
            switch (wizardType)
            {
                case ProjectType.etsGeneral:
                case ProjectType.etsIntegration:
                case ProjectType.etgConnectivityPrefs:
                case ProjectType.etsConfirmations:
                case ProjectType.etsCustomisedFolderPreferenced:
                case ProjectType.enetworkdevices:
                    return WizardCatalogType.SettingsCatalog;
                case ProjectType.newdrive:
                case ProjectType.AdvancedMount:
                case ProjectType.WinExplorerMount:
                case ProjectType.TrueCryptMountDrive:
                case ProjectType.TrueCryptMountFile:
                case ProjectType.CreateVirtualRom:
                case ProjectType.VirtualWritableROM:
                    return WizardCatalogType.DrivesCatalog;
                case ProjectType.CreateDataImage:
                case ProjectType.EditDataImage:
                case ProjectType.CreateAudioCDImage:
                case ProjectType.EditAudioCDImage:
                case ProjectType.ConvertISO2DiscImage:
                case ProjectType.Grab:
                    return WizardCatalogType.ImageEditorCatalog;
                case ProjectType.BurnISOImage:
                case ProjectType.BurnDataDVD:
                case ProjectType.BurnAudioCD:
                case ProjectType.CopyDrive:
                case ProjectType.EraseDisc:
                    return WizardCatalogType.BurnCatalog;
                case ProjectType.VHD_Create:
                case ProjectType.TrueCryptCreateFile:
                    return WizardCatalogType.VHDCatalog;
                case ProjectType.CreateBootableUSB:
                case ProjectType.Protect:
                case ProjectType.GrabUSB:
                    return WizardCatalogType.USBCatalog;
                default:
                    return WizardCatalogType.MainPage;
            }
        }

        #endregion

        #region Licence

        public static LicenseChecker m_License = new LicenseChecker();

        public static bool IsFeatureActivated(string featureGuid)
        {
            return GetFeatureByGUID(featureGuid).IsActivated;
        }

        /// <summary>
        /// A feature can be tried while it is not activated and has trial days left.
        /// </summary>
        public static bool FeatureCanBeTrial(string featureGuid)
        {
            return GetFeatureByGUID(featureGuid).CanBeTrial;
        }

        /// <summary>
        /// Asks the licence side to start the trial of the feature, then reads the licence again.
        /// </summary>
        public static void TryFeature(string featureGuid)
        {
            m_License.ActivateTrial(featureGuid);
        }

        /// <summary>
        /// Opens the purchase page of the feature.
        /// </summary>
        public static void BuyFeature(string featureGuid)
        {
            DSUtils.GoUrl("https://purchase.example/buy?feature=" + Uri.EscapeDataString(featureGuid ?? ""));
        }

        /// <summary>
        /// The feature as the last licence check reported it; a feature the check did not list is
        /// not activated and has no trial.
        /// </summary>
        public static Feature GetFeatureByGUID(string featureGuid)
        {
            return m_License.GetFeature(featureGuid);
        }

        public static bool IsUpdateAvailable()
        {
            return m_License.IsUpdateAvailable;
        }

        #endregion

        #region Native

        public enum RpcAuthnLevel
        {
            Pkt = 4
        }

        public enum RpcImpLevel
        {
            Impersonate = 3
        }

        [Flags]
        public enum EoAuthnCap
        {
            None = 0x00
        }

        [DllImport("ole32.dll")]
        public static extern int CoInitializeSecurity(IntPtr pVoid, int cAuthSvc, IntPtr asAuthSvc, IntPtr pReserved1,
            RpcAuthnLevel level, RpcImpLevel impers, IntPtr pAuthList, EoAuthnCap dwCapabilities, IntPtr pReserved3);

        public const int HWND_BROADCAST = 0xffff;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern uint RegisterWindowMessage(string lpString);

        [DllImport("user32.dll", EntryPoint = "PostMessage")]
        private static extern bool PostMessageNative(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public static bool PostMessage(IntPtr hWnd, uint msg, int wParam, int lParam)
        {
            return PostMessageNative(hWnd, msg, new IntPtr(wParam), new IntPtr(lParam));
        }

        #endregion
    }
}
