using System.Windows;
using JalraLia.NET.Common.View.SecondaryWindows.Base;

namespace JalraLia.NET.Common.View.SecondaryWindows.WaitDialog
{
    /// <summary>
    /// The "please wait" window of a long operation. LastWaitDialog is the one created last while it
    /// is open; a message box sets DialogShouldBeShown to false to keep it out of the way meanwhile.
    /// </summary>
    public class WaitDialog : BaseSecondaryWindow
    {
        private bool _dialogShouldBeShown = true;

        public static WaitDialog LastWaitDialog { get; private set; }

        public WaitDialog()
        {
            LastWaitDialog = this;
            Closed += (s, e) =>
            {
                if (LastWaitDialog == this)
                    LastWaitDialog = null;
            };
        }

        public bool DialogShouldBeShown
        {
            get => _dialogShouldBeShown;
            set
            {
                if (_dialogShouldBeShown == value)
                    return;
                _dialogShouldBeShown = value;
                Visibility = value ? Visibility.Visible : Visibility.Hidden;
                OnPropertyChanged(nameof(DialogShouldBeShown));
            }
        }
    }
}
