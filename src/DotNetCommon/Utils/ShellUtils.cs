using JalraLia.NET.Common.Utils;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// State of the Explorer shell extensions, kept under Config: the four menu features
    /// (ShellMount, ShellMountTC, ShellEditBurn, ShellDevices), the catch menu
    /// (ShellExtensionsCatch) and whether the extension is registered (ShellExtensionsRegistered,
    /// written by whoever registers or unregisters it).
    /// </summary>
    public static class ShellUtils
    {
        private const string ConfigNamespace = "Config";
        private static readonly string[] Features = { "ShellMount", "ShellMountTC", "ShellEditBurn", "ShellDevices" };

        /// <summary>True when any of the four menu features is on.</summary>
        public static bool IsShellExtensionsEnabled()
        {
            foreach (string feature in Features)
            {
                if (RegistryHelper.GetBool(ConfigNamespace, feature, false))
                    return true;
            }
            return false;
        }

        public static bool IsCatchShellExtensionsEnabled()
        {
            return RegistryHelper.GetBool(ConfigNamespace, "ShellExtensionsCatch", false);
        }

        public static bool IsShellExtensionsRegistered()
        {
            return RegistryHelper.GetBool(ConfigNamespace, "ShellExtensionsRegistered", false);
        }

        /// <summary>
        /// True when the registration differs from what the stored flags need; enable then says
        /// whether to register (true) or unregister (false).
        /// </summary>
        public static bool IsShellExtensionsNeedChangeState(out bool enable)
        {
            enable = IsShellExtensionsEnabled() || IsCatchShellExtensionsEnabled();
            return enable != IsShellExtensionsRegistered();
        }

        /// <summary>Turns the four menu features off (the licence no longer covers them).</summary>
        public static void DisableShellExtensionsRegistration()
        {
            SetFeatures(false);
        }

        /// <summary>Turns the four menu features on (the licence has just started to cover them).</summary>
        public static void TurnOnShellExtensions()
        {
            SetFeatures(true);
        }

        private static void SetFeatures(bool on)
        {
            foreach (string feature in Features)
                RegistryHelper.SetValue(ConfigNamespace, feature, on);
        }
    }
}
