using System.Windows.Controls;

namespace ToastNotificationControl.Views
{
    public partial class PreparingPageLogs : UserControl
    {
        public PreparingPageLogs()
        {
            InitializeComponent();
        }
    }
}
