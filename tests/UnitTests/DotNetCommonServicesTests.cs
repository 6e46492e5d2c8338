using System;
using System.IO;
using System.Linq;
using DotNetCommon;
using DotNetCommon.Utils;
using DotNetCommon.Utils.FileTransfer;
using JalraLiaBusServiceLib;
using JalraLia.NET.Common.Utils;
using Xunit;

namespace UnitTests
{
    public class DotNetCommonServicesTests
    {
        // A backup task's source list as NetworkBackupItem reads it: a count and one nested map per
        // source, given once as an object and once as a string.
        [Fact]
        public void SerializableMap_ReadsNestedMapsAndGivesNullWhenAbsent()
        {
            var sources = new SerializableMap();
            // Entry "0" is a nested object and entry "1" the same kind of map as an escaped
            // string. Both come back as text that LoadMap can read again.
            Assert.True(sources.LoadMap("{\"count\":2,\"0\":{\"name\":\"Photos\",\"path\":\"C:\\\\Photos\"},\"1\":\"{\\\"name\\\":\\\"Music\\\"}\"}"));

            string count, first, second, missing;
            Assert.True(sources.GetValue("count", out count));
            Assert.Equal("2", count);
            sources.GetValue("0", out first);
            sources.GetValue("1", out second);
            // An absent key gives false and a null value, not an empty string.
            Assert.False(sources.GetValue("2", out missing));
            Assert.Null(missing);

            var source = new SerializableMap();
            source.LoadMap(first);
            string name, path;
            source.GetValue("name", out name);
            source.GetValue("path", out path);
            Assert.Equal("Photos", name);
            // The doubled backslash in the JSON reads back as one.
            Assert.Equal("C:\\Photos", path);
            source.LoadMap(second);
            source.GetValue("name", out name);
            Assert.Equal("Music", name);
            // Loading replaces the earlier content.
            Assert.False(source.GetValue("path", out path));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("")]
        [InlineData("not a map")]
        [InlineData("[1,2]")]
        public void SerializableMap_EmptyOrMalformedTextGivesAnEmptyMap(string text)
        {
            var map = new SerializableMap();
            // Null, empty, non-JSON text and a JSON array all fail to load and leave the map
            // empty.
            Assert.False(map.LoadMap(text));
            string value;
            Assert.False(map.GetValue("name", out value));
            Assert.Null(value);
        }

        [Theory]
        [InlineData("127.0.0.1", true)]
        [InlineData("proxy.example.local", true)]
        [InlineData("", false)]
        [InlineData("300.1.1.1", false)]
        [InlineData("proxy host", false)]
        public void Validators_ProxyHost(string host, bool valid)
        {
            // A validator returns null when it accepts the value.
            Assert.Equal(valid, Validators.ValidateProxyHost(host) == null);
        }

        [Theory]
        [InlineData("8080", true)]
        [InlineData("1", true)]
        [InlineData("65535", true)]
        [InlineData("0", false)]
        [InlineData("65536", false)]
        [InlineData("-1", false)]
        [InlineData("", false)]
        public void Validators_ProxyPort(string port, bool valid)
        {
            // Accepted ports run from 1 to 65535.
            Assert.Equal(valid, Validators.ValidateProxyPort(port) == null);
        }

        [Theory]
        [InlineData("User", "secret", true, true)]
        [InlineData("", "", false, false)]
        [InlineData(" ", " ", false, true)]
        [InlineData(null, null, false, false)]
        public void Validators_ProxyCredentials(string user, string password, bool userValid, bool passwordValid)
        {
            // Whitespace fails as a user name but passes as a password; empty or null text fails
            // both.
            Assert.Equal(userValid, Validators.ValidateProxyUserName(user) == null);
            Assert.Equal(passwordValid, Validators.ValidateProxyPassword(password) == null);
        }

