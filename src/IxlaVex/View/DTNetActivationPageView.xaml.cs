/*
 * Code-behind for the activation page view; its only logic opens a clicked hyperlink by passing
 * the link's address to Helper.GoUrl.
 */
using System.Windows.Controls;
using IxlaVex.Utils;
using System.Windows.Navigation;

namespace IxlaVex.View
{
	/// <summary>
	/// Interaction logic for DTNetActivationPageView.xaml
	/// </summary>
	public partial class DTNetActivationPageView : UserControl
	{
		public DTNetActivationPageView()
		{
			InitializeComponent();
		}

		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{			
            Helper.GoUrl(e.Uri.ToString());
        }
	}
}
