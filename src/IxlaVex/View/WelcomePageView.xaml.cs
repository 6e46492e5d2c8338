/*
 * Code-behind for the welcome page: once the control has loaded, it fills the license text block
 * with text and links tied to the page model's license command.
 */
using System.Windows;
using System.Windows.Controls;
using IxlaVex.Utils;

namespace IxlaVex.View
{
	/// <summary>
	/// Interaction logic for WelcomePageView.xaml
	/// </summary>
	public partial class WelcomePageView : UserControl
	{
		public WelcomePageView()
		{
			InitializeComponent();
			Loaded += new RoutedEventHandler(WelcomePageView_Loaded);
		}

		/// <summary>
		/// Runs on Loaded rather than in the constructor so that DataContext is already set; the
		/// cast throws if DataContext is not a WizardPage.
		/// </summary>
		private void WelcomePageView_Loaded(object sender, RoutedEventArgs e)
		{
			Helper.FillLicenseTextAndLinks(licenseTextBlock, ((ViewModel.Base.WizardPage) DataContext).LicensePageCommand);
		}
	}
}
