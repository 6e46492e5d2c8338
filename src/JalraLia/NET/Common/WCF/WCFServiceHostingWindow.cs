using System.Windows;

namespace JalraLia.NET.Common.WCF
{
	/// <summary>
	/// The hidden window of a WCFBaseApp: it gives the helper process a window while its service
	/// runs and is never shown to the user.
	/// </summary>
	public class WCFServiceHostingWindow : Window
	{
		public WCFServiceHostingWindow()
		{
			WindowStyle = WindowStyle.None;
			ShowInTaskbar = false;
			ShowActivated = false;
		}
	}
}
