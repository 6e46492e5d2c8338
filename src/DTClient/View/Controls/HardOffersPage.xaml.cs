using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using DotNetCommon;
using DotNetCommon.ViewModel.Common;

namespace DTClient.View.Controls
{
    /// <summary>
    /// The trial offer: the features that can still be tried. Trying one or closing ends the page.
    /// </summary>
    public partial class HardOffersPage : UserControl
    {
        public event Action OnFinished;

        public HardOffersPage(ObservableCollection<HardOffer> offers)
        {
            InitializeComponent();
            Offers.ItemsSource = offers;
        }

        private void TryButton_Click(object sender, RoutedEventArgs e)
        {
            BaseApp.TryFeature((string)((FrameworkElement)sender).Tag);
            Finish();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Finish();
        }

        private void Finish()
        {
            if (OnFinished != null)
                OnFinished();
        }
    }
}
