using System;
using System.IO;
using JalraLia.NET.Common.Utils;
using Microsoft.Win32;

namespace DotNetCommon
{
    public partial class BaseApp
    {
        /// <summary>The folders the custom folders preference page sets.</summary>
        public enum CustomFolder
        {
            Images,
            VHD,
            TC,
            VirtualBurner
        }

        /// <summary>
        /// Settings in the program's registry key through RegistryHelper; each call names the
        /// value first, then its namespace (subkey, "" for the key itself).
        /// </summary>
        public static class settings
        {
            private const string RunKey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Run";
            private const string AgentRunValue = "DTAgent";

            public static string GetString(string name, string nameSpace, string defValue)
            {
                return RegistryHelper.GetString(nameSpace, name, defValue);
            }

            public static void SetString(string name, string nameSpace, string value)
            {
                RegistryHelper.SetString(nameSpace, name, value);
            }

            public static int GetInt(string name, string nameSpace, int defValue)
            {
                return RegistryHelper.GetValue(nameSpace, name, defValue);
            }

            public static void SetInt(string name, string nameSpace, int value)
            {
                RegistryHelper.SetValue(nameSpace, name, value);
            }

            /// <summary>1 when the tray agent starts with Windows (its Run entry exists).</summary>
            public static int GetAutorun()
            {
                return Registry.GetValue(RunKey, AgentRunValue, null) != null ? 1 : 0;
            }

            /// <summary>Adds (non-zero) or removes the tray agent's Run entry.</summary>
            public static void SetAutorun(int autorun)
            {
                if (autorun != 0)
                {
                    string agent = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AGENT_EXE);
                    Registry.SetValue(RunKey, AgentRunValue, "\"" + agent + "\"");
                }
                else
                {
                    using (RegistryKey run = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
                        run?.DeleteValue(AgentRunValue, false);
                }
            }

            /// <summary>1 when the images mounted at exit are mounted again at start.</summary>
            public static int GetAutomount()
            {
                return RegistryHelper.GetValue("Config", "AutoMount", 0);
            }

            public static void SetAutomount(int automount)
            {
                RegistryHelper.SetValue("Config", "AutoMount", automount);
            }

            public static string GetDecryptedString(string name, string nameSpace, string defValue, string key)
            {
                return DotNetCommon.Utils.Settings.GetDecryptedString(name, nameSpace, defValue, key);
            }

            public static void SetEncryptedString(string name, string nameSpace, string value, string key)
            {
                DotNetCommon.Utils.Settings.SetEncryptedString(name, nameSpace, value, key);
            }
        }
    }
}
