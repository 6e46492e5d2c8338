using System;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>Tells translated texts (Localizable, view models) that the language changed.</summary>
    public class TranslationManager
    {
        private static TranslationManager _instance;
        public static TranslationManager Instance => _instance ?? (_instance = new TranslationManager());

        public LocalizationManager LocalizationManager { get; private set; } = LocalizationManager.Instance;

        public event EventHandler LanguageChanged;

        /// <summary>Makes the given manager the source of every translated string.</summary>
        public static void InitLocalization(LocalizationManager localizationManager)
        {
            Instance.LocalizationManager = localizationManager;
            Instance.OnLanguageChanged();
        }

        public void OnLanguageChanged()
        {
            LanguageChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
