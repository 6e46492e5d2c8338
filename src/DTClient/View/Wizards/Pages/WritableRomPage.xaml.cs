using System.Windows.Controls;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// The writable image wizard's page; its view model is WritableRomPageVM.
    /// </summary>
    public partial class WritableRomPage : UserControl
    {
        public WritableRomPage()
        {
            InitializeComponent();
        }
    }
}
