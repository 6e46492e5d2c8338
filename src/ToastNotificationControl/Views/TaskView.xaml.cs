using System.Windows.Controls;

namespace ToastNotificationControl.Views
{
    public partial class TaskView : UserControl
    {
        public TaskView()
        {
            InitializeComponent();
        }
    }
}
