using System;
using System.Net;
using System.Text;

namespace IxlaVex.Utils
{
    /// <summary>
    /// The client of the setup's own small requests (offers configuration and events, release
    /// notes): UTF-8 text, and a request gives up after TimeoutMs.
    /// </summary>
    internal class TimeoutWebClient : WebClient
    {
        public const int TimeoutMs = 10000;

        public TimeoutWebClient()
        {
            Encoding = Encoding.UTF8;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            request.Timeout = TimeoutMs;
            return request;
        }
    }
}
