using IxlaVex.Utils;
using IxlaVex.ViewModel.Base;

namespace IxlaVex.ViewModel.Pages
{
	/// <summary>
	/// Serial entry for a paid licence. Next activates the serial; a status other than success
	/// goes through InstallerWizard.ShowSerialActivationError.
	/// </summary>
	internal class EnterSerialPageVM : WizardPage
	{
		/// <summary>
		/// Activation result that means the serial was activated.
		/// </summary>
		public const string ActivationSucceeded = "0";

		private string _serial = "";
		private string _offersText = "";
		private bool _isLicenseOfferExist;

		public EnterSerialPageVM(BaseWizard wizard) : base(wizard)
		{
		}

		public override string PageName => "EnterSerial";

		public string Serial
		{
			get => _serial;
			set
			{
				if (value == _serial) return;
				_serial = value;
				OnPropertyChanged(nameof(Serial));
			}
		}

		/// <summary>
		/// Text shown under the serial after a failed activation.
		/// </summary>
		public string OffersText
		{
			get => _offersText;
			set
			{
				if (value == _offersText) return;
				_offersText = value;
				OnPropertyChanged(nameof(OffersText));
			}
		}

		/// <summary>
		/// True when the activation status says a licence can be bought for this serial.
		/// </summary>
		public bool IsLicenseOfferExist
		{
			get => _isLicenseOfferExist;
			set
			{
				if (value == _isLicenseOfferExist) return;
				_isLicenseOfferExist = value;
				OnPropertyChanged(nameof(IsLicenseOfferExist));
			}
		}

		public void SetOffersText(string licenseStatus)
		{
			OffersText = licenseStatus == "1" || licenseStatus == "2"
				? "The serial number was not accepted. Check it and try again."
				: "This serial number cannot be activated on this computer. You can buy a licence for it.";
		}

		public override bool OnShowPage(string navigateFrom)
		{
			OffersText = "";
			IsLicenseOfferExist = false;
			return true;
		}

		protected override void NavigateToNextPage()
		{
			string status = SetupHlpLib.TryActivateBySerial(Serial.Trim());
			if (status == ActivationSucceeded)
			{
				_wizard.NavigateTo("Install");
				return;
			}

			InstallerWizard.Instance.ShowSerialActivationError(status);
		}
	}
}
