// Stand-in for the bus service's COM type library (JalraLiaBusServiceLib): the service status,
// network device and backup task types the client uses. The service itself cannot be had here.
namespace JalraLiaBusServiceLib
{
    public enum EFTServiceStatus
    {
        efsStopped,
        efsStarted
    }

    /// <summary>
    /// A device found on the network as the service reports it; Id is unique, Ip is what
    /// discovery was given. The client wraps it in DotNetCommon.Structs.NetworkDevice.
    /// </summary>
    public struct TNetworkDeviceInfo
    {
        public string Id;
        public string Name;
        public string Ip;
        public int Port;
        public int devType;
    }

    public struct TBackupTaskBaseInfo
    {
        public string bsId;
        public string bsSourceDevId;
        public string bsDestDevId;
    }

    /// <summary>
    /// A backup task record. Times are milliseconds since 1970 UTC, dailyAt is milliseconds after
    /// midnight UTC, days a mask with bit 0 for Monday, every an interval in milliseconds. The bs*
    /// maps are serialized maps (DotNetCommon.Utils.SerializableMap).
    /// </summary>
    public struct TBackupTaskInfo
    {
        public TBackupTaskBaseInfo baseInfo;
        public string bsName;
        public string bsConnDeviceInfo;
        public string bsSource;
        public string bsDestination;
        public int devType;
        public int days;
        public int dailyAt;
        public ulong every;
        public int isStartAfterSave;
        public ulong lastTryTimeBackup;
        public ulong lastSuccTimeBackup;
        public int currStatus;
        public int lastStatus;
        public int lastStatusErr;
        public int currPercentage;
        public int isEnabled;
    }

    public interface INetworkDeviceManager
    {
        EFTServiceStatus ServiceStatus { get; }
        int DeviceCount { get; }
        TNetworkDeviceInfo GetDevice(int index);
        void DiscoverDevice(string ip, int port);
        void RefreshDevices();
        void StartBrowse(string deviceId);
        void FinishBrowse(string deviceId);
        int BackupTaskCount { get; }
        TBackupTaskInfo GetBackupTask(int index);
        void SetBackupTask(TBackupTaskInfo task);
        void RemoveBackupTask(string destDeviceId, string taskId);
    }
}
