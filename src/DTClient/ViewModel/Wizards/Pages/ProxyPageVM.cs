/*
 * Backs the wizard page for proxy settings: whether a proxy is used, its host and port, and an
 * optional user name and password. SetInitialValues loads these from Config\ConnectionSettings and
 * keeps Old copies. IsAnyOptionChanged compares against those copies, and Apply checks validity
 * before writing every value back, with the password encrypted. Validation goes through
 * IDataErrorInfo: the indexer asks Validators about one field, records pass or fail in
 * validProperties, and recomputes AllPropertiesValid.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Text;
using System.Windows;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DotNetCommon.Utils;
using DotNetCommon.ViewModel.Wizards.Base;
using DTClient.ViewModel.Wizards.Pages.Preferences;
using JalraLia.NET.Common.Utils;
using DotNetCommon;

namespace DTClient.ViewModel.Wizards.Pages
{
    internal sealed class ProxyPageVM : PreferencesPageBase, IDataErrorInfo
    {
        /// <summary>
        /// All four field keys start out valid, so ValidateProperties can read them before any
        /// binding has asked the indexer.
        /// </summary>
        public ProxyPageVM(DTWizardBase wizard)
            : base(wizard)
        {
            validProperties = new Dictionary<string, bool>();
            validProperties.Add("Host", true);
            validProperties.Add("PortString", true);
            validProperties.Add("UserName", true);
            validProperties.Add("Password", true);
        }

        /// <summary>
        /// Each value has an Old twin that holds what SetInitialValues loaded.
        /// </summary>
        private bool _useProxyServer;
        private bool _useProxyServerOld;

        private string _host;
        private string _hostOld;

        private string _portString;
        private string _portStringOld;

        private bool _authentication;
        private bool _authenticationOld;

        private string _userName;
        private string _userNameOld;

        private string _password;
        private string _passwordOld;

        /// <summary>
        /// The port is kept as text so any input can be typed; it is converted to a number only in
        /// Apply.
        /// </summary>
        public string PortString
        {
            get { return _portString; }
            set
            {
                if (value == _portString)
                    return;
                _portString = value;
                OnPropertyChanged("PortString");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public string Host
        {
            get { return _host; }
            set
            {
                if (value == _host)
                    return;
                _host = value;
                OnPropertyChanged("Host");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                if (value == _userName)
                    return;
                _userName = value;
                OnPropertyChanged("UserName");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                if (value == _password)
                    return;
                _password = value;
                OnPropertyChanged("Password");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// The user name can be edited only when a proxy is used and authentication is on.
        /// </summary>
        public bool CanEditUserName
        {
            get { return _authentication && _useProxyServer; }
        }

        /// <summary>
        /// Raising UserName makes the bound control ask the indexer for its error again.
        /// ValidateProperties then recomputes overall validity with the new Authentication value.
        /// </summary>
        public bool Authentication
        {
            get { return _authentication; }
            set
            {
                if (value == _authentication)
                    return;
                _authentication = value;
                OnPropertyChanged("Authentication");
                OnPropertyChanged("CanEditUserName");
                OnPropertyChanged("UserName");
                OnPropertyChanged("NextIsEnabled");
                ValidateProperties();
            }
        }

        /// <summary>
        /// Re-raising the dependent field names makes their bindings query the indexer again, so
        /// errors appear or clear when the proxy is switched on or off.
        /// </summary>
        public bool UseProxyServer
        {
            get { return _useProxyServer; }
            set
            {
                if (value == _useProxyServer)
                    return;
                _useProxyServer = value;
                OnPropertyChanged("UseProxyServer");
                OnPropertyChanged("Host");
                OnPropertyChanged("PortString");
                OnPropertyChanged("Authentication");
                OnPropertyChanged("CanEditUserName");
                OnPropertyChanged("UserName");
                OnPropertyChanged("NextIsEnabled");
                ValidateProperties();
            }
        }

        /// <summary>
        /// Always true, so only UseProxyServer and Authentication decide whether a field is
        /// validated.
        /// </summary>
        public bool UseGlobalServerIsChecked
        {
            get { return true; }
        }

        private bool allPropertiesValid = true;

        private Dictionary<string, bool> validProperties;

        /// <summary>
        /// Host and port are checked only while a proxy is used; user name and password also need
        /// Authentication on. Example: proxy on and Authentication off, so UserName yields null and
        /// is recorded as valid. Any other property name also yields null and is stored as valid
        /// under its own key.
        /// </summary>
        public string this[string propertyName]
        {
            get
            {
                string errorMsg = null;
                if (propertyName == "Host")
                    errorMsg = (UseGlobalServerIsChecked && UseProxyServer) ? Validators.ValidateProxyHost(Host) : null;
                if (propertyName == "PortString")
                    errorMsg = (UseGlobalServerIsChecked && UseProxyServer) ? Validators.ValidateProxyPort(PortString) : null;
                if (propertyName == "UserName")
                {
                    errorMsg = ((UseGlobalServerIsChecked && UseProxyServer && Authentication)) ? Validators.ValidateProxyUserName(UserName) : null;
                }
                if (propertyName == "Password")
                {
                    errorMsg = (UseGlobalServerIsChecked && UseProxyServer && Authentication) ? Validators.ValidateProxyPassword(Password) : null;
                }
                if (errorMsg == null)
                    validProperties[propertyName] = true;
                else
                    validProperties[propertyName] = false;
                ValidateProperties();
                return errorMsg;
            }
        }

        /// <summary>
        /// Always null; errors are reported per field through the indexer.
        /// </summary>
        public string Error
        {
            get
            {
                return (null);
            }
        }

        public bool AllPropertiesValid
        {
            get { return allPropertiesValid; }
            set
            {
                if (allPropertiesValid == value)
                    return;
                allPropertiesValid = value;
                OnPropertyChanged("AllPropertiesValid");
            }
        }

        /// <summary>
        /// Uses the pass or fail results last recorded by the indexer and does no new validation.
        /// With the proxy off, the result is always valid. With the proxy on, host and port must
        /// both have passed, and user name and password count only when Authentication is on.
        /// Example: Host recorded as false with the proxy on gives false.
        /// </summary>
        private void ValidateProperties()
        {
            if (!UseProxyServer)
            {
                AllPropertiesValid = true;
                return;
            }
            bool credentialsAreOk;
            var proxySettingsAreOk = (validProperties["Host"] && validProperties["PortString"]);
            credentialsAreOk = true;
            if (Authentication)
            {
                credentialsAreOk = (validProperties["UserName"] && validProperties["Password"]);
            }
            
            AllPropertiesValid = proxySettingsAreOk && credentialsAreOk;
        }

        public override Visibility PreviousButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility MainWindowButtonVisibility
        {
            get { return Visibility.Collapsed; }
        }

        public override void SetInitialValues()
        {
            base.SetInitialValues();
            UseProxyServer = _useProxyServerOld = Convert.ToBoolean(BaseApp.settings.GetInt("ProxyUse", "Config\\ConnectionSettings", 0));
            Host = _hostOld = BaseApp.settings.GetString("ProxyHost", "Config\\ConnectionSettings", "127.0.0.1");
            int portNumber = BaseApp.settings.GetInt("ProxyPort", "Config\\ConnectionSettings", 8080);
            PortString = _portStringOld = portNumber.ToString(CultureInfo.InvariantCulture);
            Authentication = _authenticationOld = Convert.ToBoolean(BaseApp.settings.GetInt("PortUseAuth", "Config\\ConnectionSettings", 0));
            UserName = _userNameOld = BaseApp.settings.GetString("ProxyUser", "Config\\ConnectionSettings", "User");
            // Decrypted with the same key that Apply uses to encrypt.
            Password = _passwordOld = BaseApp.settings.GetDecryptedString("ProxyEncryptedPassword", "Config\\ConnectionSettings", "password", Encoding.Unicode.GetString(Settings.CRYPT_KEY));
        }

        /// <summary>
        /// Host and port edits count only while a proxy is used, and user name and password edits
        /// only while Authentication is on. For example, editing the host with the proxy off is not
        /// reported as a change.
        /// </summary>
        public override bool IsAnyOptionChanged()
        {
            return UseProxyServer != _useProxyServerOld
                    || (UseProxyServer && Host != _hostOld)
                    || (UseProxyServer && PortString != _portStringOld)
                    || Authentication != _authenticationOld
                    || (Authentication && UserName != _userNameOld)
                    || (Authentication && Password != _passwordOld);
        }

        public override bool Apply()
        {
            // The password box is not bound, so its error is asked for here.
            _ = this["Password"];
            // AllPropertiesValid reflects the last recorded result for each field, including the
            // password check just above.
            if (!AllPropertiesValid)
            {
                DTMessageBox.Show(DTLocalization.GetString(8510), MessageBoxButton.OK, MessageBoxImage.Error); // Some of the values are invalid.
                return false;
            }

            // Text that does not convert falls back to 8080. Validation is skipped while the proxy
            // is off, so in that case a port such as "abc" is stored as 8080.
            int portNumber;
            try
            {
                portNumber = Convert.ToInt32(PortString);
            }
            catch (Exception)
            {
                portNumber = 8080;
            }
            // Every value is written whether or not it changed and whether or not a proxy is used.
            BaseApp.settings.SetInt("ProxyUse", "Config\\ConnectionSettings", 0);
            BaseApp.settings.SetInt("ProxyUse", "Config\\ConnectionSettings", Convert.ToInt32(UseProxyServer));
            BaseApp.settings.SetInt("PortUseAuth", "Config\\ConnectionSettings", Convert.ToInt32(Authentication));
            BaseApp.settings.SetInt("ProxyPort", "Config\\ConnectionSettings", portNumber);
            BaseApp.settings.SetString("ProxyHost", "Config\\ConnectionSettings", Host);
            BaseApp.settings.SetString("ProxyUser", "Config\\ConnectionSettings", UserName);
            BaseApp.settings.SetEncryptedString("ProxyEncryptedPassword", "Config\\ConnectionSettings", Password, Encoding.Unicode.GetString(Settings.CRYPT_KEY));
            return true;
        }
    }
}
