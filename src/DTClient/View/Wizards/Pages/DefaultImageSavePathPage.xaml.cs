using System.Windows.Controls;

namespace DTClient.View.Wizards.Pages
{
    /// <summary>
    /// The Custom folders preferences page; its view model is DefaultImageSavePathPageVM.
    /// </summary>
    public partial class DefaultImageSavePathPage : UserControl
    {
        public DefaultImageSavePathPage()
        {
            InitializeComponent();
        }
    }
}
