using System;
using System.Security.Principal;
using Microsoft.Win32;

namespace JalraLia.NET.Common.AdminRightsFeatures
{
    /// <summary>
    /// Admin rights of the current process and the Windows version it runs on.
    /// </summary>
    public static class UACHelper
    {
        /// <summary>
        /// True when the process runs elevated, as a member of the Administrators group.
        /// </summary>
        public static bool IsAdminRights()
        {
            try
            {
                using (var identity = WindowsIdentity.GetCurrent())
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsWindows8OrHigher()
        {
            return GetWindowsVersion() >= new Version(6, 2);
        }

        public static bool IsWindows10OrHigher()
        {
            return GetWindowsVersion() >= new Version(10, 0);
        }

        /// <summary>
        /// Windows 11 still reports 10.0; it starts at build 22000.
        /// </summary>
        public static bool IsWindows11OrHigher()
        {
            return GetWindowsVersion() >= new Version(10, 0, 22000);
        }

        /// <summary>
        /// Environment.OSVersion reports 6.2 to programs without a compatibility manifest on
        /// Windows 8.1 and later, so the true version is read from the registry. Not Windows gives 0.0.
        /// </summary>
        private static Version GetWindowsVersion()
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return new Version(0, 0);
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
                {
                    if (key?.GetValue("CurrentMajorVersionNumber") is int major &&
                        key.GetValue("CurrentMinorVersionNumber") is int minor &&
                        int.TryParse(key.GetValue("CurrentBuildNumber") as string, out int build))
                        return new Version(major, minor, build);
                }
            }
            catch (Exception)
            {
                // The version below is right up to Windows 8.
            }
            return Environment.OSVersion.Version;
        }
    }
}
