using System.Windows.Controls;
using DTClient.ViewModel.ImageCatalog;

namespace DTClient.View.ImageCatalog
{
    /// <summary>
    /// The image catalog screen.
    /// </summary>
    public partial class DT10ImagesView : UserControl
    {
        public DT10ImagesView()
        {
            InitializeComponent();
            // Every instance binds to the one shared catalog view model, so all of them show the
            // same list.
            DataContext = CatalogListViewModel.Instance;
        }

        public void ShowISCSITargets()
        {
            // Switches the shared list to the iSCSI catalog.
            CatalogListViewModel.Instance.UpdateListView(CatalogListViewModel.Instance.iscsiCatalog);
        }

        public void ShowBackupTasks()
        {
            // Leaves the list switching to the view model.
            CatalogListViewModel.Instance.ShowBackupPage();
        }
    }
}
