using System.Windows;
using System.Windows.Controls;

namespace IxlaVex.Offers
{
    /// <summary>
    /// The same partner's browser: downloaded and installed by a BrightVpnOffer's steps with the
    /// browser's parameters, shown with its own text.
    /// </summary>
    public class BrightHolaBrowserOffer : IBaseOffer
    {
        public static string OFFER_NAME = "brightHolaBrowser";

        private readonly BrightVpnOffer _offer;
        private TextBlock _offerControl;

        public BrightHolaBrowserOffer(string configName, BrightVpnOfferParams par)
        {
            _offer = new BrightVpnOffer(configName, par) { OfferName = OFFER_NAME };
        }

        public OfferInfo OfferInfo { get => _offer.OfferInfo; set => _offer.OfferInfo = value; }
        public string PartnerName { get => _offer.PartnerName; set => _offer.PartnerName = value; }
        public string OfferName { get => _offer.OfferName; set => _offer.OfferName = value; }
        public string ResourcesDirectory { get => _offer.ResourcesDirectory; set => _offer.ResourcesDirectory = value; }
        public bool IsAccepted { get => _offer.IsAccepted; set => _offer.IsAccepted = value; }
        public string NextButtonText => _offer.NextButtonText;
        public string CancelButtonText => _offer.CancelButtonText;
        public string OfferSubheader => "Hola Browser";
        public bool HideDTHeader => _offer.HideDTHeader;
        public bool CouldBeShownWithOtherPartner => _offer.CouldBeShownWithOtherPartner;
        public bool InstallAfterProduct => _offer.InstallAfterProduct;
        public bool IsCancelButtonSameColor => _offer.IsCancelButtonSameColor;

        public bool PrepareOffer() => _offer.PrepareOffer();

        public void StartInstallOffer() => _offer.StartInstallOffer();

        /// <summary>
        /// The inner offer is shown and taken down at once (it marks its check as passed and
        /// reports the offer shown); this offer's text takes its place.
        /// </summary>
        public bool InitAddsWindow(Grid contentGrid)
        {
            _offer.InitAddsWindow(contentGrid);
            _offer.DestroyAddsWindow(contentGrid);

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

        public void DestroyAddsWindow(Grid contentGrid)
        {
            contentGrid.Children.Remove(_offerControl);
        }

        public bool GoToNextOffer() => _offer.GoToNextOffer();

        public bool OnDeclineOffer() => _offer.OnDeclineOffer();

        public OfferExitCode FinishAndFree(bool isSuccessfullyFinished) => _offer.FinishAndFree(isSuccessfullyFinished);

        public CancelReturnAction OnGuiCancel() => _offer.OnGuiCancel();
    }
}
