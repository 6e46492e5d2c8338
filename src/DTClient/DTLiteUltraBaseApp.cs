/*
 * Startup for the client application: Main registers the app, main-window and wizard-view
 * factories, sets process-wide COM security, then runs the shared BaseMain on a separate STA
 * thread. The App subclass supplies its XAML resources, an ETW tracer and the startup theme.
 */
using DotNetCommon.App;
using DTClient.MainWindow;
using System;
using System.Threading;

namespace DTClient
{
    
    public class DTLiteUltraBaseApp : BaseDSServiceApp
    {
        /// <summary>
        /// Shadows the base property; the getter returns null when the stored window is not a
        /// DTLiteMainWindow.
        /// </summary>
        public new static DTLiteMainWindow m_MainWnd
        {
            get => DotNetCommon.BaseApp.m_MainWnd as DTLiteMainWindow; 
            set => DotNetCommon.BaseApp.m_MainWnd = value;
        }

        public static new void Main(string[] args)
        {
            // The factories are assigned before BaseMain starts, so that startup code can use
            // them.
            MainAppFactory = new DTLiteUltraAppFactory();
            MainWindowFactory = new DTLiteMainWindowFactory();
            WizardViewFactory = new DTClient.ViewFactories.DTLiteUltraWizardViewFactory();
            // Passing -1 lets COM pick the authentication services; the call must come before the
            // process marshals any COM interface, which is why it precedes BaseMain. Its result is
            // only traced.
            int secInitRes = CoInitializeSecurity(IntPtr.Zero,
                            -1,
                            IntPtr.Zero,
                            IntPtr.Zero,
                            RpcAuthnLevel.Pkt,
                            RpcImpLevel.Impersonate,
                            IntPtr.Zero,
                            EoAuthnCap.None,
                            IntPtr.Zero);
            TraceWrite("CoInitializeSecurity result: "+secInitRes);
            // WPF UI needs an STA thread; Main returns after starting it, and the foreground
            // thread keeps the process alive.
            var thrd = new Thread(() => BaseMain(args));
            thrd.SetApartmentState(ApartmentState.STA);
            thrd.Start();
        }
        /// <summary>
        /// Lowercases the path and passes it to the catalog's items model; the as cast yields null
        /// when the model is not an ICItem.
        /// </summary>
        public static void OnImageMountStateChanged(string imagePath)
        {
            (DTClient.ViewModel.ImageCatalog.CatalogListViewModel.Instance.imageCatalogVM.ItemsModel as DTClient.ViewModel.ImageCatalog.Items.ICItem).ChangeImageMountState(imagePath.ToLower());
        }
    }

    /// <summary>
    /// Interaction logic for DT10App.xaml
    /// </summary>
    public partial class App : DTLiteUltraBaseApp
    {
        public override void Init()
        {
            InitializeComponent();
        }

        public override JalraLia.NET.Common.Utils.Tracing.LogmanTracing.ILogmanTracer GetETWTracerForCurrentApplication()
        {
            return new JalraLia.NET.Common.Utils.Tracing.LogmanTracing.LiteETWTracerWrapper();
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            // Sets the theme before the base startup runs.
            DTClient.Themes.ThemeManager.Instance.SetCurrentTheme(DTClient.Themes.ThemeManager.ChangeAction.Startup);
            base.OnStartup(e);
        }
    }
}
