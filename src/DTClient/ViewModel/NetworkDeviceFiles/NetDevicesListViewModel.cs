using System.Runtime.InteropServices;
using System.Windows.Input;
using JalraLia.NET.Common.Utils.Clases;
using DotNetCommon.App;
using DotNetCommon.Utils;
using DotNetCommon.Structs;

namespace DTClient.ViewModel.NetworkDeviceFiles
{
    /// <summary>
    /// The network device being browsed: browsing starts on the bus service when its page opens.
    /// </summary>
    public class NetDevicesListViewModel : NotifyPropertyChangedObject
    {
        private static NetDevicesListViewModel _instance;
        private NetDeviceFilesVM _currentDeviceFilesVM;

        public static NetDevicesListViewModel Instance
        {
            // Created on first use and shared by every caller.
            get { return _instance ?? (_instance = new NetDevicesListViewModel()); }
        }

        private NetDevicesListViewModel()
        {
        }

        public NetDeviceFilesVM CurrentDeviceFilesVM
        {
            get { return _currentDeviceFilesVM; }
            private set
            {
                // An unchanged value raises no PropertyChanged.
                if (_currentDeviceFilesVM == value)
                    return;
                _currentDeviceFilesVM = value;
                OnPropertyChanged("CurrentDeviceFilesVM");
            }
        }

        public void ShowDeviceFiles(NetworkDevice device)
        {
            // Opening the device already shown does nothing, so browsing is not started twice.
            if (CurrentDeviceFilesVM != null && CurrentDeviceFilesVM.Device.Id == device.Id)
                return;
            try
            {
                // Browsing starts before the page is set; if the service fails, the page shown so
                // far stays.
                BaseDSServiceApp.networkDeviceManager.StartBrowse(device.Id);
            }
            catch (COMException)
            {
                BaseDSServiceApp.OnServiceStopped();
                return;
            }
            CurrentDeviceFilesVM = new NetDeviceFilesVM(device);
        }

        public void CloseDeviceFiles(NetworkDevice device)
        {
            // Only the device being shown closes the page; a close for any other device is
            // ignored.
            if (CurrentDeviceFilesVM != null && CurrentDeviceFilesVM.Device.Id == device.Id)
            {
                CurrentDeviceFilesVM = null;
            }
        }
    }

    /// <summary>
    /// The page of one browsed device.
    /// </summary>
    public class NetDeviceFilesVM : NotifyPropertyChangedObject
    {
        private RelayCommand _disconnectCommand;

        public NetDeviceFilesVM(NetworkDevice device)
        {
            Device = device;
        }

        public NetworkDevice Device { get; private set; }

        public string Name
        {
            get { return Device.Name; }
        }

        public string Ip
        {
            get { return Device.Ip; }
        }

        public ICommand DisconnectCommand
        {
            // Disconnect only raises the page-closed event; the page itself is not closed here.
            get { return _disconnectCommand ?? (_disconnectCommand = new RelayCommand(() => EventAggregator.FireNetworkDevicePageClosed(Device))); }
        }
    }
}
