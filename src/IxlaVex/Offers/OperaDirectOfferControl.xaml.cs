/*
 * WPF consent control for the browser offer that binds to its own properties. These supply
 * localized headline and agreement text chosen by the active language's name, plus an
 * IsAgreeToInstall flag that raises PropertyChanged when it changes.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using JetBrains.Annotations;
using DotNetCommon.Utils;
using IxlaVex.Classes;
using IxlaVex.Utils;
using JalraLia.NET.Common.Localization;

namespace IxlaVex.Offers
{
    public partial class OperaDirectOfferControl : UserControl, INotifyPropertyChanged
    {
        public OperaDirectOfferControl()
        {
            InitializeComponent();

            // Using itself as DataContext lets the XAML bind directly to the properties below.
            DataContext = this;
        }

        /// <summary>
        /// Recomputed on every read, and it raises no change notification, so bound text follows
        /// the language that is active when the binding reads it. Unlisted languages get the
        /// English default.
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
        /// Holds inline anchor markup for the license and privacy links. There is no "Ukranian"
        /// case here, so that language gets the English agreement while its headline is localized.
        /// </summary>
        public string AgreeText
        {
            get
            {
                switch (LocalizationManager.Instance.GetActiveLanguage().Name)
                {
                    case "Spanish":
                        return "Acepto instalar Opera y estoy de acuerdo con el <a href=\"https://www.opera.com/eula/computers\">Acuerdo de Licencia de Usuario Final</a> y <a href=\"https://www.opera.com/privacy\">Política de Privacidad</a>. " +
                            "El software se puede eliminar en cualquier momento a través de agregar/quitar programas.";
                    case "German":
                        return "Ich stimme dem Download vom Opera Browser, der <a href=\"https://www.opera.com/eula/computers\">Endbenutzer-Lizenzvereinbarung</a> und den <a href=\"https://www.opera.com/privacy\">Datenschutz-Bestimmungen</a> zu." +
                            "Die Software kann jeder Zeit über das Program deinstalliert werden.";
                    case "Polish":
                        return "Wyrażam zgodę na instalację Opery i na jej <a href=\"https://www.opera.com/eula/computers\">Umowę licencyjną użytkownika końcowego</a> oraz <a href=\"https://www.opera.com/privacy\">Politykę prywatności</a>." +
                            "Oprogramowanie można usunąć w dowolnym momencie za pomocą narzędzia dodawania / usuwania programów.";
                    case "Portuguese - Portugal":
                        return "Eu concordo em instalar o Opera e concordo com seu <a href=\"https://www.opera.com/eula/computers\">Contrato de Licença de Usuário Final</a> e <a href=\"https://www.opera.com/privacy\">Política de Privacidade</a>. " +
                            "O software pode ser removido a qualquer momento através do utilitário de adição/remoção de programas.";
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
        /// Starts true, so the box is ticked unless the user clears it.
        /// </summary>
        private bool _isAgreeToInstall = true;
        public bool IsAgreeToInstall
        {
            get => _isAgreeToInstall;
            set
            {
                // Skipping an unchanged value avoids a redundant PropertyChanged event.
                if (value == _isAgreeToInstall) return;
                _isAgreeToInstall = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters call this with no
        /// argument.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
