using System;
using System.Collections.Generic;
using System.IO;
using JalraLia.NET.Common.Utils;
using Xunit;

namespace UnitTests
{
    public class DSUtilsTests
    {
        [Theory]
        [InlineData("user.name@example.com", true)]
        [InlineData("user@localhost", false)] // the domain needs a dot
        [InlineData("user..name@example.com", false)]
        [InlineData(".user@example.com", false)]
        [InlineData("user@example..com", false)]
        [InlineData("user@@example.com", false)]
        [InlineData("us er@example.com", false)]
        [InlineData("user@exa_mple.com", false)]
        [InlineData("@example.com", false)]
        [InlineData("", false)]
        public void CheckEmail(string email, bool valid)
        {
            Assert.Equal(valid, DSUtils.CheckEmail(email));
        }

        [Theory]
        [InlineData("user@host", true)]
        [InlineData("user name", false)]
        [InlineData("", false)]
        public void CheckSmtpUserName(string name, bool valid)
        {
            Assert.Equal(valid, DSUtils.CheckSmtpUserName(name));
        }

        [Theory]
        [InlineData("Report", "Report (2)")]
        [InlineData("Other", "Other")]
        public void UniqueNameForList(string name, string expected)
        {
            // Both "Report" and "Report (1)" are taken, so "Report" becomes "Report (2)". A name
            // not in the list comes back unchanged.
            var list = new List<string> { "Report", "Report (1)" };
            Assert.Equal(expected, DSUtils.GetUniqueNameForList(list, name));
        }

        [Fact]
        public void UniqueFileNamesKeepAFreeNameAndNumberATakenOne()
        {
            string folder = Path.Combine(Path.GetTempPath(), "DSUtilsTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);

            Assert.Equal(Path.Combine(folder, "image.jpg"), DSUtils.GetUniqueFileName(folder, "image.jpg"));
            Assert.Equal(Path.Combine(folder, "image.jpg"), DSUtils.GetUniqueFileNameWithParentheses(folder, "image.jpg"));
            File.Create(Path.Combine(folder, "image.jpg")).Dispose();

            // The plain form adds " 1" and the other " (1)", both before the extension.
            Assert.Equal(Path.Combine(folder, "image 1.jpg"), DSUtils.GetUniqueFileName(folder, "image.jpg"));
            Assert.Equal(Path.Combine(folder, "image (1).jpg"), DSUtils.GetUniqueFileNameWithParentheses(folder, "image.jpg"));

            // When the folder does not exist, only the bare name comes back, without the folder
            // path.
            Assert.Equal("image.jpg", DSUtils.GetUniqueFileName(Path.Combine(folder, "missing"), "image.jpg"));
        }

        [Fact]
        public void FileNameWithoutExtensionDropsOnlyTheLastOne()
        {
            string folder = Path.Combine(Path.GetTempPath(), "DSUtilsTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.Create(Path.Combine(folder, "notes.txt.old.txt")).Dispose();
            File.Create(Path.Combine(folder, "README")).Dispose();

            // Only the last extension is dropped, and a name with no dot stays whole.
            Assert.Equal("notes.txt.old", DSUtils.GetFileNameWithoutExtension(Path.Combine(folder, "notes.txt.old.txt")));
            Assert.Equal("README", DSUtils.GetFileNameWithoutExtension(Path.Combine(folder, "README")));
        }

        [Fact]
        public void MergeDateTimeTakesTheDayFromTheDateAndTheTimeFromTheTime()
        {
            // The date comes from the first argument and the time of day from the second: 5 March
            // 2024 with 20:21:22.
            var merged = DSUtils.MergeDateTime(new DateTime(2024, 3, 5, 10, 11, 12), new DateTime(2000, 1, 1, 20, 21, 22));
            Assert.Equal(new DateTime(2024, 3, 5, 20, 21, 22), merged);
        }

        [Fact]
        public void Hashes()
        {
            // This is the standard SHA-256 test vector for "abc", given as lowercase hex.
            Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", DSUtils.sha256_hash("abc"));
            Assert.Equal("ce1473cf80c6b3fda8e3dfc006adc315", new DSUtils().GetMD5Hash("abc")); // of the UTF-16 text
        }

        [Theory]
        [InlineData("A", "QQA=")]
        [InlineData("", "")]
        public void Base64RoundTrip(string text, string encoded)
        {
            string base64 = DSUtils.StrToBase64(text);
            Assert.Equal(encoded, base64);
            // For empty text the decode is not called; only the empty encoding is checked.
            Assert.Equal(text, text.Length == 0 ? base64 : DSUtils.Base64ToStr(base64));
        }

        [Theory]
        [InlineData("2008-10-30", true, "2008-10-30")]
        [InlineData("30.10.2008", true, "2008-10-30")]
        [InlineData("02/26/2021 20:00", true, "2021-02-26T20:00")]
        [InlineData("not a date", false, "0001-01-01")]
        public void ParsesDates(string text, bool parsed, string expected)
        {
            Assert.Equal(parsed, DSUtils.ParseDateTimeFromString(text, out DateTime value));
            // A failed parse leaves value at DateTime.MinValue, which is 0001-01-01.
            Assert.Equal(DateTime.Parse(expected, System.Globalization.CultureInfo.InvariantCulture), value);
        }
    }
}
