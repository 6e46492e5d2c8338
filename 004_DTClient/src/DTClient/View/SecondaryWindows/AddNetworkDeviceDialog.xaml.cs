using System.Runtime.InteropServices;
using JalraLia.NET.Common.View.SecondaryWindows.Base;
using DotNetCommon.App;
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
            try
            {
                var manager = BaseDSServiceApp.networkDeviceManager;
                for (int i = 0; i < manager.DeviceCount; i++)
                {
                    DevicesList.Items.Add(new NetworkDevice(manager.GetDevice(i)));
                }
            }
            catch (COMException)
            {
                BaseDSServiceApp.OnServiceStopped();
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
