using System.Windows.Controls;

namespace ToastNotificationControl.Views
{
    public partial class AuthPage : UserControl
    {
        public AuthPage()
        {
            InitializeComponent();
        }
    }
}
