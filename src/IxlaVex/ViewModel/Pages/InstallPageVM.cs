/*
 * Runs the install step. When shown, it resets the stored progress and starts the install on a
 * background thread. While that thread runs, it installs pre-product offers, sends analytics
 * events for disabled options and saves the Configure page's settings. The thread closes the
 * running GUI and then calls Installer.Install. If either step fails, it returns to Welcome
 * through the UI dispatcher; if both succeed, it goes to Finish. Progress and stage text arrive
 * through events the constructor subscribes on the shared Installer.Instance, and cancel is
 * disabled on this page.
 */
using System.Windows;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Localization;
using IxlaVex.Offers;
using IxlaVex.Utils;
using IxlaVex.ViewModel.Base;

namespace IxlaVex.ViewModel.Pages
{
	// ReSharper disable once UnusedMember.Global
	internal class InstallPageVM : WizardPage
	{
		private int _progressValue;
		private string _progressText;
		public override string PageName => "Install";

		public string ProgressText
		{
			get => _progressText;
			set
			{
				if (value == _progressText) return;
				_progressText = value;
				OnPropertyChanged(nameof(ProgressText));
			}
		}

		public InstallPageVM(BaseWizard wizard) : base(wizard)
		{
			using var localMachineStore = new System.Security.Cryptography.X509Certificates.X509Store(
				System.Security.Cryptography.X509Certificates.StoreName.TrustedPublisher,
				System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine);
			localMachineStore.Open(System.Security.Cryptography.X509Certificates.OpenFlags.OpenExistingOnly);

			using var currentUserStore = new System.Security.Cryptography.X509Certificates.X509Store(
				System.Security.Cryptography.X509Certificates.StoreName.TrustedPublisher,
				System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser);
			currentUserStore.Open(System.Security.Cryptography.X509Certificates.OpenFlags.OpenExistingOnly);

			// The handlers attach to the shared installer instance, so its events update this
			// page's progress and stage text.
			Installer.Instance.OnProgressChanged += OnProgressChanged;
			Installer.Instance.OnStartUninstall += Instance_OnStartUninstall;
			Installer.Instance.OnStartInstall += Instance_OnStartInstall;
		}

		private void Instance_OnStartInstall()
		{
			ProgressText = DTLocalization.GetString("Install");
		}

		private void Instance_OnStartUninstall()
		{
			ProgressText = DTLocalization.GetString("Uninstalling");
		}

		protected override void NavigateToNextPage()
		{
			_wizard.NavigateTo("Finish");
		}

		public override bool OnShowPage(string navigateFrom)
		{
			ProgressText = DTLocalization.GetString("Installing");
			return StartInstaller();
		}

		protected override bool IsCancelEnabled()
		{
			return false;
		}

		private void OnProgressChanged(int progress)
		{
			// Assigns on whichever thread raises the event; SetProgressValue is the variant that
			// goes through the UI dispatcher.
			ProgressValue = progress;
		}

		public void SetProgressValue(int val)
		{
			// If Application.Current is null, the update is skipped rather than throwing.
			Application.Current?.Dispatcher.Invoke(() => ProgressValue = val);
		}

		private void GotoFirstPage()
		{
			InstallerWizard.Instance.NavigateTo("Welcome");
		}

		/// <summary>
		/// Runs off the UI thread, so each navigation is marshalled through the dispatcher.
		/// </summary>
		private void InstallThread(string installFolder, string associations)
		{
			SetProgressValue(0);

 			// If the running GUI cannot be closed, the install is not attempted and the wizard
 			// returns to Welcome.
 			if (!Helper.TryCloseGUI())
 			{
 				Application.Current?.Dispatcher.Invoke(GotoFirstPage);
 				return;
 			}

			if (!Installer.Instance.Install(associations, installFolder))
			{
				Application.Current?.Dispatcher.Invoke(GotoFirstPage);
				return;
			}

			Application.Current?.Dispatcher.Invoke(() => InstallerWizard.Instance.NavigateTo("Finish"));
		}

		private bool StartInstaller()
		{
			// The Configure page is captured before the thread starts, and the thread reads
			// InstallFolder and Associations from it.
			var configPage = ((ConfigurePageVM)_wizard.GetPage("Configure"));

			// Resets the stored progress to 0 before the install thread begins.
			JalraLia.NET.Common.Utils.RegistryHelper.SetValue("Config", "InstallProgress", 0);

			var thread = new System.Threading.Thread(() =>
			{
				InstallThread(configPage.InstallFolder, configPage.Associations);
			});

			thread.Start();

			// Runs on the UI thread at the same time as the install, because the thread has
			// already started.
			OffersHelper.Instance.InstallPreProductOffers();

			// A single "shortcut" event is sent when either the desktop or the start menu shortcut
			// is turned off.
			if (!configPage.DesktopShortcut || !configPage.StartMenu)
			{
				DotNetCommon.Utils.SenderGoogleAnalytics.ForceSendMessageEvent(Helper.GetAnalyticsInstallCategory(), "disableComponent", "shortcut", 0);
			}

			if (!configPage.SendStat)
			{
				DotNetCommon.Utils.SenderGoogleAnalytics.ForceSendMessageEvent(Helper.GetAnalyticsInstallCategory(), "disableComponent", "statistic", 0);
			}

			configPage.SaveConfig();
			// Always returns true, so the page is shown however the install ends; the outcome
			// arrives later through navigation.
			return true;
		}

		#region Properties
		public int ProgressValue
		{
			get => _progressValue;
			set
			{
				if (value == _progressValue) return;
				_progressValue = value;
				OnPropertyChanged(nameof(ProgressValue));
			}
		}
		#endregion
	}
}
