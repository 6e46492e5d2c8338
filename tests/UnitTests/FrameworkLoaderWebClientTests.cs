using System;
using System.Net;
using System.Threading.Tasks;
using DotNetWrapper.Utility;
using Xunit;

namespace UnitTests
{
    public class FrameworkLoaderWebClientTests
    {
        /// <summary>
        /// Keeps the WebRequest the client builds, so its proxy and timeout can be checked once the
        /// download ends.
        /// </summary>
        private class Client : FrameworkLoaderWebClient
        {
            public WebRequest Request;
            protected override WebRequest GetWebRequest(Uri address) => Request = base.GetWebRequest(address);
        }

        // The client's own proxy gives way to the system's.
        [Fact]
        public async Task DownloadsWithTheInstallerUserAgentTheSystemProxyAndTenMinutes()
        {
            // The empty WebProxy set on the client must be replaced by WebRequest.DefaultWebProxy
            // on the request.
            using (var server = new LoopbackServer())
            using (var client = new Client { Proxy = new WebProxy() })
            {
                var answer = server.AnswerOnce(200, "payload");
                string body = await client.DownloadStringTaskAsync(server.Url + "dotnet.exe");
                var received = await answer;

                Assert.Equal("payload", body);
                Assert.Equal("GET", received.Method);
                Assert.Equal("DTLiteInstaller 12.3.0", received.UserAgent);
                Assert.Same(WebRequest.DefaultWebProxy, client.Request.Proxy);
                // 10 * 60 * 1000 ms = 600000 ms, ten minutes.
                Assert.Equal(10 * 60 * 1000, client.Request.Timeout);
                // SecurityProtocol is process-wide, so TLS 1.2 stays enabled for every later
                // request in the test run.
                Assert.True(ServicePointManager.SecurityProtocol.HasFlag(SecurityProtocolType.Tls12));
            }
        }
    }
}
