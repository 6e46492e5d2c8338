using System;
using System.Reflection;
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
            RegistryHelper.DeleteValue("", "InstallKey");
            string id = SenderGoogleAnalytics.GetUniqueIdOfClient();

            Assert.True(Guid.TryParse(id, out _));
            Assert.Equal(id, RegistryHelper.GetString("", "InstallKey"));
            Assert.Equal(id, SenderGoogleAnalytics.GetUniqueIdOfClient());
        }

        [Theory]
        [InlineData(null, true)] // reports are on until the user opts out
        [InlineData(0, false)]
        [InlineData(1, true)]
        public void OptOutIsReadFromTheSettings(int? allow, bool sends)
        {
            if (allow.HasValue)
                RegistryHelper.SetValue("", "AllowAnonymousReport", allow.Value);
            else
                RegistryHelper.DeleteValue("", "AllowAnonymousReport");

            var sender = new SenderGoogleAnalytics();
            var field = typeof(SenderGoogleAnalytics).GetField("m_bSendStat", BindingFlags.NonPublic | BindingFlags.Instance);
            Assert.Equal(sends, (bool)field.GetValue(sender));
            RegistryHelper.DeleteValue("", "AllowAnonymousReport");
        }
    }
}
