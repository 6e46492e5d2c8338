using System.Windows.Controls;
using DTClient.ViewModel.ImageCatalog.Base;

namespace DTClient.View.ImageCatalog
{
    /// <summary>
    /// The iSCSI servers.
    /// </summary>
    public partial class ISCSIListView : UserControl
    {
        public ISCSIListView()
        {
            InitializeComponent();
        }

        private void ServersList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A server chosen in the list is selected in the tree too; a cleared selection changes
            // nothing.
            var server = ServersList.SelectedItem as ItemModel;
            if (server != null)
                server.IsSelectedInTree = true;
        }
    }
}
