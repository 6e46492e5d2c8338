using System;
using System.Net;
using System.Threading;
using IxlaVex.Utils;
using JalraLia.NET.Common.Utils;

namespace IxlaVex.Offers
{
    /// <summary>
    /// Fetches the offers configuration in the background and posts offer events. Both addresses
    /// are settings under "Installer" (OffersConfigUrl, OffersAnalyticsUrl).
    /// </summary>
    public class ConfigLoader
    {
        public const string DefaultConfigUrl = "https://product.example/offers/config";
        public const string DefaultAnalyticsUrl = "https://product.example/offers/event";

        private Thread _thread;

        /// <summary>
        /// Null until loaded, and when the configuration could not be had.
        /// </summary>
        public ConfigResponse ConfigInfo { get; private set; }

        public void RequestConfig()
        {
            string url = RegistryHelper.GetString("Installer", "OffersConfigUrl", DefaultConfigUrl);
            _thread = new Thread(() =>
            {
                try
                {
                    using (var client = new TimeoutWebClient())
                    {
                        ConfigInfo = (ConfigResponse)JsonSerializer.Deserialize(client.DownloadString(url), typeof(ConfigResponse));
                    }
                }
                catch (Exception ex)
                {
                    Tracer.TraceException(ex, "ConfigLoader.RequestConfig");
                }
            }) { IsBackground = true };
            _thread.Start();
        }

        public void WaitConfigLoading()
        {
            _thread?.Join(TimeoutWebClient.TimeoutMs);
        }

        /// <summary>
        /// Posted on a thread of its own that the program waits for at exit.
        /// </summary>
        public static void SendWshAnalytics(OfferAnalyticsData data)
        {
            string url = RegistryHelper.GetString("Installer", "OffersAnalyticsUrl", DefaultAnalyticsUrl);
            string body = JsonSerializer.Serialize(data);
            new Thread(() =>
            {
                try
                {
                    using (var client = new TimeoutWebClient())
                    {
                        client.Headers[HttpRequestHeader.ContentType] = "application/json";
                        client.UploadString(url, body);
                    }
                }
                catch (Exception ex)
                {
                    Tracer.TraceException(ex, "ConfigLoader.SendWshAnalytics");
                }
            }).Start();
        }
    }
}
