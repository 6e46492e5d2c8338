using System.Windows.Controls;

namespace DTClient.View.WizardControls
{
    /// <summary>
    /// The wizard panel: the current wizard's current page with its Next, Previous, close and help
    /// buttons.
    /// </summary>
    public partial class WizardContainer : UserControl
    {
        public WizardContainer()
        {
            InitializeComponent();
        }
    }
}
