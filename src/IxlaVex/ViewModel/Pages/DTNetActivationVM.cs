using IxlaVex.Utils;
using IxlaVex.ViewModel.Base;

namespace IxlaVex.ViewModel.Pages
{
	/// <summary>
	/// Online activation, shown when the serial could not be activated from here: the system id
	/// to give on the activation site; Next returns to serial entry.
	/// </summary>
	internal class DTNetActivationVM : WizardPage
	{
		public DTNetActivationVM(BaseWizard wizard) : base(wizard)
		{
		}

		public override string PageName => "DTNetActivation";

		public string SystemId => SetupHlpLib.GetSystemId();

		public override bool OnShowPage(string navigateFrom)
		{
			OnPropertyChanged(nameof(SystemId));
			return true;
		}

		protected override void NavigateToNextPage()
		{
			_wizard.NavigateTo("EnterSerial");
		}
	}
}
