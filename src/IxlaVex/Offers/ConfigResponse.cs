using System.Runtime.Serialization;

namespace IxlaVex.Offers
{
    /// <summary>
    /// The offers configuration served for this setup run; SessionId and Cookies go back with
    /// each analytics event.
    /// </summary>
    [DataContract]
    public class ConfigResponse
    {
        [DataMember(Name = "sessionId")] public string SessionId { get; set; }
        [DataMember(Name = "cookies")] public string Cookies { get; set; }
        [DataMember(Name = "offers")] public OfferInfo[] Offers { get; set; }
    }
}
