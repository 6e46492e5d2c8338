using JalraLia.NET.Common.Utils;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// Looks texts up in the active language file by numeric id or by key. An id or key the file
    /// lacks gives an empty string.
    /// </summary>
    public static class DTLocalization
    {
        public static string GetString(int id)
        {
            return GetString(id.ToString());
        }

        public static string GetString(string key)
        {
            var text = TranslationManager.Instance.LocalizationManager.GetString(key);
            if (text == null)
            {
                Tracer.TraceWrite("DTLocalization: no text for " + key);
                return string.Empty;
            }
            return text;
        }

        public static string GetString(DTStringID id)
        {
            return GetString(id.ToString());
        }

        public static string GetString(Strings.StringId id)
        {
            return GetString(id.ToString());
        }
    }
}
