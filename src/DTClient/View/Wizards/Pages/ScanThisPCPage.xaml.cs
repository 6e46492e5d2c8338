using System.Windows;
using System.Windows.Controls;
using DTClient.ViewModel.Wizards.Pages;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// The Scan this PC page; its view model is ScanThisPCVM, which is told the selected folders.
    /// </summary>
    public partial class ScanThisPCPage : UserControl
    {
        public ScanThisPCPage()
        {
            InitializeComponent();
        }

        private ScanThisPCVM Model
        {
            get { return DataContext as ScanThisPCVM; }
        }

        private void Folders_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Model != null)
                Model.Select(Folders.SelectedItems);
        }

        private void DeleteButton_Click(object sender, RoutedEventArgs e)
        {
            // Removing the folders from the list updates the selection through SelectionChanged.
            if (Model != null)
                Model.DeleteItem();
        }
    }
}
