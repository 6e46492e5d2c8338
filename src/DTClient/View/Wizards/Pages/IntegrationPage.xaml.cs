using System.Windows.Controls;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// The Integration preferences page (file associations and shell extensions); its view model is
    /// IntegrationPageVM.
    /// </summary>
    public partial class IntegrationPage : UserControl
    {
        public IntegrationPage()
        {
            InitializeComponent();
        }
    }
}
