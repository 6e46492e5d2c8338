using System.Windows.Controls;

namespace IxlaVex.View
{
	/// <summary>
	/// Interaction logic for ConfigurePageView.xaml
	/// </summary>
	public partial class ConfigurePageView : UserControl
	{
		public ConfigurePageView()
		{
			InitializeComponent();
		}
	}
}
