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
        /// The bus service's network device manager, created on first use.
        /// </summary>
        public static INetworkDeviceManager networkDeviceManager
        {
            get { return _networkDeviceManager ?? (_networkDeviceManager = new NetworkDeviceManager()); }
        }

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
