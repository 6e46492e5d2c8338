using System;
using System.Windows;
using IxlaVex.Offers;
using IxlaVex.Utils;
using IxlaVex.ViewModel;
using JalraLia.NET.Common.Localization;

namespace IxlaVex
{
	/// <summary>
	/// The setup program: Main loads the setup helper and the offers, shows the wizard's window and
	/// frees both when the window is gone.
	/// </summary>
	public partial class App : Application
	{
		/// <summary>
		/// Set once the Finish page is reached; the offers are finished accordingly.
		/// </summary>
		public static bool isSuccessfullyFinished;

		private static bool _exiting;

		/// <summary>
		/// The native helpers sit beside the program, the language files in its languages folder.
		/// "/D=folder" presets the install folder.
		/// </summary>
		[STAThread]
		public static void Main(string[] args)
		{
			string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\');

			foreach (string arg in args)
			{
				if (arg.StartsWith("/D=", StringComparison.OrdinalIgnoreCase))
					Installer.Instance.PresetInstallPath = arg.Substring(3);
			}

			// ConfigurePageVM's constructor already calls the setup helper, so setup stops without it.
			if (!SetupHlpLib.Init(folder, LocalizationManager.DefaultLanguagesFolder))
			{
				MessageBox.Show("Setup cannot continue: setuphlp.dll could not be loaded from " + folder, "Setup", MessageBoxButton.OK, MessageBoxImage.Error);
				return;
			}

			OffersHelper.Instance.InitOffersDlls(folder);
			OffersHelper.Instance.LoadConfigSynchronously();

			App app = new App();
			app.InitializeComponent();
			ThemeManager.Instance.SetCurrentTheme();
			InstallerWizard.Instance.Start();
			app.Run(new MainWindow());

			// Offers installed after the product (InstallAfterProduct) go once setup has finished.
			if (isSuccessfullyFinished) OffersHelper.Instance.InstallPostProductOffers();

			OffersHelper.Instance.FinishAndFree(isSuccessfullyFinished, folder);
			SetupHlpLib.FreeLib();
		}

		public static bool IsExiting => _exiting;

		public static void ExitApp()
		{
			_exiting = true;
			Current.Shutdown();
		}
	}
}
