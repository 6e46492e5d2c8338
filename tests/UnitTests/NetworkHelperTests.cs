using System.Threading;
using JalraLia.NET.Common.Utils.Network;
using Xunit;

namespace UnitTests
{
    /// <summary>NetworkHelper is only ever pointed at 127.0.0.1 here.</summary>
    public class NetworkHelperTests
    {
        [Fact]
        public void AnAddressThatIsNoIpHasNoHardwareAddress()
        {
            Assert.Equal("OWN Machine", new NetworkHelper(null).GetMacAddress("no address"));
        }

        [Fact]
        public void APingOfTheLoopbackFinishesTheRefresh()
        {
            var helper = new NetworkHelper(null);
            var finished = new ManualResetEventSlim();
            helper.OnRefreshFinished += () => finished.Set();

            helper.Ping("127.0.0.1", 1000);

            Assert.True(finished.Wait(10000));
        }
    }
}
