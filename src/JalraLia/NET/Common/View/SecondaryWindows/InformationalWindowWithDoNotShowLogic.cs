/*
 * Base for informational dialogs with a do-not-remind checkbox whose choice is kept in the
 * registry under a value name that each subclass supplies. The window is its own DataContext, and
 * its properties raise change notifications so the bindings follow them. ShowDialog reads the
 * stored flag and does not show the window when the flag is true. Closing with a result other than
 * Cancel or None writes the checkbox state back. The constructor sets the defaults: localized
 * checkbox text, the information icon, the OK text and the window title.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using JalraLia.NET.Common.DSBaseWindow;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.View.SecondaryWindows.Base;
using JalraLia.NET.Common.View.SecondaryWindows.WaitDialog;

namespace JalraLia.NET.Common.View.SecondaryWindows
{
    public abstract class InformationalWindowWithDoNotShowLogic : BaseSecondaryWindow
    {
        #region Fields
        private bool _isDoNotRemind;
        private string _doNotRemindCheckboxText;
        private string _messageText;
        private ImageSource _messageIcon;
        private string _messageTitle;
        private string _oKButtonText;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Registry value name read and written under "GuiNamespace"; a stored true means the
        /// dialog is not shown.
        /// </summary>
        protected abstract string DoNotShowRegistryKey { get; }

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

        public string MessageText
        {
            get => _messageText;
            set
            {
                if (_messageText == value)
                    return;

                _messageText = value;
                OnPropertyChanged(nameof(MessageText));
            }
        }

        public ImageSource MessageIcon
        {
            get => _messageIcon;
            set
            {
                if (_messageIcon == value)
                    return;

                _messageIcon = value;
                OnPropertyChanged(nameof(MessageIcon));
            }
        }

        public string MessageTitle
        {
            get => _messageTitle;
            set
            {
                if (_messageTitle == value)
                    return;

                _messageTitle = value;
                OnPropertyChanged(nameof(MessageTitle));
            }
        }

        public string OKButtonText
        {
            get => _oKButtonText;
            set
            {
                if (_oKButtonText == value)
                    return;

                _oKButtonText = value;
                OnPropertyChanged(nameof(OKButtonText));
            }
        }

        #endregion Properties

        #region Commands
        private RelayCommand _oK;
        /// <summary>
        /// Created on first access and then reused, so bindings always get the same command
        /// instance.
        /// </summary>
        public ICommand OKCommand
            => _oK ?? (_oK = new RelayCommand(OK));

        private void OK()
        {
            // Goes through the same handler as the OK button's click, so the command and the
            // button take one path.
            OkButton_Click(this, null);
        }
        #endregion Commands
        #region Methods

        public InformationalWindowWithDoNotShowLogic()
        {
            DataContext = this;
            DoNotRemindCheckboxText = DTLocalization.GetString(Strings.StringId.UM_DO_NOT_REMIND_CB);

            MessageIcon =  Application.Current.TryFindResource("IcoInformation") as ImageSource;
            OKButtonText = "OK";
            Title = "DAEMON Tools Lite";
        }

        /// <summary>
        /// Hides Window.ShowDialog rather than overriding it, so a call through a Window reference
        /// skips this check. A missing value reads as false, so the dialog is shown until the user
        /// opts out.
        /// </summary>
        public void ShowDialog()
        {
            if (!RegistryHelper.GetBool("GuiNamespace", DoNotShowRegistryKey, false))
            {
                base.ShowDialog();
            }        
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Closing with Cancel or None leaves the stored choice unchanged; closing with OK
            // while the box is checked stores true, and the next ShowDialog then returns without
            // showing.
            if (WindowResult != MessageBoxResult.Cancel &&
                WindowResult != MessageBoxResult.None)
            {
                RegistryHelper.SetValue("GuiNamespace",
                                                                     DoNotShowRegistryKey, IsDoNotRemind);
            }

            base.OnClosing(e);
        }
   
        #endregion Methods
    }
}
