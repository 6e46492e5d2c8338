using System.ComponentModel;
using System.Reflection;
using System.Windows;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox
{
    /// <summary>
    /// The message box with a "do not remind" checkbox whose flag lives in the user preferences
    /// instead of the registry: the flag is the bool (or bool?) property named preferenceName on
    /// Preferences, true or null meaning "show", like the confirmations of the preferences page.
    /// Ticking the box and confirming writes false, and later Show calls return defResult unseen.
    /// </summary>
    public class MessageBoxWithDoNotShowFromSettings : MessageBoxWithDoNotShowLogicBase
    {
        /// <summary>The preferences object holding the flags; set once at start-up.</summary>
        public static object Preferences { get; set; }

        public string PreferenceName { get; }

        private MessageBoxWithDoNotShowFromSettings(Window owner, string text, string title, MessageBoxButton button,
            MessageBoxImage icon, string okText, string preferenceName, bool okIsUacButton = false, double timeout = 0.0,
            string cancelText = null, string yesText = null, string noText = null)
                : base(owner, text, title, button, icon, okText, okIsUacButton, timeout, cancelText, yesText, noText)
        {
            DoNotRemindCheckboxText = DTLocalization.GetString(Strings.StringId.UM_DO_NOT_REMIND_CB);
            PreferenceName = preferenceName;
            if (icon == MessageBoxImage.Question)
                ErrorIcon = Application.Current.TryFindResource("IcoConfirmation") as System.Windows.Media.ImageSource;
        }

        private PropertyInfo PreferenceProperty =>
            Preferences?.GetType().GetProperty(PreferenceName, BindingFlags.Public | BindingFlags.Instance);

        public new void ShowDialog()
        {
            var value = PreferenceProperty?.GetValue(Preferences) as bool?;
            if (value ?? true)
            {
                base.ShowDialog();
            }
            else
            {
                WasNotShown = true;
                IsDoNotRemind = true;
            }
        }

        public new static MessageBoxResult Show(Window owner, string text, MessageBoxButton button, MessageBoxImage icon,
            string preferenceName, MessageBoxResult defResult, bool btnOkIsUac = false, double timeout = 0.0,
            string okText = null, string cancelText = null, string yesText = null, string noText = null,
            string title = null, string doNotRemindCheckboxText = null)
        {
            if (WaitDialog.WaitDialog.LastWaitDialog != null)
                WaitDialog.WaitDialog.LastWaitDialog.DialogShouldBeShown = false;
            var msgBox = new MessageBoxWithDoNotShowFromSettings(owner, text, title, button, icon, okText, preferenceName,
                btnOkIsUac, timeout, cancelText, yesText, noText);
            if (doNotRemindCheckboxText != null)
                msgBox.DoNotRemindCheckboxText = doNotRemindCheckboxText;
            msgBox.ShowDialog();
            if (WaitDialog.WaitDialog.LastWaitDialog != null)
                WaitDialog.WaitDialog.LastWaitDialog.DialogShouldBeShown = true;
            if (msgBox.WasNotShown && msgBox.Owner is DSBaseWindow.PositionStateRememberingWindow psrwOwner)
                psrwOwner.RemoveChildWindow(msgBox);

            return msgBox.IsDoNotRemind && msgBox.WasNotShown ? defResult : msgBox.WindowResult;
        }

        /// <summary>Stores !IsDoNotRemind for a confirming result; Cancel or None writes nothing.</summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            var property = PreferenceProperty;
            if (WindowResult != MessageBoxResult.Cancel && WindowResult != MessageBoxResult.None)
            {
                if (property != null && property.CanWrite)
                    property.SetValue(Preferences, !IsDoNotRemind);
                else
                    Tracer.TraceWrite("MessageBoxWithDoNotShowFromSettings: no preference " + PreferenceName);
            }
            base.OnClosing(e);
        }
    }
}
