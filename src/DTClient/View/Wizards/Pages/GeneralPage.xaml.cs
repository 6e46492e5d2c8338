using System.Windows.Controls;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// The General preferences page; its view model is GeneralPageVM.
    /// </summary>
    public partial class GeneralPage : UserControl
    {
        public GeneralPage()
        {
            InitializeComponent();
        }
    }
}
