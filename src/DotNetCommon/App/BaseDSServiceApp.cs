using System;
using JalraLiaBusServiceLib;

namespace DotNetCommon.App
{
    /// <summary>
    /// An application that also talks to the bus service: its network device manager, and what
    /// happens when a call finds the service gone.
    /// </summary>
    public class BaseDSServiceApp : BaseApp
    {
        private static INetworkDeviceManager _networkDeviceManager;

        /// <summary>
        /// The bus service's network device manager, created on first use. Each device it finds
        /// (after a discovery or a refresh) is announced through DevicesChanged.
        /// </summary>
        public static INetworkDeviceManager networkDeviceManager
        {
            get
            {
                if (_networkDeviceManager == null)
                {
                    var manager = new NetworkDeviceManager();
                    manager.DeviceFound += device => DevicesChanged?.Invoke();
                    _networkDeviceManager = manager;
                }
                return _networkDeviceManager;
            }
        }

        /// <summary>
        /// Raised, on the thread of the call that found it, when the service found a device.
        /// </summary>
        public static event Action DevicesChanged;

        /// <summary>
        /// Raised when a call to the bus service failed because it stopped.
        /// </summary>
        public static event Action ServiceStopped;

        /// <summary>
        /// A call to the bus service failed: the manager is created again on next use and the
        /// network views are told.
        /// </summary>
        public static void OnServiceStopped()
        {
            TraceWrite("Bus service stopped");
            _networkDeviceManager = null;
            if (ServiceStopped != null)
                ServiceStopped();
        }
    }
}
