using System.Windows.Controls;
using IxlaVex.ViewModel.Pages;

namespace IxlaVex.View
{
	/// <summary>
	/// Interaction logic for OfferPageView.xaml: the offers put their controls into contentGrid.
	/// </summary>
	public partial class OfferPageView : UserControl
	{
		public OfferPageView()
		{
			InitializeComponent();
			Loaded += (s, e) => ((OfferPageVM)DataContext).OnPageLoaded(contentGrid);
			Unloaded += (s, e) => ((OfferPageVM)DataContext).OnPageUnloaded();
		}
	}
}
