using JalraLia.NET.Common.Utils;
using Xunit;

namespace UnitTests
{
    public class RegistryHelperTests
    {
        /// <summary>
        /// Suffixes are appended without a backslash, so NS + "Missing" is a sibling key,
        /// UnitTests\RegistryHelperMissing.
        /// </summary>
        private const string NS = @"UnitTests\RegistryHelper";

        [Fact]
        public void SettingsRoundTrip()
        {
            RegistryHelper.DeleteKey(NS);
            RegistryHelper.SetString(NS, "Text", "value");
            RegistryHelper.SetValue(NS, "Int", 42);
            // 5000000000 exceeds the int range, so it must round-trip as a long.
            RegistryHelper.SetValue(NS, "Long", 5000000000L);
            RegistryHelper.SetValue(NS, "Bool", true);
            // 0xFFFFFFFE read back as an int is -2: the same 32 bits in two's complement.
            RegistryHelper.SetValue(NS, "UInt", 0xFFFFFFFEu);

            Assert.Equal("value", RegistryHelper.GetString(NS, "Text", "def"));
            Assert.Equal("value", RegistryHelper.GetString(NS, "Text"));
            Assert.Equal(42, RegistryHelper.GetValue(NS, "Int", 0));
            Assert.Equal(5000000000L, RegistryHelper.GetValue(NS, "Long", 0L));
            Assert.True(RegistryHelper.GetBool(NS, "Bool", false));
            Assert.Equal(-2, RegistryHelper.GetValue(NS, "UInt", 0)); // the bits are kept
            Assert.True(RegistryHelper.ValueExists(NS, "Int"));

            RegistryHelper.DeleteValue(NS, "Int");
            Assert.False(RegistryHelper.ValueExists(NS, "Int"));
        }

        [Fact]
        public void MissingValuesGiveTheDefaults()
        {
            RegistryHelper.DeleteKey(NS + "Missing");
            Assert.Equal("def", RegistryHelper.GetString(NS + "Missing", "Text", "def"));
            // The two-argument GetString falls back to an empty string.
            Assert.Equal("", RegistryHelper.GetString(NS + "Missing", "Text"));
            Assert.Equal(7, RegistryHelper.GetValue(NS + "Missing", "Int", 7));
            Assert.True(RegistryHelper.GetBool(NS + "Missing", "Bool", true));
            Assert.False(RegistryHelper.KeyExists(NS, "Missing"));
            Assert.Empty(RegistryHelper.GetRegistrySubKeys(NS + "Missing"));
        }

        [Fact]
        public void GlobalSettingsAreKeptApartFromTheUserOnes()
        {
            // A true last argument selects the global store; leaving it out means the user's.
            RegistryHelper.SetString(NS + "Global", "Text", "machine", true);
            RegistryHelper.SetValue(NS + "Global", "Flag", 1, true);
            RegistryHelper.SetString(NS + "Global", "Text", "user", false);
            RegistryHelper.SetValue(NS + "Global", "Flag", 0);

            Assert.Equal("machine", RegistryHelper.GetString(NS + "Global", "Text", "", true));
            Assert.True(RegistryHelper.GetBool(NS + "Global", "Flag", false, true));
            Assert.Equal("user", RegistryHelper.GetString(NS + "Global", "Text", ""));
            Assert.False(RegistryHelper.GetBool(NS + "Global", "Flag", true, false));
            // A missing global value gives the default passed in.
            Assert.True(RegistryHelper.GetBool(NS + "Global", "NotThere", true, true));
        }
    }
}
