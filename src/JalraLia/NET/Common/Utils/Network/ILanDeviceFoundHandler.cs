namespace JalraLia.NET.Common.Utils.Network
{
    /// <summary>
    /// Receives the devices that NetworkHelper finds on the local network.
    /// </summary>
    public interface ILanDeviceFoundHandler
    {
        void OnLanDeviceFound(string ip, string hostName, string macAddress);
    }
}
