using System.Windows.Input;
using JalraLia.NET.Common.Utils.Clases;
using IxlaVex.ViewModel.Base;

namespace IxlaVex.ViewModel.Pages
{
	/// <summary>
	/// First page: free or paid licence, the licence link and the way to the settings. Configure
	/// and License run this page's Next, so it decides the route from here.
	/// </summary>
	internal class WelcomePageVM : WizardPage
	{
		private bool _isPaidLicense;
		private RelayCommand _configureCommand;

		public WelcomePageVM(BaseWizard wizard) : base(wizard)
		{
		}

		public override string PageName => "Welcome";

		/// <summary>
		/// Chosen on this page; a paid licence goes through serial entry instead of the offers.
		/// </summary>
		public bool IsPaidLicense
		{
			get => _isPaidLicense;
			set
			{
				if (value == _isPaidLicense) return;
				_isPaidLicense = value;
				OnPropertyChanged(nameof(IsPaidLicense));
			}
		}

		public ICommand ConfigureCommand => _configureCommand ?? (_configureCommand = new RelayCommand(() => _wizard.NavigateTo("Configure")));

		protected override void NavigateToNextPage()
		{
			_wizard.NavigateTo(IsPaidLicense ? "EnterSerial" : "ReleaseNotes");
		}
	}
}
