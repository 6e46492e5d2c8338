using IxlaVex.Utils;

using System.Windows.Controls;

namespace IxlaVex.Offers
{
    /// <summary>
    /// Tells the wizard what to do after cancel in an offer: exit setup or move to the next offer.
    /// </summary>
    public enum CancelReturnAction
    {
        craExit = 0,
        craMoveNext
    }

    /// <summary>
    /// Contract for one partner offer page, from preparation through display, accept or decline, to
    /// the final exit code.
    /// </summary>
    public interface IBaseOffer
    {
        #region //--- properties

        OfferInfo OfferInfo { get; set; }
        string PartnerName { get; set; }
        string OfferName { get; set; }
        string ResourcesDirectory { get; set; }
        string NextButtonText { get; }
        string CancelButtonText { get; }
        string OfferSubheader { get; }
        bool HideDTHeader { get; }
        bool CouldBeShownWithOtherPartner { get; }
        bool IsAccepted { get; set; }
        bool InstallAfterProduct { get; }
        bool IsCancelButtonSameColor { get; }

        #endregion

        #region //--- Methods

        void StartInstallOffer();
        bool PrepareOffer();
        /// <summary>
        /// Builds the offer UI inside the given grid; DestroyAddsWindow must remove it from the
        /// same grid.
        /// </summary>
        bool InitAddsWindow(Grid contentGrid);
        void DestroyAddsWindow(Grid contentGrid);

        bool GoToNextOffer();
        bool OnDeclineOffer();
        /// <summary>
        /// Ends the offer and releases its resources; the result feeds the accept, decline and exit
        /// tracking.
        /// </summary>
        OfferExitCode FinishAndFree(bool isSuccessfullyFinished);

        CancelReturnAction OnGuiCancel();

        #endregion
    }
}
