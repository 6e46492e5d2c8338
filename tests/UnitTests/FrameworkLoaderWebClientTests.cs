using System.Threading.Tasks;
using DotNetWrapper.Utility;
using Xunit;

namespace UnitTests
{
    public class FrameworkLoaderWebClientTests
    {
        [Fact]
        public async Task SendsTheInstallerUserAgent()
        {
            using (var server = new LoopbackServer())
            using (var client = new FrameworkLoaderWebClient())
            {
                var answer = server.AnswerOnce(200, "payload");
                string body = await client.DownloadStringTaskAsync(server.Url + "dotnet.exe");
                var received = await answer;

                Assert.Equal("payload", body);
                Assert.Equal("GET", received.Method);
                Assert.Equal("DTLiteInstaller 12.3.0", received.UserAgent);
            }
        }
    }
}
