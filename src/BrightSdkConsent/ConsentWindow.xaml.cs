/*
 * Code-behind for a secondary consent window whose constructor builds its XAML layout and which
 * declares handlers for a hyperlink navigation request and for the accept and decline buttons.
 */
using JalraLia.NET.Common.View.SecondaryWindows.Base;
using System.Windows;
using System.Windows.Navigation;

namespace BrightSdkConsent
{
    /// <summary>
    /// Interaction logic for ConsentWindow.xaml
    /// </summary>
    public partial class ConsentWindow : BaseSecondaryWindow
    {
        public ConsentWindow()
        {
            // Builds the XAML-defined controls and wires their event handlers, so it must run
            // before any control is used.
            InitializeComponent();
        }


        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
        }

        private void btnAccept_Click(object sender, RoutedEventArgs e)
        {
        }


        private void btnDecline_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
