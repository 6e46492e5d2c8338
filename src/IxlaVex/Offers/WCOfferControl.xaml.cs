/*
 * Code-behind for a WPF offer control whose hyperlinks open their targets through Helper.GoUrl.
 */
using System;
using System.Windows.Navigation;
using IxlaVex.Utils;

namespace IxlaVex.Offers
{
    /// <summary>
    /// Interaction logic for WCOfferControl.xaml
    /// </summary>
    public partial class WCOfferControl
    {
        public WCOfferControl()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The link's target arrives as e.Uri and is passed on as a string.
            Helper.GoUrl(e.Uri.ToString());
        }
    }
}
