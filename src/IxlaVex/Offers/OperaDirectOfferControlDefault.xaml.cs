/*
 * WPF consent control that the offer class creates in InitAddsWindow and reads for its checkbox
 * state. It binds to its own properties, which supply an image, a fixed text margin, and headline
 * and agreement strings picked by the active language's name, plus an IsAgreeToInstall flag that
 * raises PropertyChanged when it changes.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using System.Windows.Media;
using IxlaVex.Classes;
using JalraLia.NET.Common.Localization;
using IxlaVex.Utils;

namespace IxlaVex.Offers
{
    public partial class OperaDirectOfferControlDefault : UserControl, INotifyPropertyChanged
    {
        public OperaDirectOfferControlDefault()
        {
            InitializeComponent();

            // Self as DataContext lets the XAML bind directly to these properties.
            DataContext = this;
        }
        /// <summary>
        /// Five languages are localized here; any other name falls back to English.
        /// </summary>
        public string OperaText
        {
            get
            {
                switch (LocalizationManager.Instance.GetActiveLanguage().Name)
                {
                    case "Spanish":
                        return "Prueba el navegador Opera con los Messengers en la barra lateral";
                    case "German":
                        return "Teste den Opera Browser mit Messenger in der Seitenleiste";
                    case "Polish":
                        return "Wypróbuj Operę z komunikatorami na pasku bocznym przeglądarki";
                    case "Portuguese - Portugal":
                        return "Experimente o browser Opera com mensagens na barra lateral";
                    case "Ukranian":
                        return "Спробуйте браузер Opera з чатами на бічній панелі";
                    default:
                        return "Try Opera browser with messengers in the sidebar";
                }
            }
        }
        /// <summary>
        /// Fixed offset for the bold headline: 30 left, 95 top, 0 right, 0 bottom.
        /// </summary>
        public Thickness OperaNewTextMargin
        {
            get
            {
                return new Thickness(30, 95, 0, 0);
            }
        }
        /// <summary>
        /// Looks up an application-wide resource; the result is null if the key is missing or is
        /// not an ImageSource.
        /// </summary>
        public ImageSource ImgResource
        {
            get
            {
                return Application.Current.TryFindResource("OperaGeneric") as ImageSource;
            }
        }
        /// <summary>
        /// Bold markup is embedded in the strings. Only German and Polish are localized; every
        /// other language, including those localized in OperaText, gets English.
        /// </summary>
        public string OperaNewText
        {
            get
            {
                switch (LocalizationManager.Instance.GetActiveLanguage().Name)
                {
                    case "German":
                        return "Probiere den <b>Opera Browser</b>!";
                    case "Polish":
                        return "Wypróbuj przeglądarkę <b>Opera</b>!";
                    default:
                        return "<b>Try Opera Browser!</b>";
                }
            }
        }
        /// <summary>
        /// Same German and Polish coverage as OperaNewText, with inline anchors for the license and
        /// privacy links.
        /// </summary>
        public string AgreeText
        {
            get
            {
                switch (LocalizationManager.Instance.GetActiveLanguage().Name)
                {
                    case "German":
                        return "Ich stimme dem Download vom Opera Browser, der <a href=\"https://www.opera.com/eula/computers\">Endbenutzer-Lizenzvereinbarung</a> und den <a href=\"https://www.opera.com/privacy\">Datenschutz-Bestimmungen</a> zu." +
                            "Die Software kann jeder Zeit über das Program deinstalliert werden.";
                    case "Polish":
                        return "Wyrażam zgodę na instalację Opery i na jej <a href=\"https://www.opera.com/eula/computers\">Umowę licencyjną użytkownika końcowego</a> oraz <a href=\"https://www.opera.com/privacy\">Politykę prywatności</a>." +
                            "Oprogramowanie można usunąć w dowolnym momencie za pomocą narzędzia dodawania / usuwania programów.";
                    default:
                        return "I agree to install Opera and consent to its <a href=\"https://www.opera.com/eula/computers\">End User License Agreement</a> and <a href=\"https://www.opera.com/privacy\">Privacy Policy</a>. This software can be removed anytime via the add/remove programs utility.";
                }
            }
        }
        /// <summary>
        /// Opens the clicked link's URI through the shared helper.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            Helper.GoUrl(e.Uri.ToString());
        }

        /// <summary>
        /// Defaults to true, so the offer counts as agreed unless the user clears the box.
        /// </summary>
        private bool _isAgreeToInstall = true;
        public bool IsAgreeToInstall
        {
            get => _isAgreeToInstall;
            set
            {
                if (value == _isAgreeToInstall) return;
                _isAgreeToInstall = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the property name, so IsAgreeToInstall's setter passes no
        /// argument; it returns early on an unchanged value, so no event is raised then.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
