using JalraLia.NET.Common.Utils;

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
    }
}
