using System.Windows.Controls;

namespace ToastNotificationControl.Views
{
    public partial class FinishPage : UserControl
    {
        public FinishPage()
        {
            InitializeComponent();
        }
    }
}
