using System.Collections.Generic;
using JalraLia.NET.Common.Utils;
using Microsoft.Win32;

namespace DotNetCommon.Utils
{
    /// <summary>
    /// The confirmations the user can turn off, kept where the "do not remind" message boxes keep
    /// them (Config\Confirmations): true means the confirmation is shown.
    /// </summary>
    public class UserPreferences
    {
        public bool? ConfirmExitTray
        {
            get { return RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, "ConfirmExitTray", true); }
            set { RegistryHelper.SetValue(RegistryHelper.CONFIRMATION_REG_PATH, "ConfirmExitTray", value ?? true); }
        }

        /// <summary>
        /// Every confirmation stored under Config\Confirmations by name, with whether it is shown;
        /// ConfirmExitTray is listed before its box has stored it.
        /// </summary>
        public SortedDictionary<string, bool> GetConfirmations()
        {
            var confirmations = new SortedDictionary<string, bool> { { "ConfirmExitTray", ConfirmExitTray ?? true } };
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegistryHelper.strProgramKey + RegistryHelper.CONFIRMATION_REG_PATH))
            {
                if (key != null)
                {
                    foreach (string name in key.GetValueNames())
                        confirmations[name] = RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, name, true);
                }
            }
            return confirmations;
        }

        public void SetConfirmation(string name, bool shown)
        {
            RegistryHelper.SetValue(RegistryHelper.CONFIRMATION_REG_PATH, name, shown);
        }
    }
}
