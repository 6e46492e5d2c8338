using System.Windows.Controls;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// The Confirmations preferences page; its view model is ConfirmationsPageVM.
    /// </summary>
    public partial class ConfirmationsPage : UserControl
    {
        public ConfirmationsPage()
        {
            InitializeComponent();
        }
    }
}
