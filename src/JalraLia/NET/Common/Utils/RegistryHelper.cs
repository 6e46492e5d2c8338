/*
 * Reads and writes settings in the registry under one program key, addressed by a namespace (a
 * subkey path) and a value name. Most calls go to HKEY_CURRENT_USER through the full path in
 * `strRegKey`. The `isGlobal` overloads and some helpers open HKEY_LOCAL_MACHINE in the native
 * view of the OS. Reads fall back to the caller's default when the key or value is missing, and
 * the delete helpers swallow every exception. `strProgramKey` and `strRegKey` are public mutable
 * statics shared by every method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;


namespace JalraLia.NET.Common.Utils
{
    public class RegistryHelper
    {
        public const string GUI_NAMESPACE = "GuiNamespace";
        public const string CONFIG_NAMESPACE = "Config";
        public const string ANALYTICS_NAMESPACE = "Analytics";
        public const string NETWORK_CONFIG_NAMESPACE = "NetworkConfig";
        public const string VIEW_NAMESPACE = "View";
        public const string SKIP_VERSION = "SkipVersion";
        public const string IMPORT_PARAM = "ImportParam";
        public const string LANGUAGE = "Language";
        public const string NETWORK_DEVICE_COUNT = "NetworkDevCount";
        public const string SCROLL_STATE = "DeviceScrollState";
        public const string FAVORITES_COUNT = "FavCount";
        public const string COMMANDLINE_NAMESPACE = "CommandLine";
        public const string PROFILES_APPLIED_FOR_CONNECTED = "ProfilesAppliedForConnected";
        public const string DISABLE_GAMEPAD_FOR_VIRTUAL_GAMEPAD_MAPPING = "HideDeviceWhenVirtualControllerAdded";
        public const string USE_TURBO_FOR_CONTROLLER_BUTTON = "UseTurboForControllerButton";
        public const string TRYAPPLYLOCKEDTRIAL = "TryApplyLockedTrialResult";
        public const string REG_UNMAP_KEYBOARD_BUTTON = "UnmapForKeyboardMapping";
        public const string CONN_FAILED_FOR = "ConnFailedFor";
        public const string WIZARDS_PROFILE = "WizardProfile";
        public const string REG_UNMAP_TOUCHPAD = "UnmapTouchpad";
        public const string INPUT_DEVICES_PREFERENCE = "InputDevices";

        /// <summary>
        /// The trailing backslash lets a namespace be appended directly; an empty namespace
        /// addresses the program key itself.
        /// </summary>
        public static string strProgramKey = @"Software\JalraLia\DAEMON Tools Lite\";
        /// <summary>
        /// This is computed once, when the type is initialized. Assigning `strProgramKey` later
        /// does not change `strRegKey`.
        /// </summary>
        public static string strRegKey = @"HKEY_CURRENT_USER\" + strProgramKey;
        /// <summary>
        /// These namespaces span two levels, joined with a backslash, and work anywhere a namespace
        /// is concatenated.
        /// </summary>
        public static string CONFIRMATION_REG_PATH = @"Config\Confirmations";
        public static string ACTIVATORS_NAMESPACE = @"Config\Activators";
        public static string OVERLAY_NAMESPACE = @"Overlay";
        public static string UDP_NAMESPACE = @"Config\UDP";

        /// <summary>
        /// With `isGlobal` the value is read from HKLM; otherwise from HKCU. A value that is not a
        /// string, such as a DWORD, makes the cast throw `InvalidCastException`.
        /// </summary>
        public static string GetString(string NameSpace, string Name, string defValue, bool isGlobal = false)
        {
            CheckRegKeyIsInited();
            if(isGlobal)
            {
                RegistryKey root;
                // Choosing the view from the OS means a 32-bit process on a 64-bit system still
                // reads the 64-bit hive rather than its redirected copy.
                if (Environment.Is64BitOperatingSystem)
                    root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                else
                    root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);

                RegistryKey key;
                if (string.IsNullOrEmpty(NameSpace))
                    key = root.OpenSubKey(strProgramKey, false);
                else
                    key = root.OpenSubKey(strProgramKey + NameSpace, false);
                using (root)
                using (key)
                {
                    if (key == null)
                        return defValue;
                    return (string)key.GetValue(Name) ?? defValue;
                }
            }

            // `Registry.GetValue` returns null when the key is missing and `defValue` when only
            // the value is missing, so both cases end in `defValue`.
            var str = (string)Registry.GetValue(strRegKey + NameSpace, Name, defValue);
            return str ?? defValue;
        }

        public static void SetString(string NameSpace, string Name, string Value)
        {
            CheckRegKeyIsInited();
            // `Registry.SetValue` creates any missing keys along the path and stores a string as
            // REG_SZ; a null `Value` throws.
            Registry.SetValue(strRegKey + NameSpace, Name, Value);
        }

        /// <summary>An empty string when the value is missing.</summary>
        public static string GetString(string NameSpace, string Name)
        {
            return GetString(NameSpace, Name, string.Empty);
        }

        /// <summary>
        /// When isGlobal is true the value is written to HKLM in the native view of the OS, as
        /// GetString reads it; otherwise to HKCU.
        /// </summary>
        public static void SetString(string NameSpace, string Name, string Value, bool isGlobal)
        {
            if (!isGlobal)
            {
                SetString(NameSpace, Name, Value);
                return;
            }
            CheckRegKeyIsInited();
            // `OpenGlobalKey` creates the key when it is missing. Without write access to HKLM,
            // that call throws `UnauthorizedAccessException`.
            using (var key = OpenGlobalKey(NameSpace))
                key.SetValue(Name, Value, RegistryValueKind.String);
        }

        /// <summary>
        /// When isGlobal is true the value is read from HKLM in the native view of the OS, with
        /// the same conversion as the HKCU form.
        /// </summary>
        public static bool GetBool(string NameSpace, string Name, bool defValue, bool isGlobal)
        {
            if (!isGlobal)
                return GetBool(NameSpace, Name, defValue);
            CheckRegKeyIsInited();
            using (var root = OpenGlobalRoot())
            using (var key = root.OpenSubKey(strProgramKey + NameSpace, false))
            {
                var value = key?.GetValue(Name);
                // `Convert.ToBoolean` maps a DWORD 0 to false and any other number to true. It
                // parses the strings "True" and "False" and throws `FormatException` on other
                // text.
                return value != null ? Convert.ToBoolean(value) : defValue;
            }
        }

        /// <summary>
        /// When isGlobal is true the DWORD is written to HKLM in the native view of the OS;
        /// otherwise to HKCU.
        /// </summary>
        public static void SetValue(string NameSpace, string Name, int Value, bool isGlobal)
        {
            if (!isGlobal)
            {
                SetValue(NameSpace, Name, Value);
                return;
            }
            CheckRegKeyIsInited();
            using (var key = OpenGlobalKey(NameSpace))
                key.SetValue(Name, Value, RegistryValueKind.DWord);
        }

        /// <summary>HKLM in the native view, as GetString opens it.</summary>
        private static RegistryKey OpenGlobalRoot()
        {
            return RegistryKey.OpenBaseKey(RegistryHive.LocalMachine,
                Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32);
        }

        /// <summary>Opens the namespace under the program key in HKLM for writing, creating it when missing.</summary>
        private static RegistryKey OpenGlobalKey(string NameSpace)
        {
            // `root` is disposed here, but the returned subkey has its own handle, and the caller
            // must dispose it.
            using (var root = OpenGlobalRoot())
                return root.CreateSubKey(strProgramKey + NameSpace);
        }

        public static bool GetBool(string NameSpace, string Name, bool defValue)
        {
            CheckRegKeyIsInited();
            // A DWORD 1 reads as true and 0 as false; a missing value returns the boxed `defValue`
            // unchanged.
            var value = Registry.GetValue(strRegKey + NameSpace, Name, defValue);
            if (value != null)
                return Convert.ToBoolean(value);
            return defValue;
        }

        public static int GetValue(string NameSpace, string Name, int defValue)
        {
            CheckRegKeyIsInited();
            var value = Registry.GetValue(strRegKey + NameSpace, Name, defValue);
            // The value is unboxed to `int`, so only a DWORD reads correctly; a QWORD or string
            // throws `InvalidCastException`.
            if (value != null)
                return (int)value;
            return defValue;
        }

        public static long GetValue(string NameSpace, string Name, long defValue)
        {
            CheckRegKeyIsInited();
            // A stored DWORD comes back boxed as `int`, and unboxing it to `long` throws, so only
            // QWORD values read here. A missing value still returns `defValue`.
            var value = Registry.GetValue(strRegKey + NameSpace, Name, defValue);
            if (value != null)
                return (long)value;
            return defValue;
        }

        public static void SetValue(string NameSpace, string Name, int Value)
        {
            CheckRegKeyIsInited();
            // With no kind given, an `int` is stored as a DWORD.
            Registry.SetValue(strRegKey + NameSpace, Name, Value);
        }

        public static void SetValue(string NameSpace, string Name, long Value)
        {
            CheckRegKeyIsInited();
            Registry.SetValue(strRegKey + NameSpace, Name, Value, RegistryValueKind.QWord);
        }

        public static void SetValue(string NameSpace, string Name, bool Value)
        {
            // A bool is stored as DWORD 1 or 0, which `GetBool` converts back.
            SetValue(NameSpace, Name, Convert.ToInt32(Value));
        }

        public static bool ValueExists(string NameSpace, string Name)
        {
            // Checks HKCU only; the lookup is null both when the key and when the value is
            // missing.
            return Registry.GetValue(strRegKey + NameSpace, Name, null) != null;
        }

        public static void SetValue(string NameSpace, string Name, uint Value)
        {
            // The cast keeps all 32 bits in an unchecked context: `uint.MaxValue` becomes -1 and
            // is stored as the same DWORD.
            SetValue(NameSpace, Name, (int)Value);
        }

        /// <summary>
        /// `key` is joined to the namespace with a backslash, so it names a subkey one level below
        /// the namespace.
        /// </summary>
        public static bool KeyExists(string NameSpace, string key)
        {
            using (var subKey = Registry.CurrentUser.OpenSubKey(strProgramKey + NameSpace + @"\" + key))
                return subKey != null;
        }

        /// <summary>
        /// Nothing is created when the program key itself does not exist. A volatile key is not
        /// kept across a system restart.
        /// </summary>
        public static void CreateKey(string NameSpace, string key, bool volatileFlag = false)
        {
            using var key1 = Registry.CurrentUser.OpenSubKey(strProgramKey, true);
            if (volatileFlag)
            {
                key1?.CreateSubKey(NameSpace + @"\" + key, true, RegistryOptions.Volatile)?.Dispose();
            }
            else
                key1?.CreateSubKey(NameSpace + @"\" + key)?.Dispose();
        }

        /// <summary>
        /// Deletes the whole subtree under the program key. Any error is ignored, including a
        /// missing key.
        /// </summary>
        public static void DeleteKey(string key)
        {
            CheckRegKeyIsInited();
            try
            {
                Registry.CurrentUser.DeleteSubKeyTree(strProgramKey + @"\" + key);
            }
            catch (Exception)
            {
            }
        }

        /// <param name="NameSpace">Может быть пустым - тогда удалит значение из корневого namespace</param>
        /// <param name="Name">Имя параметра</param>
        public static void DeleteValue(string NameSpace, string Name)
        {
            CheckRegKeyIsInited();
            try
            {
                // A missing key leaves `key` null, and a missing value makes `DeleteValue` throw.
                // Both exceptions are swallowed, so the call silently does nothing.
                using var key = Registry.CurrentUser.OpenSubKey(strProgramKey + NameSpace, true);
                key.DeleteValue(Name);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Deletes the value named "r" from the HKLM key at `strPath`. A missing key is skipped,
        /// and a failure such as lacking write access is ignored.
        /// </summary>
        public static void DeleteGlobalRebootFlag(string strPath)
        {
            CheckRegKeyIsInited();
            try
            {
                RegistryKey root;
                if (Environment.Is64BitOperatingSystem)
                    root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                else
                    root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                using (root)
                using (var key1 = root.OpenSubKey(strPath, true))
                    key1?.DeleteValue("r");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Returns true when `EnableControlledFolderAccess` converts to true, so any nonzero DWORD
        /// counts. A missing value reads as 0. A missing key makes `key` null, and the resulting
        /// exception is caught and ends in false.
        /// </summary>
        public static bool GetWinDefenderControlledFolder()
        {
            try
            {
                RegistryKey root;
                if (Environment.Is64BitOperatingSystem)
                    root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                else
                    root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32);
                using (root)
                using (var key =
                    root.OpenSubKey(
                        @"SOFTWARE\Microsoft\Windows Defender\Windows Defender Exploit Guard\Controlled Folder Access",
                        false))
                    return Convert.ToBoolean(key.GetValue("EnableControlledFolderAccess", 0));
            }
            catch (Exception)
            {
                // ignored
            }
            return false;
        }

        /// <summary>
        /// Only `strRegKey` is checked, and only for being non-blank; `strProgramKey` is not
        /// checked.
        /// </summary>
        private static void CheckRegKeyIsInited()
        {
            if (string.IsNullOrWhiteSpace(strRegKey))
                throw new ArgumentException(
                    "Should init strRegKey in RegistryHelper to work with register, please contact developers. It should be inited somewhere in App.OnStartup");
        }

        /// <summary>
        /// Returns the names of the direct subkeys under the namespace in HKCU, or an empty list
        /// when that key is missing.
        /// </summary>
        public static List<string> GetRegistrySubKeys(string nameSpace)
        {
            var keyPath = strProgramKey + nameSpace;
            using (RegistryKey parentKey = Registry.CurrentUser.OpenSubKey(keyPath))
            {
                if (parentKey == null)
                    return new List<string>();
                string[] subKeys = parentKey.GetSubKeyNames();
                parentKey.Close();
                return subKeys.ToList();
            }
        }
    }
}
