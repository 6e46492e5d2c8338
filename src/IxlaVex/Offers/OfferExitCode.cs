namespace IxlaVex.Offers
{
    /// <summary>
    /// Nonzero codes say why no offer was installed; 542 to 545 are kept apart from the plain 0 and
    /// 1 results.
    /// </summary>
    public enum OfferExitCode
    {
        Success = 0,
        Failed = 1,
        /// <summary>
        /// The offer gave up its turn and the wizard should try the next one.
        /// </summary>
        UseNextOffer = 542,
        NoOffers = 543,
        Declined = 544,
        InstallRejected = 545
    }
}
