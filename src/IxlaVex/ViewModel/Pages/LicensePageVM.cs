/*
 * Makes this page's Next run the Welcome page's Next command, so leaving here continues along
 * Welcome's path.
 */
using IxlaVex.ViewModel.Base;

namespace IxlaVex.ViewModel.Pages
{
	internal class LicensePageVM : WizardPage
	{
		public LicensePageVM(BaseWizard wizard) : base(wizard)
		{
		}

		public override string PageName => "License";

		protected override void NavigateToNextPage()
		{
			_wizard.GetPage("Welcome").NextCommand.Execute(null);
		}
	}
}
