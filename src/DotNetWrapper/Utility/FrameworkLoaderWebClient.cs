using System;
using System.Net;

namespace DotNetWrapper.Utility
{
    public class FrameworkLoaderWebClient : WebClient
    {
        public static int DEFAULT_TIMEOUT = 10 * 60 * 1000; // 10 minutes

        protected override WebRequest GetWebRequest(Uri address)
        {
            try
            {
                ServicePointManager.Expect100Continue = true;
                // Adds TLS 1.2 to the protocols already enabled rather than replacing them. A
                // failure to set these process-wide options is swallowed so the request is still
                // built.
                ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12;
            }
            catch (Exception)
            {
            }
            
            HttpWebRequest request = base.GetWebRequest(address) as HttpWebRequest;
            request.Proxy = WebRequest.DefaultWebProxy;
            request.UserAgent = "DTLiteInstaller " + JalraLiaBV.ProductInfo.MajorVersion + "." + JalraLiaBV.ProductInfo.MinorVersion + "." + JalraLiaBV.ProductInfo.BuildPatch;
            // Milliseconds, so 600000 here.
            request.Timeout = DEFAULT_TIMEOUT;

            return request;
        }
    }
}
