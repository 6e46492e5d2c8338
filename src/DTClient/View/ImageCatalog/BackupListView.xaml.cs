using System.Windows.Controls;

namespace DTClient.View.ImageCatalog
{
    /// <summary>
    /// The backup tasks.
    /// </summary>
    public partial class BackupListView : UserControl
    {
        /// <summary>
        /// Nothing beyond loading its XAML; the backup list's behaviour lives in
        /// BackupListViewModel.
        /// </summary>
        public BackupListView()
        {
            InitializeComponent();
        }
    }
}
