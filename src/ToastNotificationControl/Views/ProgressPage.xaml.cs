using System.Windows.Controls;

namespace ToastNotificationControl.Views
{
    public partial class ProgressPage : UserControl
    {
        public ProgressPage()
        {
            InitializeComponent();
        }
    }
}
