using System.Windows.Controls;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// A page of the backup wizard; its view model is BackupTaskPageVM.
    /// </summary>
    public partial class BackupTaskPage : UserControl
    {
        public BackupTaskPage()
        {
            InitializeComponent();
        }
    }
}
