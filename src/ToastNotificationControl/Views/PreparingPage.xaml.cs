using System.Windows.Controls;

namespace ToastNotificationControl.Views
{
    public partial class PreparingPage : UserControl
    {
        public PreparingPage()
        {
            InitializeComponent();
        }
    }
}
