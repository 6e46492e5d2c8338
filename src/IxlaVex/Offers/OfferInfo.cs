using System.Runtime.Serialization;

namespace IxlaVex.Offers
{
    /// <summary>
    /// One offer of the offers configuration: which partner and offer class (ConfigAbbr), where
    /// its installer comes from and the parameters handed to it.
    /// </summary>
    [DataContract]
    public class OfferInfo
    {
        /// <summary>
        /// The configuration's id of this offer, sent back with each analytics event.
        /// </summary>
        [DataMember(Name = "id")] public string Id { get; set; }
        /// <summary>
        /// The partner's own id of the offer, sent with the "installed" event.
        /// </summary>
        [DataMember(Name = "offerId")] public string OfferId { get; set; }
        [DataMember(Name = "partnerAbbr")] public string PartnerAbbr { get; set; }
        [DataMember(Name = "configAbbr")] public string ConfigAbbr { get; set; }
        [DataMember(Name = "url")] public string Url { get; set; }
        /// <summary>
        /// JSON text; for the Bright offers it has the shape of BrightVpnOfferParams.
        /// </summary>
        [DataMember(Name = "parameters")] public string Parameters { get; set; }
    }
}
