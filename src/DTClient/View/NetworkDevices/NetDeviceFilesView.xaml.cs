using System.Windows.Controls;
using DTClient.ViewModel.NetworkDeviceFiles;

namespace DTClient.View.NetworkDevices
{
    /// <summary>
    /// The page of the network device being browsed.
    /// </summary>
    public partial class NetDeviceFilesView : UserControl
    {
        public NetDeviceFilesView()
        {
            InitializeComponent();
            DataContext = NetDevicesListViewModel.Instance;
        }
    }
}
