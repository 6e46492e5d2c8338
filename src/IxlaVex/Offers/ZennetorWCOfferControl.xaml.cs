/*
 * Code-behind for a second offer control, set up the same way: a hyperlink navigation request
 * passes its target address to Helper.GoUrl.
 */
using IxlaVex.Utils;
using System;
using System.Windows.Navigation;

namespace IxlaVex.Offers
{
    /// <summary>
    /// Interaction logic for ZennetorWCOfferControl.xaml
    /// </summary>
    public partial class ZennetorWCOfferControl
    {
        public ZennetorWCOfferControl()
        {
            InitializeComponent();
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // Converts the requested Uri to a string before handing it off.
            Helper.GoUrl(e.Uri.ToString());
        }
    }
}
