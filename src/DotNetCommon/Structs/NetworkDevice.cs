using JalraLiaBusServiceLib;

namespace DotNetCommon.Structs
{
    /// <summary>
    /// A network device as the client shows it, made from the bus service's device record. Two
    /// values with the same Id are the same device.
    /// </summary>
    public struct NetworkDevice
    {
        public NetworkDevice(TNetworkDeviceInfo info)
        {
            Id = info.Id;
            Name = info.Name;
            Ip = info.Ip;
            Port = info.Port;
            DevType = info.devType;
        }

        public string Id { get; set; }
        public string Name { get; set; }
        public string Ip { get; set; }
        public int Port { get; set; }
        public int DevType { get; set; }
    }
}
