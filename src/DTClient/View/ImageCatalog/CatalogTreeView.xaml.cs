using System.Windows.Controls;
using System.Windows.Input;
using DTClient.ViewModel.ImageCatalog.Base;

namespace DTClient.View.ImageCatalog
{
    /// <summary>
    /// The catalog's command buttons and its folder tree; Up and Down move the tree selection
    /// through BaseCatalogVM, wrapping at the ends.
    /// </summary>
    public partial class CatalogTreeView : UserControl
    {
        public CatalogTreeView()
        {
            InitializeComponent();
        }

        private void CatalogTree_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var catalog = DataContext as BaseCatalogVM;
            if (catalog == null || e.OriginalSource is TextBox)
                return;
            if (e.Key == Key.Up)
            {
                catalog.SelectPrevious();
                e.Handled = true;
            }
            else if (e.Key == Key.Down)
            {
                catalog.SelectNext();
                e.Handled = true;
            }
        }
    }
}
