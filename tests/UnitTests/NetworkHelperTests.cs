using JalraLia.NET.Common.Utils.Network;
using Xunit;

namespace UnitTests
{
    /// <summary>
    /// NetworkHelper is only ever pointed at 127.0.0.1 here. Its ping replies go through ThreadHelper's
    /// dispatcher, which Mono cannot run, so the scan itself is not run.
    /// </summary>
    public class NetworkHelperTests
    {
        [Fact]
        public void AnAddressThatIsNoIpHasNoHardwareAddress()
        {
            Assert.Equal("OWN Machine", new NetworkHelper(null).GetMacAddress("no address"));
        }
    }
}