        // Scan this PC: Reset to defaults drops the user's folders and keeps only drive roots; a
        // folder typed again with other case or a trailing separator counts as already listed.
        [Fact]
        public void ScanFolderList_ResetToDefaultKeepsOnlyDriveRoots()
        {
            var list = new ScanFolderList();
            string folder = Path.Combine(Path.GetTempPath(), "ScanMe");
            list.Add(new ScanFolder(folder, false));
            Assert.Contains(new ScanFolder(folder.ToUpperInvariant() + Path.DirectorySeparatorChar, false), list);

            list.ResetToDefault();

            Assert.DoesNotContain(new ScanFolder(folder, false), list);
            Assert.All(list, f => Assert.True(f.IsLogical));
            // The expected roots are the fixed drives that are ready; removable drives and drives
            // that are not ready are not listed.
            var roots = DriveInfo.GetDrives().Where(d => d.DriveType == DriveType.Fixed && d.IsReady)
                .Select(d => d.RootDirectory.FullName).Distinct(StringComparer.OrdinalIgnoreCase);
            Assert.Equal(roots.OrderBy(r => r), list.Select(f => f.Path).OrderBy(r => r));
        }

        // The Connection page's password: written by Apply, read back by SetInitialValues.
        [Fact]
        public void EncryptedSetting_RoundTripsAndFallsBackToDefault()
        {
            string ns = "Tests\\EncryptedSetting" + Guid.NewGuid().ToString("N");
            // The key is passed as the CRYPT_KEY bytes read as UTF-16 text.
            string key = System.Text.Encoding.Unicode.GetString(Settings.CRYPT_KEY);

            // With nothing stored yet, the default comes back.
            Assert.Equal("password", Settings.GetDecryptedString("ProxyEncryptedPassword", ns, "password", key));

            Settings.SetEncryptedString("ProxyEncryptedPassword", ns, "pä$$ wörd", key);
            string stored = RegistryHelper.GetString(ns, "ProxyEncryptedPassword", null);
            // The stored value must not hold the plain text.
            Assert.DoesNotContain("wörd", stored);
            Assert.Equal("pä$$ wörd", Settings.GetDecryptedString("ProxyEncryptedPassword", ns, "password", key));

            Settings.SetEncryptedString("ProxyEncryptedPassword", ns, "", key);
            // An empty password is stored and read back as empty, not replaced by the default.
            Assert.Equal("", Settings.GetDecryptedString("ProxyEncryptedPassword", ns, "password", key));

            RegistryHelper.SetString(ns, "ProxyEncryptedPassword", "not base64!");
            // Stored text that cannot be decrypted gives the default.
            Assert.Equal("password", Settings.GetDecryptedString("ProxyEncryptedPassword", ns, "password", key));
        }
    
        // A backup task's next start as the backup list shows it, from its last success on
        // Monday 2026-12-07 10:00 UTC. days: bit 0 Monday ... bit 6 Sunday; times in UTC.
        [Theory]
        [InlineData(4, 9, 0UL, "2026-12-09 09:00")]     // Wednesdays at 09:00
        [InlineData(1, 11, 0UL, "2026-12-07 11:00")]    // Mondays at 11:00: later the same day
        [InlineData(1, 9, 0UL, "2026-12-14 09:00")]     // Mondays at 09:00: already past, next week
        [InlineData(0, 9, 0UL, "2026-12-08 09:00")]     // every day at 09:00
        [InlineData(0, 0, 5400000UL, "2026-12-07 11:30")] // every 90 minutes
        [InlineData(0, 0, 0UL, null)]                   // no schedule
        public void BackupTaskStartDate_FollowsTheSchedule(int days, int dailyAtHours, ulong every, string expectedUtc)
        {
            var lastSuccess = new DateTime(2026, 12, 7, 10, 0, 0, DateTimeKind.Utc);
            // every and dailyAt are in milliseconds and lastSuccTimeBackup is in milliseconds
            // since 1970 UTC. For example, every = 5,400,000 is 90 minutes, so 10:00 gives 11:30,
            // and dailyAt for 9 hours is 32,400,000.
            var task = new TBackupTaskInfo
            {
                days = days,
                dailyAt = dailyAtHours * 3600000,
                every = every,
                lastSuccTimeBackup = (ulong)(lastSuccess - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds
            };
            // No schedule gives DateTime.MinValue; every other result is compared in local time.
            DateTime expected = expectedUtc == null ? DateTime.MinValue
                : DateTime.SpecifyKind(DateTime.Parse(expectedUtc, System.Globalization.CultureInfo.InvariantCulture), DateTimeKind.Utc).ToLocalTime();
            Assert.Equal(expected, FileTransferUtils.GetBackupTaskStartDate(task));
        }
    }
}
