using System.Windows.Controls;

namespace IxlaVex.View
{
	/// <summary>
	/// Interaction logic for FinishPageView.xaml
	/// </summary>
	public partial class FinishPageView : UserControl
	{
		public FinishPageView()
		{
			InitializeComponent();
		}
	}
}
