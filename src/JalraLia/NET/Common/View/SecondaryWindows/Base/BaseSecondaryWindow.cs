using System.ComponentModel;
using System.Windows;

namespace JalraLia.NET.Common.View.SecondaryWindows.Base
{
    /// <summary>
    /// Base of the secondary windows (dialogs). WindowResult holds the button the user chose; it
    /// stays None when the window is closed any other way.
    /// </summary>
    public class BaseSecondaryWindow : Window, INotifyPropertyChanged
    {
        private MessageBoxResult _windowResult = MessageBoxResult.None;

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseSecondaryWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            ShowInTaskbar = false;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.WidthAndHeight;
        }

        public MessageBoxResult WindowResult
        {
            get => _windowResult;
            set
            {
                if (_windowResult == value)
                    return;
                _windowResult = value;
                OnPropertyChanged(nameof(WindowResult));
            }
        }

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>Closes the window with the result of the given button.</summary>
        protected void CloseWithResult(MessageBoxResult result)
        {
            WindowResult = result;
            Close();
        }

        public virtual void OkButton_Click(object sender, RoutedEventArgs e)
        {
            CloseWithResult(MessageBoxResult.OK);
        }

        public virtual void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            CloseWithResult(MessageBoxResult.Cancel);
        }
    }
}
