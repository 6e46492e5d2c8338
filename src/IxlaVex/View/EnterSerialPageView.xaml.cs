using System.Windows.Controls;
using System.Windows.Navigation;
using IxlaVex.Utils;

namespace IxlaVex.View
{
	/// <summary>
	/// Interaction logic for EnterSerialPageView.xaml
	/// </summary>
	public partial class EnterSerialPageView : UserControl
	{
		public EnterSerialPageView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Opens the link through Helper.GoUrl instead of navigating inside the view.
		/// </summary>
		private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
		{
			Helper.GoUrl(e.Uri.ToString());
		}
	}
}
