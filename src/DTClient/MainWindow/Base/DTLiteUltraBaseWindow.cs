using System;
using System.Windows;
using DotNetCommon;
using DotNetCommon.ViewModel.Base;

namespace DTClient.MainWindow.Base
{
    /// <summary>
    /// The client's main window frame: its size and colours, and FullWindowTemplate, the layout of
    /// sidebar and content that the main window shows its view model in.
    /// </summary>
    public class DTLiteUltraBaseWindow : BaseMainWindow
    {
        /// <summary>
        /// viewModel, when given, becomes the DataContext at once; the main window sets it after
        /// its content is rendered.
        /// </summary>
        public DTLiteUltraBaseWindow(BaseMainWindowVM viewModel)
        {
            Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(
                new Uri("/DTLite;component/MainWindow/Base/DTLiteUltraBaseWindowResources.xaml", UriKind.Relative)));
            SetResourceReference(BackgroundProperty, "MainBackgroundBrush");
            SetResourceReference(ForegroundProperty, "MainForegroundBrush");
            Width = DTLiteMainWindow.MAIN_WINDOW_DEFAULT_WIDTH;
            Height = DTLiteMainWindow.MAIN_WINDOW_DEFAULT_HEIGHT;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            SetBinding(MinWidthProperty, new System.Windows.Data.Binding("MinWidth"));
            SetBinding(MinHeightProperty, new System.Windows.Data.Binding("MinHeight"));
            if (viewModel != null)
            {
                SetDataContext(viewModel);
            }
        }
    }
}
