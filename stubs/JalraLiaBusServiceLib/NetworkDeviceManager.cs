// Stand-in for the bus service's network device manager COM object: the program creates this
// plain class in its place. Devices and backup task records live in memory.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JalraLiaBusServiceLib
{
    public class NetworkDeviceManager : INetworkDeviceManager
    {
        private readonly List<TNetworkDeviceInfo> _devices = new List<TNetworkDeviceInfo>();
        private readonly List<TBackupTaskInfo> _tasks = new List<TBackupTaskInfo>();

        public EFTServiceStatus ServiceStatus { get; set; } = EFTServiceStatus.efsStarted;

        /// <summary>Raised after a discovery adds or updates a device.</summary>
        public event Action<TNetworkDeviceInfo> DeviceFound;

        public int DeviceCount
        {
            get { lock (_devices) return _devices.Count; }
        }

        public TNetworkDeviceInfo GetDevice(int index)
        {
            lock (_devices) return _devices[index];
        }

        /// <summary>
        /// Records the device at ip:port; discovering the same address again keeps one record.
        /// </summary>
        public void DiscoverDevice(string ip, int port)
        {
            CheckStarted();
            var device = new TNetworkDeviceInfo { Id = ip + ":" + port, Name = ip, Ip = ip, Port = port };
            lock (_devices)
            {
                _devices.RemoveAll(d => d.Id == device.Id);
                _devices.Add(device);
            }
            DeviceFound?.Invoke(device);
        }

        /// <summary>Announces every known device again, as a new scan would.</summary>
        public void RefreshDevices()
        {
            CheckStarted();
            TNetworkDeviceInfo[] devices;
            lock (_devices) devices = _devices.ToArray();
            foreach (var device in devices)
                DeviceFound?.Invoke(device);
        }

        public void StartBrowse(string deviceId)
        {
            CheckStarted();
            lock (_devices)
            {
                if (!_devices.Any(d => d.Id == deviceId))
                    throw new ArgumentException("Unknown device " + deviceId);
            }
        }

        public void FinishBrowse(string deviceId)
        {
            // A browse session keeps nothing here.
        }

        public int BackupTaskCount
        {
            get { lock (_tasks) return _tasks.Count; }
        }

        public TBackupTaskInfo GetBackupTask(int index)
        {
            lock (_tasks) return _tasks[index];
        }

        /// <summary>Adds the task, or replaces the one with the same destination and id.</summary>
        public void SetBackupTask(TBackupTaskInfo task)
        {
            lock (_tasks)
            {
                int i = _tasks.FindIndex(t => SameTask(t, task.baseInfo.bsDestDevId, task.baseInfo.bsId));
                if (i < 0)
                    _tasks.Add(task);
                else
                    _tasks[i] = task;
            }
        }

        public void RemoveBackupTask(string destDeviceId, string taskId)
        {
            lock (_tasks) _tasks.RemoveAll(t => SameTask(t, destDeviceId, taskId));
        }

        private static bool SameTask(TBackupTaskInfo task, string destDeviceId, string taskId)
        {
            return task.baseInfo.bsDestDevId == destDeviceId && task.baseInfo.bsId == taskId;
        }

        private void CheckStarted()
        {
            // The COM service throws when it is not running; callers catch COMException.
            if (ServiceStatus != EFTServiceStatus.efsStarted)
                throw new System.Runtime.InteropServices.COMException("The service is stopped");
        }
    }
}
