using System.Windows.Controls;

namespace ToastNotificationControl.Views
{
    public partial class ProgressPageLogs : UserControl
    {
        public ProgressPageLogs()
        {
            InitializeComponent();
        }
    }
}
