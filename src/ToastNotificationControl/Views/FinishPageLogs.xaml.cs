using System.Windows.Controls;

namespace ToastNotificationControl.Views
{
    public partial class FinishPageLogs : UserControl
    {
        public FinishPageLogs()
        {
            InitializeComponent();
        }
    }
}
