using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using JalraLia.NET.Common.Localization;
using Xunit;

namespace UnitTests
{
    public class LocalizationTests
    {
        [Fact]
        public void ReadsTheTextOfAnIdFromTheShippedLanguageFile()
        {
            // Reads the language file shipped beside the tests, so a change to the text of 526
            // breaks this test.
            Assert.Equal("Are you sure you want to remove the selected items?", DTLocalization.GetString(526));
        }

        [Fact]
        public void ReadsKeysAndNamedIds()
        {
            Assert.Equal("Installing...", DTLocalization.GetString("Installing"));
            Assert.Equal("Open", DTLocalization.GetString(DTStringID.Button_Open));
            Assert.Equal("Do not show this message again", DTLocalization.GetString(Strings.StringId.UM_DO_NOT_REMIND_CB));
        }

        [Fact]
        public void UnknownIdGivesEmptyText()
        {
            // An unknown id and Localizable(0) both give an empty string, not null.
            Assert.Equal(string.Empty, DTLocalization.GetString(999999));
            Assert.Equal(string.Empty, new Localizable(0).ToString());
        }

        [Fact]
        public void LanguageSwitchRaisesLanguageChangedAndRefreshesLocalizable()
        {
            var localizable = new Localizable(5085);
            int raised = 0, refreshed = 0;
            EventHandler handler = (s, e) => raised++;
            TranslationManager.Instance.LanguageChanged += handler;
            localizable.PropertyChanged += (s, e) => refreshed++;
            try
            {
                var manager = LocalizationManager.Instance;
                // Choosing language 0 and initialising again raises LanguageChanged once, and each
                // Localizable raises PropertyChanged once.
                manager.SetActiveLanguage(manager.GetLanguage(0));
                TranslationManager.InitLocalization(manager);
            }
            finally
            {
                // TranslationManager.Instance is shared across tests, so the handler is removed
                // even when the switch throws.
                TranslationManager.Instance.LanguageChanged -= handler;
            }
            Assert.Equal(1, raised);
            Assert.Equal(1, refreshed);
            Assert.Equal("Check all", localizable.ToString());
            Assert.Equal("English", LocalizationManager.Instance.GetActiveLanguage().Name);
            Assert.Equal(1033, LocalizationManager.Instance.GetActiveLanguage().LCID);
        }

        [Fact]
        public void SwitchingLanguageReadsTheOtherFile()
        {
            var folder = Path.Combine(Path.GetTempPath(), "i4-languages-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            try
            {
                // Lines starting with ';' are skipped, and the file's literal backslash-n becomes
                // a newline when read.
                File.WriteAllText(Path.Combine(folder, "English.lng"),
                    "[Language]\nName=English\nLCID=1033\n[Strings]\n; 5086=commented out\n5085=Check all\n6351=Line one\\nline two\n");
                File.WriteAllText(Path.Combine(folder, "German.lng"),
                    "[Language]\nName=German\nLCID=1031\n[Strings]\n5085=Alle markieren\n");
                // The test expects English active first and German at index 1.
                var manager = new LocalizationManager(folder);

                Assert.Equal(2, manager.GetLanguagesCount());
                Assert.Equal("English", manager.GetActiveLanguage().Name);
                Assert.Equal("Line one\nline two", manager.GetString("6351"));
                Assert.Null(manager.GetString("5086"));

                manager.SetActiveLanguage(manager.GetLanguage(1));
                Assert.Equal(1031, manager.GetActiveLanguage().LCID);
                Assert.Equal("Alle markieren", manager.GetString("5085"));
                // An id missing from German gives null; English is not used as a fallback.
                Assert.Null(manager.GetString("6351"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Every literal id and key the sources ask for is in the language file.</summary>
        [Fact]
        public void LanguageFileHoldsEveryIdTheSourcesAskFor()
        {
            // Walks up from the output folder until it reaches the folder holding the solution
            // file.
            var root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "DTClient.sln")))
                root = Path.GetDirectoryName(root);
            // Group 1 catches a numeric id, group 2 a quoted key, and group 3 the member name of
            // DTStringID or Strings.StringId, which is looked up as the key.
            var pattern = new Regex(@"(?:DTLocalization\.GetString\(|new Localizable\(|TranslationId = |ViewModelItem(?:WithDescription)?<[^>]+>\()(?:(\d+)|""([^""]+)""|(?:DTStringID|Strings\.StringId)\.(\w+))");
            var missing = Directory.GetFiles(root, "*.cs", SearchOption.AllDirectories)
                .Where(f => Regex.IsMatch(f, @"[\\/]00\d_"))
                .SelectMany(f => pattern.Matches(File.ReadAllText(f)).Cast<Match>())
                .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value)
                .Where(key => key != "0" && LocalizationManager.Instance.GetString(key) == null)
                .Distinct().ToList();
            Assert.Empty(missing);
        }
    }
}
