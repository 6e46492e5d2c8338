using System.Windows.Controls;

namespace IxlaVex.View
{
	/// <summary>
	/// Interaction logic for ReleaseNotesPageView.xaml
	/// </summary>
	public partial class ReleaseNotesPageView : UserControl
	{
		/// <summary>
		/// Code-behind only; the release notes content and bindings live in the XAML.
		/// </summary>
		public ReleaseNotesPageView()
		{
			InitializeComponent();
		}
	}
}
