using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using DotNetCommon.ViewModel.Base;
using DotNetCommon.Utils;

namespace DotNetCommon
{
    /// <summary>
    /// The client's main window: its view model, the window procedure hook (a second start of the
    /// program sends RestoreWindow to bring this window back), the licence refresh and closing.
    /// </summary>
    public class BaseMainWindow : Window
    {
        /// <summary>
        /// The message a second start of the program broadcasts; its wParam is the command-line
        /// action.
        /// </summary>
        public static readonly uint RestoreWindow = BaseApp.RegisterWindowMessage("DTLiteUltraClientRestoreWindow");

        public BaseMainWindow()
        {
            SourceInitialized += OnSourceInitialized;
        }

        public BaseMainWindowVM MainWindowVM
        {
            get { return DataContext as BaseMainWindowVM; }
        }

        /// <summary>
        /// The same view model, named by its type for derived windows.
        /// </summary>
        protected BaseMainWindowVM BaseMainWindowVM
        {
            get { return MainWindowVM; }
        }

        /// <summary>
        /// Set once the window may be restored by a second start.
        /// </summary>
        public bool CanRestoreWindow { get; set; }

        public virtual void SetDataContext(BaseMainWindowVM viewModel)
        {
            DataContext = viewModel;
            viewModel.SetFirstMainPage();
        }

        public virtual bool IsFeatureActivated(string featureGuid)
        {
            return BaseApp.IsFeatureActivated(featureGuid);
        }

        /// <summary>
        /// Shows the licence state again after a licence check.
        /// </summary>
        public virtual void UpdateLicense()
        {
            if (MainWindowVM != null)
            {
                MainWindowVM.LicenseViewModel.RefreshFeatures();
                MainWindowVM.LicenseViewModel.RefreshLicenseInfo();
            }
        }

        private void OnSourceInitialized(object sender, EventArgs e)
        {
            FixMinHeightWidthAccordingToDPIAndResolution();
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (source != null)
            {
                source.AddHook(WndProc);
            }
        }

        /// <summary>
        /// Keeps the minimum size within the screen's working area.
        /// </summary>
        protected virtual void FixMinHeightWidthAccordingToDPIAndResolution()
        {
            MinWidth = Math.Min(MinWidth, SystemParameters.WorkArea.Width);
            MinHeight = Math.Min(MinHeight, SystemParameters.WorkArea.Height);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == (int)RestoreWindow && CanRestoreWindow)
            {
                RestoreFromSecondStart();
            }
            return WndProcVirtual(hwnd, msg, wParam, lParam, ref handled);
        }

        /// <summary>
        /// Brings the window back to the front.
        /// </summary>
        protected void RestoreFromSecondStart()
        {
            if (WindowState == WindowState.Minimized)
                WindowState = WindowState.Normal;
            Show();
            Activate();
        }

        protected virtual IntPtr WndProcVirtual(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// The window closes: everything that listens for the application closing is told first.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (!e.Cancel)
            {
                OnClosingAllowed();
            }
        }

        protected virtual void OnClosingAllowed()
        {
            EventAggregator.FireApplicationClosing();
        }
    }
}
