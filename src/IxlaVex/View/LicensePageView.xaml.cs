using System.IO;
using System.Windows.Controls;
using IxlaVex.Utils;

namespace IxlaVex.View
{
	/// <summary>
	/// Interaction logic for LicensePageView.xaml: shows License.txt from the setup folder.
	/// </summary>
	public partial class LicensePageView : UserControl
	{
		public LicensePageView()
		{
			InitializeComponent();
			Loaded += (s, e) =>
			{
				string path = Path.Combine(SetupHlpLib.ResourceDirectory ?? "", "License.txt");
				if (File.Exists(path)) licenseTextBox.Text = File.ReadAllText(path);
			};
		}
	}
}
