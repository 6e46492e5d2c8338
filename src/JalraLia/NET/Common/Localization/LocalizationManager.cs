using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// Knows the language files shipped in the Languages folder beside this assembly and holds the
    /// strings of the active one. A file has "[Language]" with Name= and LCID=, then "[Strings]"
    /// with one "id=text" line per string; ";" starts a comment and "\n" in a text is a line break.
    /// </summary>
    public class LocalizationManager
    {
        public const string LanguagesFolderName = "Languages";
        public const string DefaultLanguageName = "English";

        private static LocalizationManager _instance;
        public static LocalizationManager Instance => _instance ?? (_instance = new LocalizationManager(DefaultLanguagesFolder));

        /// <summary>The Languages folder beside this assembly where it was loaded from (CodeBase, not a shadow copy).</summary>
        public static string DefaultLanguagesFolder =>
            Path.Combine(Path.GetDirectoryName(new Uri(typeof(LocalizationManager).Assembly.CodeBase).LocalPath) ?? "", LanguagesFolderName);

        private readonly List<Language> _languages = new List<Language>();
        private Dictionary<string, string> _strings = new Dictionary<string, string>();
        private Language _activeLanguage;

        public LocalizationManager(string languagesFolder)
        {
            if (Directory.Exists(languagesFolder))
            {
                foreach (var file in Directory.GetFiles(languagesFolder, "*.lng").OrderBy(f => f))
                {
                    var language = ReadHeader(file);
                    if (language != null)
                        _languages.Add(language);
                }
            }
            else
            {
                Tracer.TraceWrite("LocalizationManager: no language folder " + languagesFolder);
            }

            SetActiveLanguage(_languages.FirstOrDefault(l => l.Name == DefaultLanguageName) ?? _languages.FirstOrDefault());
        }

        public int GetLanguagesCount()
        {
            return _languages.Count;
        }

        public Language GetLanguage(int index)
        {
            return _languages[index];
        }

        public Language GetActiveLanguage()
        {
            return _activeLanguage;
        }

        /// <summary>Loads the strings of the given language; callers then raise TranslationManager.OnLanguageChanged.</summary>
        public void SetActiveLanguage(Language language)
        {
            if (language == null)
                return;
            _strings = ReadStrings(language.FilePath);
            _activeLanguage = language;
        }

        /// <summary>The text of the id or key in the active language, or null when the file has none.</summary>
        public string GetString(string key)
        {
            return key != null && _strings.TryGetValue(key, out var text) ? text : null;
        }

        private static Language ReadHeader(string file)
        {
            var language = new Language { FilePath = file, Name = Path.GetFileNameWithoutExtension(file) };
            foreach (var (section, key, value) in ReadLines(file))
            {
                if (section != "Language")
                    break;
                if (key == "Name")
                    language.Name = value;
                else if (key == "LCID" && int.TryParse(value, out var lcid))
                    language.LCID = lcid;
            }
            return language;
        }

        private static Dictionary<string, string> ReadStrings(string file)
        {
            var strings = new Dictionary<string, string>();
            foreach (var (section, key, value) in ReadLines(file))
            {
                if (section == "Strings")
                    strings[key] = value.Replace("\\n", "\n");
            }
            return strings;
        }

        private static IEnumerable<(string section, string key, string value)> ReadLines(string file)
        {
            string section = null;
            foreach (var rawLine in File.ReadLines(file))
            {
                var line = rawLine.Trim();
                if (line.Length == 0 || line.StartsWith(";"))
                    continue;
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = line.Substring(1, line.Length - 2);
                    continue;
                }
                int eq = line.IndexOf('=');
                if (eq > 0)
                    yield return (section, line.Substring(0, eq).Trim(), line.Substring(eq + 1).Trim());
            }
        }
    }
}
