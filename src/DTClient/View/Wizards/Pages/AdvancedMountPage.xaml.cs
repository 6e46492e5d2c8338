using System.Windows.Controls;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// The mount wizard's page; its view model is AdvancedMountPageVM.
    /// </summary>
    public partial class AdvancedMountPage : UserControl
    {
        public AdvancedMountPage()
        {
            InitializeComponent();
        }
    }
}
