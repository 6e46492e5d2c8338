using JalraLia.NET.Common.View.SecondaryWindows.Base;
using DTClient.ViewModel;
using DotNetCommon.Structs;

namespace DTClient.View.SecondaryWindows
{
    /// <summary>
    /// Asks for a network device to add: one of the devices the bus service found, or an address
    /// (IP or host name), with the port.
    /// </summary>
    public partial class AddNetworkDeviceDialog : BaseSecondaryWindow
    {
        public const int DEFAULT_PORT = 8888;

        public AddNetworkDeviceDialog()
        {
            InitializeComponent();
            PortBox.Text = DEFAULT_PORT.ToString();
            foreach (var device in NetworkDevicesViewModel.ReadDevices())
            {
                DevicesList.Items.Add(device);
            }
        }

        public string GetIP()
        {
            return IpBox.Text.Trim();
        }

        /// <summary>
        /// The port typed, or the default when it is not a port number.
        /// </summary>
        public int GetPort()
        {
            int port;
            return int.TryParse(PortBox.Text.Trim(), out port) && port > 0 && port < 65536 ? port : DEFAULT_PORT;
        }

        /// <summary>
        /// The device picked in the list, or null when none is picked.
        /// </summary>
        public NetworkDevice? TryGetSelectedItem()
        {
            if (DevicesList.SelectedItem is NetworkDevice)
                return (NetworkDevice)DevicesList.SelectedItem;
            return null;
        }
    }
}
