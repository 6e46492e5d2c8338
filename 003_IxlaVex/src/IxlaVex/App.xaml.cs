using System;
using System.IO;
using System.Windows;
using IxlaVex.Offers;
using IxlaVex.Utils;
using IxlaVex.ViewModel;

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
		/// The native helpers sit beside the program, the language files in its "Lang" folder.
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

			SetupHlpLib.Init(folder, Path.Combine(folder, "Lang"));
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
