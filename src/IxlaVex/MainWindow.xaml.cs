using System.ComponentModel;
using System.Windows;
using IxlaVex.ViewModel;

namespace IxlaVex
{
	/// <summary>
	/// Shows InstallerWizard.Instance's current page with its buttons. The close button is the
	/// page's cancel, and does nothing while Cancel is off.
	/// </summary>
	public partial class MainWindow : Window
	{
		public MainWindow()
		{
			InitializeComponent();
			DataContext = InstallerWizard.Instance;
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			base.OnClosing(e);
			if (App.IsExiting) return;

			e.Cancel = true;
			var page = InstallerWizard.Instance.CurrentPage?.Model;
			if (page != null && page.CancelCommand.CanExecute(null)) page.OnCancel(true);
		}
	}
}
