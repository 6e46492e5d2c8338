using System.Windows.Controls;

namespace IxlaVex.View
{
	/// <summary>
	/// Interaction logic for InstallPageView.xaml
	/// </summary>
	public partial class InstallPageView : UserControl
	{
		public InstallPageView()
		{
			InitializeComponent();
		}
	}
}
