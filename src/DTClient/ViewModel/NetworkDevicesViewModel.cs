using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.App;
using DotNetCommon.Utils;
using DotNetCommon.Structs;
using DTClient.MainWindow;

namespace DTClient.ViewModel
{
    /// <summary>
    /// The network devices the bus service knows, read again every 30 seconds and whenever the
    /// service finds a device (an added device, a refresh); browsing one opens its files page.
    /// </summary>
    public class NetworkDevicesViewModel : NotifyPropertyChangedObject, IDisposable
    {
        private readonly DispatcherTimer _refreshTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(30) };
        private RelayCommand<object> _browseDeviceCommand;
        private RelayCommand<object> _backupDeviceCommand;

        public NetworkDevicesViewModel()
        {
            Devices = new ObservableCollection<NetworkDevice>();
            _refreshTimer.Tick += (s, e) => Refresh();
            BaseDSServiceApp.ServiceStopped += () => ThreadHelper.ExecuteInMainDispatcher(Devices.Clear, false);
            BaseDSServiceApp.DevicesChanged += () => ThreadHelper.ExecuteInMainDispatcher(Refresh, false);
            Refresh();
            DeviceRefreshTimerInit();
        }

        public ObservableCollection<NetworkDevice> Devices { get; private set; }

        public ICommand BrowseDeviceCommand
        {
            get
            {
                return _browseDeviceCommand ?? (_browseDeviceCommand = new RelayCommand<object>(device =>
                {
                    if (device is NetworkDevice)
                        EventAggregator.FireNetworkDevicePageChanged((NetworkDevice)device);
                }));
            }
        }

        /// <summary>
        /// Starts a new backup task to the device (the backup wizards' licence check comes first).
        /// </summary>
        public ICommand BackupDeviceCommand
        {
            get
            {
                return _backupDeviceCommand ?? (_backupDeviceCommand = new RelayCommand<object>(device =>
                {
                    if (device is NetworkDevice)
                        DTLiteUltraMainWindowVM.Instance.HomeHost.Model.CreateNetworkBackupWizard((NetworkDevice)device);
                }));
            }
        }

        /// <summary>
        /// Reads the device list from the bus service.
        /// </summary>
        public void Refresh()
        {
            Devices.Clear();
            foreach (var device in ReadDevices())
            {
                Devices.Add(device);
            }
        }

        /// <summary>
        /// The devices the bus service knows; a stopped service is reported and gives those read
        /// before it stopped.
        /// </summary>
        public static List<NetworkDevice> ReadDevices()
        {
            var devices = new List<NetworkDevice>();
            try
            {
                var manager = BaseDSServiceApp.networkDeviceManager;
                for (int i = 0; i < manager.DeviceCount; i++)
                {
                    devices.Add(new NetworkDevice(manager.GetDevice(i)));
                }
            }
            catch (COMException)
            {
                BaseDSServiceApp.OnServiceStopped();
            }
            return devices;
        }

        /// <summary>
        /// Starts the 30-second refresh again from now.
        /// </summary>
        public void DeviceRefreshTimerInit()
        {
            _refreshTimer.Stop();
            _refreshTimer.Start();
        }

        /// <summary>
        /// A device the user added could not be found; error is the code the search ended with.
        /// May be called from any thread.
        /// </summary>
        public void OnDeviceNotFound(int error)
        {
            Tracer.TraceWrite("Network device not found, error " + error);
            ThreadHelper.ExecuteInMainDispatcher(() =>
            {
                DTMessageBox.Show(DTLocalization.GetString(9241), MessageBoxButton.OK, MessageBoxImage.Error);
            }, false);
        }

        public void Dispose()
        {
            _refreshTimer.Stop();
        }
    }
}
