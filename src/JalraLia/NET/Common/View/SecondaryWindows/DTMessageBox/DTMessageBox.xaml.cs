using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.Base;

namespace JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox
{
    /// <summary>
    /// The programs' message box. Show returns the button the user chose, None when the box was
    /// closed otherwise, or defResult when the timeout (in seconds, 0 for none) runs out.
    /// </summary>
    public partial class DTMessageBox : BaseSecondaryWindow
    {
        private string _messageText;
        private ImageSource _errorIcon;

        public DTMessageBox(Window owner, string text, string titleText, MessageBoxButton button,
            MessageBoxImage icon, string okText, bool okIsUacButton = false, double timeout = 0.0,
            MessageBoxResult defResult = MessageBoxResult.None, string cancelText = null,
            string yesText = null, string noText = null)
        {
            InitializeComponent();
            DataContext = this;

            // A hidden window, or the box itself, cannot own the box; without an owner it is
            // centred on the screen.
            if (owner != null && owner != this && owner.IsVisible)
                Owner = owner;
            else
                WindowStartupLocation = WindowStartupLocation.CenterScreen;

            MessageText = text;
            // An explicit title wins, then the owner's title. Without an owner the title is empty,
            // since a hidden main window is not taken as owner.
            Title = titleText ?? Owner?.Title ?? string.Empty;
            ErrorIcon = GetIcon(icon);
            OkIsUacButton = okIsUacButton;

            // Each button shows only for the MessageBoxButton values that name it. Yes and No
            // always show together.
            IsOkVisible = button == MessageBoxButton.OK || button == MessageBoxButton.OKCancel;
            IsCancelVisible = button == MessageBoxButton.OKCancel || button == MessageBoxButton.YesNoCancel;
            IsYesVisible = IsNoVisible = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel;

            // Only null texts take the localized defaults; an empty string is kept as given.
            OkButtonText = okText ?? DTLocalization.GetString("OK");
            CancelButtonText = cancelText ?? DTLocalization.GetString("Cancel");
            YesButtonText = yesText ?? DTLocalization.GetString("Yes");
            NoButtonText = noText ?? DTLocalization.GetString("No");

            // The timeout is in seconds; zero or a negative value means the box waits for the
            // user.
            if (timeout > 0)
            {
                // For example, a timeout of 2.5 closes the box with defResult 2.5 s after it is
                // loaded.
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(timeout) };
                timer.Tick += (s, e) =>
                {
                    // Stopping first keeps the timer from ticking again while the box closes.
                    timer.Stop();
                    CloseWithResult(defResult);
                };
                // The timer starts only when the box is loaded, so building the box and calling
                // ShowDialog take none of the time.
                Loaded += (s, e) => timer.Start();
                // If the user closes the box first, the timer is stopped so it never acts on a
                // closed window.
                Closed += (s, e) => timer.Stop();
            }
        }

        #region Properties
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

        public ImageSource ErrorIcon
        {
            get => _errorIcon;
            set
            {
                if (_errorIcon == value)
                    return;
                _errorIcon = value;
                OnPropertyChanged(nameof(ErrorIcon));
            }
        }

        public bool OkIsUacButton { get; }
        public bool IsOkVisible { get; }
        public bool IsCancelVisible { get; }
        public bool IsYesVisible { get; }
        public bool IsNoVisible { get; }
        public string OkButtonText { get; }
        public string CancelButtonText { get; }
        public string YesButtonText { get; }
        public string NoButtonText { get; }
        #endregion Properties

        #region Commands
        private RelayCommand _okCommand, _cancelCommand, _yesCommand, _noCommand;
        /// <summary>
        /// Each command is created on first use and then reused, so every binding gets the same
        /// instance.
        /// </summary>
        public ICommand OkCommand => _okCommand ?? (_okCommand = new RelayCommand(() => CloseWithResult(MessageBoxResult.OK)));
        public ICommand CancelCommand => _cancelCommand ?? (_cancelCommand = new RelayCommand(() => CloseWithResult(MessageBoxResult.Cancel)));
        public ICommand YesCommand => _yesCommand ?? (_yesCommand = new RelayCommand(() => CloseWithResult(MessageBoxResult.Yes)));
        public ICommand NoCommand => _noCommand ?? (_noCommand = new RelayCommand(() => CloseWithResult(MessageBoxResult.No)));
        #endregion Commands

        /// <summary>The icon resource of each kind of message; the resources are in View/Resources/Icons.xaml.</summary>
        private static ImageSource GetIcon(MessageBoxImage icon)
        {
            string key;
            switch (icon)
            {
                case MessageBoxImage.Error: key = "IcoError"; break;
                case MessageBoxImage.Question: key = "IcoQuestion"; break;
                case MessageBoxImage.Warning: key = "IcoWarning"; break;
                case MessageBoxImage.Information: key = "IcoInformation"; break;
                // None and any value not listed show no icon.
                default: return null;
            }
            // This is null when there is no Application, or when the key is missing or is not an
            // ImageSource; the box then shows no icon.
            return Application.Current?.TryFindResource(key) as ImageSource;
        }

        #region Show
        public static MessageBoxResult Show(Window owner, string text, string title, MessageBoxButton button,
            MessageBoxImage icon, string okText, bool btnOkIsUac = false, double timeout = 0.0,
            MessageBoxResult defResult = MessageBoxResult.None)
        {
            // Cancel, Yes and No texts are not passed, so these overloads always use the localized
            // defaults.
            var msgBox = new DTMessageBox(owner, text, title, button, icon, okText, btnOkIsUac, timeout, defResult);
            msgBox.ShowDialog();
            // ShowDialog returns only when the box has closed, so the result is final here.
            return msgBox.WindowResult;
        }

        public static MessageBoxResult Show(string text, string title, MessageBoxButton button, MessageBoxImage icon)
        {
            return Show(DefaultOwner, text, title, button, icon, null);
        }

        public static MessageBoxResult Show(string text, string title, MessageBoxButton button,
            MessageBoxImage icon, string btnOkText = null, bool btnOkIsUac = false)
        {
            return Show(DefaultOwner, text, title, button, icon, btnOkText, btnOkIsUac);
        }

        public static MessageBoxResult Show(string text, MessageBoxButton button, MessageBoxImage icon,
            string btnOkText = null, bool btnOkIsUac = false, MessageBoxResult defResult = MessageBoxResult.None)
        {
            // A null title makes the box take its owner's title.
            return Show(DefaultOwner, text, null, button, icon, btnOkText, btnOkIsUac, 0.0, defResult);
        }

        /// <summary>The main window when it is shown; a box without an owner is centred on the screen.</summary>
        private static Window DefaultOwner => Application.Current?.MainWindow;
        #endregion Show
    }
}
