using System.ComponentModel;

namespace JalraLia.NET.Common.Localization
{
    /// <summary>
    /// A text given by its id. It raises PropertyChanged when the id or the language changes, so a
    /// binding to it shows the current translation. Id 0 is no text.
    /// </summary>
    public class Localizable : INotifyPropertyChanged
    {
        private int _translationId;

        public event PropertyChangedEventHandler PropertyChanged;

        public Localizable()
        {
            TranslationManager.Instance.LanguageChanged += (s, e) => OnPropertyChanged(nameof(Text));
        }

        public Localizable(int translationId) : this()
        {
            _translationId = translationId;
        }

        public int TranslationId
        {
            get => _translationId;
            set
            {
                if (_translationId == value)
                    return;
                _translationId = value;
                OnPropertyChanged(nameof(TranslationId));
                OnPropertyChanged(nameof(Text));
            }
        }

        public string Text => TranslationId == 0 ? string.Empty : DTLocalization.GetString(TranslationId);

        public override string ToString()
        {
            return Text;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
