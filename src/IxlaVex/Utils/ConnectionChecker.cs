using System;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;

namespace IxlaVex.Utils
{
    /// <summary>
    /// Fetches the release notes of this version, in the setup's language, from the address in
    /// the "Installer\ReleaseNotesUrl" setting.
    /// </summary>
    internal static class ConnectionChecker
    {
        public const string DefaultNotesUrl = "https://product.example/releasenotes";

        private static string _notes;

        /// <summary>
        /// The notes' JSON ({"success":true,"data":{"bugsfix":[...],"whatsnew":[...]}}), or ""
        /// when they cannot be had. Fetched once; force fetches again.
        /// </summary>
        public static string GetNotes(bool force)
        {
            if (_notes != null && !force) return _notes;

            string url = RegistryHelper.GetString("Installer", "ReleaseNotesUrl", DefaultNotesUrl);
            string query = (url.Contains("?") ? "&" : "?") + "lang=" + LocalizationManager.Instance.GetActiveLanguage().LCID;
            try
            {
                using (var client = new TimeoutWebClient())
                {
                    _notes = client.DownloadString(url + query);
                }
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, "ConnectionChecker.GetNotes");
                _notes = "";
            }

            return _notes;
        }
    }
}
