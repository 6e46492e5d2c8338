/*
 * Message boxes with a do-not-show-again checkbox, built on DTMessageBox. The base class adds the
 * checkbox state and a WasNotShown flag, makes a DoNotShowLogicControl its content, and hides the
 * inherited static Show overloads with versions that throw, pointing callers to the Show that
 * takes a registry key. The derived class reads a flag under CONFIRMATION_REG_PATH in which true
 * means show. If the flag is false it skips the box and Show returns the caller's default result.
 * When the box closes, it stores the inverse of the checkbox. Show also clears a flag on the last
 * wait dialog while the box is up.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using JalraLia.NET.Common.DSBaseWindow;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using System;
using JalraLia.NET.Common.View.Controls;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;

namespace JalraLia.NET.Common.View.SecondaryWindows
{
    public class MessageBoxWithDoNotShowLogicBase : DTMessageBox.DTMessageBox
    {
        /// <summary>
        /// Set only when ShowDialog skipped the box because of the stored choice; Show uses it to
        /// pick its return value.
        /// </summary>
        private bool _wasNotShown;
        public bool WasNotShown
        {
            get
            { return _wasNotShown; }
            set
            {
                if (_wasNotShown == value)
                    return;
                _wasNotShown = value;
                OnPropertyChanged(nameof(WasNotShown));
            }
        }

        private bool _isDoNotRemind;
        public bool IsDoNotRemind
        {
            get => _isDoNotRemind;
            set
            {
                if (_isDoNotRemind == value)
                    return;

                _isDoNotRemind = value;
                OnPropertyChanged(nameof(IsDoNotRemind));
            }
        }

        private string _doNotRemindCheckboxText;
        public string DoNotRemindCheckboxText
        {
            get => _doNotRemindCheckboxText;
            set
            {
                if (_doNotRemindCheckboxText == value)
                    return;

                _doNotRemindCheckboxText = value;
                OnPropertyChanged(nameof(DoNotRemindCheckboxText));
            }
        }

        /// <summary>
        /// Passes MessageBoxResult.None as the base default result and makes the window its own
        /// DataContext so the checkbox control can bind to these properties.
        /// </summary>
        protected MessageBoxWithDoNotShowLogicBase(Window owner, string text, string titleText, MessageBoxButton button,
            MessageBoxImage icon, string okText, bool okIsUacButton = false, double timeout = 0.0,
            string cancelText = null, string yesText = null, string noText = null)
                : base(owner, text, titleText, button, icon, okText, okIsUacButton, timeout, MessageBoxResult.None, 
					cancelText, yesText, noText)
        {
            Content = new DoNotShowLogicControl();
            DataContext = this;
        }
        /// <summary>
        /// These throw for any caller that names this type or a derived one; being static and
        /// hidden with new, calls made through DTMessageBox still reach the base versions.
        /// </summary>
        public new static MessageBoxResult Show(Window owner, string text, string title, MessageBoxButton button,
            MessageBoxImage icon, string okText, bool btnOkIsUac = false, double timeout = 0.0,
            MessageBoxResult defResult = MessageBoxResult.None)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }
        public new static MessageBoxResult Show(Window owner, string text, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }
        public new static MessageBoxResult Show(Window owner, string text, string title, MessageBoxButton button)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }
        public new static MessageBoxResult Show(Window owner, string text, MessageBoxButton button,
            MessageBoxImage icon, string btnOkText = null)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }
        public new static MessageBoxResult Show(string text, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }
        public new static MessageBoxResult Show(string text, string title, MessageBoxButton button)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }

        public new static MessageBoxResult Show(string text, string title, MessageBoxButton button,
            MessageBoxImage icon, string btnOkText = null, bool btnOkIsUac = false)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }
        public new static MessageBoxResult Show(string text, MessageBoxButton button, MessageBoxImage icon,
            string btnOkText = null, bool btnOkIsUac = false, MessageBoxResult defResult = MessageBoxResult.None)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }

        public new static MessageBoxResult Show(string text, MessageBoxButton button)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }

        public new static MessageBoxResult Show(string text)
        {
            throw new NotImplementedException("Use Show method with a parameter to save \"Do not show\" state");
        }
    }

    public class MessageBoxWithDoNotShowLogic : MessageBoxWithDoNotShowLogicBase
    {
        public string DoNotShowRegistryKey
        {
            get => _doNotShowRegistryKey;
            set
            {
                if (_doNotShowRegistryKey == value)
                    return;

                _doNotShowRegistryKey = value;
                OnPropertyChanged(nameof(DoNotShowRegistryKey));
            }
        }
        public string DoNotShowRegistryNamespace
        {
            get => _doNotShowRegistryNamespace;
            set
            {
                if (_doNotShowRegistryNamespace == value)
                    return;

                _doNotShowRegistryNamespace = value;
                OnPropertyChanged(nameof(DoNotShowRegistryNamespace));
            }
        }

        private string _doNotShowRegistryKey;
        private string _doNotShowRegistryNamespace;

        /// <summary>
        /// Private, so instances come only from the static Show; a Question icon is swapped for the
        /// confirmation icon resource.
        /// </summary>
        private MessageBoxWithDoNotShowLogic(Window owner, string text, string title, MessageBoxButton button,
            MessageBoxImage icon, string okText, string regKey, bool okIsUacButton = false, double timeout = 0.0, 
            string cancelText = null, string yesText = null, string noText = null)
                : base(owner, text, title, button, icon, okText, okIsUacButton, timeout, 
                      cancelText, yesText, noText)
        {
            DoNotRemindCheckboxText = DTLocalization.GetString(Strings.StringId.UM_DO_NOT_REMIND_CB);
            DoNotShowRegistryKey = regKey;

            if (icon == MessageBoxImage.Question)
                ErrorIcon = Application.Current.TryFindResource("IcoConfirmation") as ImageSource;
        }

        public new void ShowDialog()
        {
            // A missing value reads as true, so the box is shown until the user opts out. When it
            // is skipped, both flags are set so Show returns defResult.
            if (RegistryHelper.GetBool(RegistryHelper.CONFIRMATION_REG_PATH, DoNotShowRegistryKey, true))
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
                                                         string regKey, MessageBoxResult defResult, 
                                                         bool btnOkIsUac = false, double timeout = 0.0,
            string okText = null, string cancelText = null, string yesText = null, string noText = null,
            string title = null, string doNotRemindCheckboxText = null)
        {
            // DialogShouldBeShown on the most recent wait dialog stays false while the box is open
            // and is set back to true afterwards, also when the box was skipped.
            if (WaitDialog.WaitDialog.LastWaitDialog != null)
                WaitDialog.WaitDialog.LastWaitDialog.DialogShouldBeShown = false;
            var msgBox = new MessageBoxWithDoNotShowLogic(owner, text, title, button, icon, okText, regKey, btnOkIsUac, 
                timeout, cancelText, yesText, noText);
            // A null argument keeps the localized text set in the constructor.
            if (doNotRemindCheckboxText != null)
                msgBox.DoNotRemindCheckboxText = doNotRemindCheckboxText;
            msgBox.ShowDialog();
            if (WaitDialog.WaitDialog.LastWaitDialog != null)
                WaitDialog.WaitDialog.LastWaitDialog.DialogShouldBeShown = true;

            if (msgBox.WasNotShown && 
                msgBox.Owner is PositionStateRememberingWindow psrwOwner)
            {
                // cleaning: removing the message box window if it was not shown and thus we don't need it
                psrwOwner.RemoveChildWindow(msgBox);
            }

            // For example, a skipped box with defResult Yes returns Yes; a box that was shown
            // returns whatever the user picked, whether or not the checkbox was checked.
            return msgBox.IsDoNotRemind && msgBox.WasNotShown ? defResult : msgBox.WindowResult;
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // The stored value is the inverse of the checkbox: checking it and confirming stores
            // false, so later calls skip the box. Cancel or None leaves the value alone, so a
            // cancelled box shows again even with the checkbox checked.
            if (WindowResult != MessageBoxResult.Cancel &&
                WindowResult != MessageBoxResult.None)
            {
                RegistryHelper.SetValue(RegistryHelper.CONFIRMATION_REG_PATH,
                                            DoNotShowRegistryKey, !IsDoNotRemind);
            }

            base.OnClosing(e);
        }
    }
}
