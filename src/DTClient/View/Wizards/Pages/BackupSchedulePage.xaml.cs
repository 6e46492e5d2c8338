using System.Windows.Controls;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// A page of the backup wizard; its view model is BackupSchedulePageVM.
    /// </summary>
    public partial class BackupSchedulePage : UserControl
    {
        public BackupSchedulePage()
        {
            InitializeComponent();
        }
    }
}
