/*
 * Runs the last wizard page. When it is shown, it records success in App and asks whether a reboot
 * is pending, which picks one of two FinishText messages. Cancel, Next and the run command all end
 * in LaunchFinishPage and then App.ExitApp, so a user without a paid license is sent to the
 * activation page before the process exits. The reboot command skips that path: it sets a registry
 * flag and reboots.
 */
using System;
using System.Windows.Input;
using JalraLia.NET.Common;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using IxlaVex.Classes;
using IxlaVex.Offers;
using IxlaVex.Utils;
using IxlaVex.ViewModel.Base;

namespace IxlaVex.ViewModel.Pages
{
	// ReSharper disable once UnusedMember.Global
	internal class FinishPageVM : WizardPage
	{
		private bool _isRebootRequired;
		private RelayCommand _runCommand;
		private RelayCommand _rebootCommand;

		public FinishPageVM(BaseWizard wizard) : base(wizard)
		{
		}

		#region Properties
		public override string PageName => "Finish";

		public override bool OnShowPage(string navigateFrom)
		{
			// Setting this through the property raises change notices for both IsRebootRequired
			// and FinishText, so the view swaps its message.
			IsRebootRequired = Helper.IsRebootRequired();
			App.isSuccessfullyFinished = true;
			return true;
		}

		private void LaunchFinishPage()
		{
			// Reads IsPaidLicense from the page registered as "Welcome", so that page must be a
			// WelcomePageVM or the cast throws.
			if (!((WelcomePageVM)_wizard.GetPage("Welcome")).IsPaidLicense)
			{
				Helper.GoUrl("http://product.example/license/freeliteactivate");
			}
		}

		public override void OnCancel(bool byCloseButton)
		{
			LaunchFinishPage();
			App.ExitApp();
		}

		protected override void NavigateToNextPage()
		{
			// Next does the same as cancel: open the activation page if needed, then exit.
			OnCancel(false);
		}

		public bool IsRebootRequired
		{
			get => _isRebootRequired;
			set
			{
				if (value == _isRebootRequired) return;
				_isRebootRequired = value;
				OnPropertyChanged(nameof(IsRebootRequired));
				OnPropertyChanged("FinishText");
			}
		}

		public string FinishText => string.Format(IsRebootRequired
			? "{0} has been installed. Restart the computer to finish setup."
			: "{0} has been installed.", DTEngine.DTVersion.PRODUCT_NAME);

		public ICommand RunCommand
		{
			get
			{
				if (_runCommand == null)
				{
					_runCommand = new RelayCommand(ExecuteAndQuit);
				}

				return _runCommand;
			}
		}

		private void ExecuteAndQuit()
		{
			// Takes the registry "Path" value, appends the executable name, passes the result to
			// SetupHlpLib and then starts it with ExecLowerIntegrity.
			SetupHlpLib.SetVar(10, RegistryHelper.GetString("", "Path", "", true) + "\\DTLite.exe");
			SetupHlpLib.ExecLowerIntegrity(IntPtr.Zero, 0);

			LaunchFinishPage();
			App.ExitApp();
		}

		private void RebootExecute()
		{
			// The flag is written to the registry before rebooting, so it is still there after the
			// restart.
			RegistryHelper.SetValue("Config", "ShowReleaseNotes", true);

			Helper.Reboot();
		}

		public ICommand RebootCommand
		{
			get { return _rebootCommand ?? (_rebootCommand = new RelayCommand(RebootExecute)); }
		}
		#endregion

	}
}
