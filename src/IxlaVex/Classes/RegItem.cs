using Microsoft.Win32;

namespace IxlaVex.Classes
{
    /// <summary>
    /// Pairs an open registry key with a path; as a struct it is copied on assignment, so both
    /// copies share one RegistryKey handle.
    /// </summary>
    internal struct RegItem
    {
        public RegistryKey regKey;
        public string regPath;
    }
}
