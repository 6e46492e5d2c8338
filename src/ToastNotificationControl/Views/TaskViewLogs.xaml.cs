using System.Windows.Controls;

namespace ToastNotificationControl.Views
{
    public partial class TaskViewLogs : UserControl
    {
        public TaskViewLogs()
        {
            InitializeComponent();
        }
    }
}
