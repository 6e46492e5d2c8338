using System.Windows;
using System.Windows.Controls;

namespace IxlaVex.Offers
{
    /// <summary>
    /// The same partner's browser: downloaded and installed by BrightVpnOffer's steps with the
    /// browser's parameters, shown with its own text. It names IBaseOffer again, so the members
    /// declared here stand for the offer wherever the offers are used through IBaseOffer.
    /// </summary>
    public class BrightHolaBrowserOffer : BrightVpnOffer, IBaseOffer
    {
        public new static string OFFER_NAME = "brightHolaBrowser";

        private TextBlock _offerControl;

        public BrightHolaBrowserOffer(string configName, BrightVpnOfferParams par) : base(configName, par)
        {
            OfferName = OFFER_NAME;
        }

        public new string OfferSubheader => "Hola Browser";

        /// <summary>
        /// The VPN offer's page is shown and taken down at once (it marks its check as passed and
        /// reports the offer shown); this offer's text takes its place.
        /// </summary>
        public new bool InitAddsWindow(Grid contentGrid)
        {
            base.InitAddsWindow(contentGrid);
            base.DestroyAddsWindow(contentGrid);

            _offerControl = new TextBlock
            {
                Text = "Optional offer: Hola Browser, a free browser with a built-in VPN. When you click \"Accept\", you agree to install Hola Browser.",
                TextWrapping = TextWrapping.Wrap,
                FontSize = 16,
                Margin = new Thickness(30)
            };
            contentGrid.Children.Add(_offerControl);
            return true;
        }

        public new void DestroyAddsWindow(Grid contentGrid)
        {
            contentGrid.Children.Remove(_offerControl);
        }
    }
}
