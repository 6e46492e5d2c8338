using System;
using DotNetCommon.Utils;
using JalraLia.NET.Common.Utils;
using Xunit;

namespace UnitTests
{
    public class SenderGoogleAnalyticsTests
    {
        [Fact]
        public void ClientIdIsStoredOnceAndReused()
        {
            // Deleting the value forces a new id, which must be saved under InstallKey and
            // returned unchanged on the next call.
            RegistryHelper.DeleteValue("", "InstallKey");
            string id = SenderGoogleAnalytics.GetUniqueIdOfClient();

            Assert.True(Guid.TryParse(id, out _));
            Assert.Equal(id, RegistryHelper.GetString("", "InstallKey"));
            Assert.Equal(id, SenderGoogleAnalytics.GetUniqueIdOfClient());
        }
    }
}
