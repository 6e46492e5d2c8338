/*
 * Backs the general preferences page. It covers the tray agent and autorun, automount, anonymous
 * statistics, AddToIC, mount mode, theme and accent colour, language, and menu size.
 * SetInitialValues loads each stored setting into a bound property and an "Old" snapshot.
 * IsAnyOptionChanged compares the two. Apply writes everything back and triggers side effects such
 * as starting the agent, sending statistics events and switching the theme. The language list is
 * built from the engine on first use. CanMoveToNextPage shows a warning while the tray agent is
 * off.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using JalraLia.NET.Common.AdminRightsFeatures;
using JalraLia.NET.Common.Localization;
using JalraLia.NET.Common.Utils;
using JalraLia.NET.Common.Utils.Clases;
using JalraLia.NET.Common.View.SecondaryWindows.DTMessageBox;
using DTClient.Themes;

namespace DTClient.ViewModel.Wizards.Pages
{
    internal sealed class GeneralPageVM : Preferences.PreferencesPageBase
    {
        #region Committed settings
        /// <summary>
        /// Live values bound to the view. Each setter ignores equal values and raises NextIsEnabled
        /// along with its own name.
        /// </summary>
        private bool _useTrayAgent;
        private bool _autorun;
        private bool _autoMount;
        private bool _sendAnonymousStatistic;
        private bool _addToIC;
        private bool _getAccentColorFromOS;
        private bool _mountToNewDevice;
        private bool _mountToExistingDevice;
        private bool _isDarkTheme;
        private bool _isLightTheme;
        private DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize> _currentMenuSize;
        #endregion

        #region Data members

        /// <summary>
        /// Snapshot taken by SetInitialValues, which IsAnyOptionChanged compares against.
        /// </summary>
        private bool _useTrayAgentOld;
        private bool _autorunOld;
        private bool _autoMountOld;
        private bool _sendAnonymousStatisticOld;
        private bool _addToICOld;
        private bool _getAccentColorFromOSOld;
        private bool _mountToNewDeviceOld;
        private bool _mountToExistingDeviceOld;
        private bool _isDarkThemeOld;
        private bool _isLightThemeOld;
        #endregion

        #region Constructors

        public GeneralPageVM(DotNetCommon.ViewModel.Wizards.Base.DTWizardBase wizard)
            : base(wizard)
        {
            // The update event only raises a notification. IsUpdateAvailable itself re-queries on
            // every read.
            DotNetCommon.Utils.EventAggregator.OnUpdateIsAvailable += () => OnPropertyChanged("IsUpdateAvailable");
        }
        #endregion

        public override void SetInitialValues()
        {
            base.SetInitialValues();

            // Autorun is loaded after UseTrayAgent because the UseTrayAgent setter copies its
            // value into Autorun; this order leaves the stored autorun value in place. Note the
            // defaults: the agent defaults to off, while statistics and AddToIC default to on.
            UseTrayAgent = _useTrayAgentOld = Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetInt("StartTrayAgent", "Config", 0));
            Autorun = _autorunOld = Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetAutorun());
            Automount = _autoMountOld = Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetAutomount());
            SendAnonymousStatistic = _sendAnonymousStatisticOld = Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetInt("AllowAnonymousReport", "", 1));
            AddToIC = _addToICOld = Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetInt("AddToIC", "", 1));
            // Both mount flags come from the one MountType value, so they start as opposites: 0
            // gives new-device mode and 1 gives existing-device mode.
            MountToExistingDevice = _mountToExistingDeviceOld = Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetInt("MountType", "GuiNamespace", 0));
            MountToNewDevice = _mountToNewDeviceOld = !Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetInt("MountType", "GuiNamespace", 0)); 
            // When the accent setter turns true, it replaces the theme flags with the system
            // theme. The theme flags are loaded on the next lines so that the snapshot holds the
            // theme actually in use.
            GetAccentColorFromOS = _getAccentColorFromOSOld = Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetInt("GetAccentColorFromOS", "Config", 1));
            IsDarkTheme = _isDarkThemeOld = ThemeManager.Instance.IsDarkTheme;
            IsLightTheme = _isLightThemeOld = !IsDarkTheme;
            // Menu size defaults to Adaptive. The item whose numeric value matches the stored
            // number is selected, so a stored (int)MenuSize.Large picks the third item. A number
            // that matches no item leaves CurrentMenuSize null.
            int menuSize = DotNetCommon.BaseApp.settings.GetInt("MenuSize", "Config", (int)MenuSize.Adaptive);
            CurrentMenuSize = _oldCurrentMenuSize = MenuSizeCollection.FirstOrDefault(item => (int)item.Value == menuSize);

            // Before Windows 10 the accent option is forced off in both the live value and the
            // snapshot, so this adjustment is not counted as a user change.
            if (!UACHelper.IsWindows10OrHigher())
            {
                GetAccentColorFromOS = _getAccentColorFromOSOld = false;
            }
        }

        #region Properties

        public bool UseTrayAgent
        {
            get
            {
                return _useTrayAgent;
            }
            set
            {
                if (value == _useTrayAgent) return;

                _useTrayAgent = value;

                // Turning the agent on or off also sets Autorun to the same value.
                Autorun = value;

                OnPropertyChanged("UseTrayAgent");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool Autorun
        {
            get
            {
                return _autorun;
            }
            set
            {
                if (value == _autorun) return;

                _autorun = value;

                OnPropertyChanged("Autorun");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool Automount
        {
            get
            {
                return _autoMount;
            }
            set
            {
                if (value == _autoMount) return;

                _autoMount = value;

                OnPropertyChanged("Automount");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool SendAnonymousStatistic
        {
            get
            {
                return _sendAnonymousStatistic;
            }
            set
            {
                if (value == _sendAnonymousStatistic) return;

                _sendAnonymousStatistic = value;

                OnPropertyChanged("SendAnonymousStatistic");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool AddToIC
        {
            get
            {
                return _addToIC;
            }
            set
            {
                if (value == _addToIC) return;

                _addToIC = value;

                OnPropertyChanged("AddToIC");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool IsDarkTheme
        {
            get
            {
                return _isDarkTheme;
            }
            set
            {
                if (value == _isDarkTheme) return;

                _isDarkTheme = value;

                OnPropertyChanged("IsDarkTheme");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool IsLightTheme
        {
            get
            {
                return _isLightTheme;
            }
            set
            {
                if (value == _isLightTheme) return;

                _isLightTheme = value;

                OnPropertyChanged("IsLightTheme");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool GetAccentColorFromOS
        {
            get
            {
                return _getAccentColorFromOS;
            }
            set
            {
                if (value == _getAccentColorFromOS) return;

                _getAccentColorFromOS = value;
                // Only enabling the option makes the theme flags follow the system's dark mode.
                // Disabling it keeps the current flags.
                if (_getAccentColorFromOS)
                {
                    IsDarkTheme = ThemeManager.Instance.IsSystemInDarkTheme;
                    IsLightTheme = !IsDarkTheme;
                }

                OnPropertyChanged("GetAccentColorFromOS");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Shown only on Windows 10 or later, the same condition SetInitialValues uses to force the
        /// option off.
        /// </summary>
        public bool GetAccentColorFromOSVisible
        {
            get
            {
                return UACHelper.IsWindows10OrHigher();
            }
        }

        /// <summary>
        /// Hidden while the system uses high contrast.
        /// </summary>
        public bool IsThemeSelectionVisible
        {
            get
            {
                return !ThemeManager.Instance.IsHighContrast;
            }
        }

        public bool IsWebIndexingVisible
        {
            get { return false; }
        }

        public string ThemesTooltip
        {
            // Localized format string with the product name filled into its placeholder.
            get { return string.Format(DTLocalization.GetString(6658), "DAEMON Tools Lite"); }
        }

        /// <summary>
        /// The two mount flags do not update each other here. Apply stores only
        /// MountToExistingDevice, so this flag affects only change detection.
        /// </summary>
        public bool MountToNewDevice
        {
            get { return _mountToNewDevice; }
            set
            {
                if (_mountToNewDevice == value)
                    return;

                _mountToNewDevice = value;
                OnPropertyChanged("MountToNewDevice");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public bool MountToExistingDevice
        {
            get { return _mountToExistingDevice; }
            set
            {
                if (_mountToExistingDevice == value)
                    return;

                _mountToExistingDevice = value;
                OnPropertyChanged("MountToExistingDevice");
                OnPropertyChanged("NextIsEnabled");
            }
        }
        #endregion DataBinding


        #region IPageVM members

        public override Visibility PreviousButtonVisibility
        {
            get { return Visibility.Visible; }
        }

        public override Visibility MainWindowButtonVisibility
        {
            get { return Visibility.Collapsed; }
        }

        /// <summary>
        /// Asked anew on every read.
        /// </summary>
        public bool IsUpdateAvailable
        {
            get { return DotNetCommon.BaseApp.IsUpdateAvailable(); }
        }

        public override bool IsAnyOptionChanged()
        {
            // Autorun counts only while the agent is on, matching Apply, which stores UseTrayAgent
            // && Autorun. IsLightTheme is left out because Apply picks the stored scheme from
            // IsDarkTheme alone. Language and menu size are compared by item reference; if
            // Languages was never read, both language fields are null and therefore equal.
            return UseTrayAgent != _useTrayAgentOld ||
                   (UseTrayAgent && Autorun != _autorunOld) ||
                   Automount != _autoMountOld ||
                   MountToExistingDevice != _mountToExistingDeviceOld ||
                   MountToNewDevice != _mountToNewDeviceOld ||
                   AddToIC != _addToICOld ||
                   SendAnonymousStatistic != _sendAnonymousStatisticOld ||
                   IsDarkTheme != _isDarkThemeOld ||
                   GetAccentColorFromOS != _getAccentColorFromOSOld ||
                   CurrentLanguage != _oldLanguage ||
                   CurrentMenuSize != _oldCurrentMenuSize;
        } 

        /// <summary>
        /// Writes every option back whether or not it changed, and always returns true. The agent
        /// flag is stored before UseAgent and before autorun is written. Language changes come
        /// last.
        /// </summary>
        public override bool Apply()
        {
            // Read before the setting is overwritten below, so the forced statistics event is sent
            // only when the user actually toggled the option.
            bool isStatSettingChanged = Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetInt("AllowAnonymousReport", "", 1)) != SendAnonymousStatistic;

            if (isStatSettingChanged)
            {
                DotNetCommon.Utils.SenderGoogleAnalytics.ForceSendMessageEvent("OptionChanges", "AllowStat", SendAnonymousStatistic.ToString(), 0);
            }

            DotNetCommon.BaseApp.settings.SetInt("AllowAnonymousReport", "", Convert.ToInt32(SendAnonymousStatistic));

            DotNetCommon.BaseApp.settings.SetInt("AddToIC", "", Convert.ToInt32(AddToIC));

            // Only for switching the tray agent off: when exit confirmation is enabled and the
            // user does not answer Yes, the agent setting reverts to on before it is saved, and
            // Autorun (which the agent's setter follows) back to its stored value.
            if (Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetInt("StartTrayAgent", "Config", 0)) != UseTrayAgent && UseTrayAgent == false)
            {
                if ((bool)DotNetCommon.BaseApp.UserPreferencesManager.ConfirmExitTray != false && DTMessageBox.Show(string.Format(DTLocalization.GetString(6408), "DAEMON Tools Lite"), MessageBoxButton.YesNo, MessageBoxImage.Question, null, false, MessageBoxResult.None) != MessageBoxResult.Yes)
                {
                    UseTrayAgent = true;
                    Autorun = Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetAutorun());
                }
            }
            DotNetCommon.BaseApp.settings.SetInt("StartTrayAgent", "Config", Convert.ToInt32(UseTrayAgent));

            // Called only after the final agent flag, possibly reverted above, has been stored.
            DotNetCommon.BaseApp.UseAgent();

            // Autorun is stored as on only together with the agent. For example, agent off with
            // Autorun true stores 0.
            DotNetCommon.BaseApp.settings.SetAutorun(Convert.ToInt32(UseTrayAgent && Autorun));
            DotNetCommon.BaseApp.settings.SetAutomount(Convert.ToInt32(Automount));

            // The menu size is written, and its event fired, only when a different item was
            // picked.
            if(CurrentMenuSize != _oldCurrentMenuSize)
            {
                DotNetCommon.BaseApp.settings.SetInt("MenuSize", "Config", (int)CurrentMenuSize.Value);
                DotNetCommon.Utils.EventAggregator.FireMenuSizeChanged(CurrentMenuSize.Value);
            }

            // Compares against the stored mount type before it is overwritten below, so the event
            // reports only real changes.
            if (MountToExistingDevice != Convert.ToBoolean(DotNetCommon.BaseApp.settings.GetInt("MountType", "GuiNamespace", 0)))
                DotNetCommon.Utils.SenderGoogleAnalytics.SendMessageEvent("OptionChanges", "Mount options", MountToExistingDevice ? "Mount to existing" : "Quick mount", 0);

            DotNetCommon.BaseApp.settings.SetInt("MountType", "GuiNamespace", Convert.ToInt32(MountToExistingDevice));
            DotNetCommon.BaseApp.settings.SetInt("GetAccentColorFromOS", "Config", Convert.ToInt32(GetAccentColorFromOS));
            // The scheme is persisted as "Dark" or "White" before ThemeManager is told to apply it
            // for the Preferences action.
            JalraLia.NET.Common.Utils.RegistryHelper.SetString("GuiNamespace", "CurrentColorScheme", IsDarkTheme ? "Dark" : "White");
            ThemeManager.Instance.SetCurrentTheme(Themes.ThemeManager.ChangeAction.Preferences);

            ApplyLanguageChanges();

            return true;
        }

        /// <summary>
        /// Does nothing unless the selection differs from the snapshot. It sets the engine's active
        /// language, refreshes translations, and then moves the snapshot to the new item, so a
        /// repeat call is a no-op. When the tray agent is in use, it is shut down and started again
        /// through UseAgent.
        /// </summary>
        public void ApplyLanguageChanges()
        {
            if (CurrentLanguage != _oldLanguage)
            {
                DotNetCommon.Utils.EngineHelper.DaemonEngine.GetLanguageManager().SetActiveLanguage(CurrentLanguage.Value);

                TranslationManager.Instance.OnLanguageChanged();
                _oldLanguage = CurrentLanguage;

                if (UseTrayAgent)
                {
                    DotNetCommon.BaseApp.ShutdownAgent();
                    DotNetCommon.BaseApp.UseAgent();
                }
            }
        }

        /// <summary>
        /// Builds the language list from the engine. Labels are "native (internal)", or just the
        /// native name when both are equal. The active language is matched by internal name; with
        /// no match, index 0 is selected. If the engine reports no languages, indexing the empty list
        /// throws.
        /// </summary>
        private void CreateLanguagesCollection()
        {
            languages = new ObservableCollection<DotNetCommon.ViewModel.Base.ViewModelItem<EngineLib.ILanguage>>();

            EngineLib.ILanguageManager languageManager = DotNetCommon.Utils.EngineHelper.DaemonEngine.GetLanguageManager();

            int count = languageManager.GetLanguagesCount();
            int activeLanguageIndex = 0;
            string activeLanguageInternalName = languageManager.GetActiveLanguage().GetName();

            for (int i = 0; i < count; ++i)
            {
                EngineLib.ILanguage lang = languageManager.GetLanguageByIdx(i);
                string internalName = lang.GetName();
                string nativeName = lang.GetNativeName();

                if (internalName == nativeName)//sami -> sami
                {
                    languages.Add(new DotNetCommon.ViewModel.Base.ViewModelItem<EngineLib.ILanguage>(nativeName, lang));
                }
                else
                {
                    languages.Add(new DotNetCommon.ViewModel.Base.ViewModelItem<EngineLib.ILanguage>(nativeName + " (" + internalName + ")", lang));
                }

                if (activeLanguageInternalName == internalName)
                {
                    activeLanguageIndex = i;
                }
            }

            // Both fields are assigned directly to the same item. This raises no notifications,
            // and the page starts with no pending language change.
            currentLanguage = languages[activeLanguageIndex];
            _oldLanguage = languages[activeLanguageIndex];
        }

        private ObservableCollection<DotNetCommon.ViewModel.Base.ViewModelItem<EngineLib.ILanguage>> languages;
        /// <summary>
        /// Public backing field of CurrentLanguage and its snapshot, both filled by
        /// CreateLanguagesCollection.
        /// </summary>
        public DotNetCommon.ViewModel.Base.ViewModelItem<EngineLib.ILanguage> currentLanguage;
        public DotNetCommon.ViewModel.Base.ViewModelItem<EngineLib.ILanguage> _oldLanguage;

        public DotNetCommon.ViewModel.Base.ViewModelItem<EngineLib.ILanguage> CurrentLanguage
        {
            get
            {
                return currentLanguage;
            }
            set
            {
                if (currentLanguage == value)
                    return;

                currentLanguage = value;
                OnPropertyChanged("CurrentLanguage");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        public ObservableCollection<DotNetCommon.ViewModel.Base.ViewModelItem<EngineLib.ILanguage>> Languages
        {
            get
            {
                // The first read builds the list, which also sets the current and snapshot
                // language.
                if (languages == null)
                {
                    CreateLanguagesCollection();
                }

                return languages;
            }
        }

        public DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize> CurrentMenuSize
        {
            get
            {
                return _currentMenuSize;
            }
            set
            {
                if (_currentMenuSize == value)
                    return;

                _currentMenuSize = value;
                OnPropertyChanged("CurrentMenuSize");
                OnPropertyChanged("NextIsEnabled");
            }
        }

        /// <summary>
        /// Lazily filled menu-size items, and the item selected by SetInitialValues as the
        /// snapshot.
        /// </summary>
        private ObservableCollection<DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize>> _menuSize;
        private DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize> _oldCurrentMenuSize;

        public ObservableCollection<DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize>> MenuSizeCollection
        {
            get
            {
                // Four fixed entries labelled by translation id, in the order Small, Medium,
                // Large, Adaptive. SetInitialValues finds them by their numeric value, not their
                // position.
                if (_menuSize == null)
                {
                    _menuSize = new ObservableCollection<DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize>>();
                    _menuSize.Add(new DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize>(6694, MenuSize.Small));
                    _menuSize.Add(new DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize>(6695, MenuSize.Medium));
                    _menuSize.Add(new DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize>(6696, MenuSize.Large));
                    _menuSize.Add(new DotNetCommon.ViewModel.Base.ViewModelItem<MenuSize>(6697, MenuSize.Adaptive));
                }
                return _menuSize;
            }
        }

        public override bool CanMoveToNextPage(bool resetErrorState = true, bool notifyLinkedModel = true)
        {
            // With the agent off, the page's error text becomes a warning.
            if(!UseTrayAgent)
            {
                ErrorText.TranslationId = 6351;
                ErrorMessageImage = MessageBoxImage.Warning;
            }
            else
            {
                // Clears the error only when it is this agent warning, so errors set for other
                // reasons stay.
                if (ErrorText.TranslationId == 6351)
                    ErrorText.TranslationId = 0;
            }

            // UseTrayAgent is passed as resetErrorState, so a reset is requested only while the
            // agent is on. The warning set above is therefore not asked to be reset.
            return base.CanMoveToNextPage(UseTrayAgent, notifyLinkedModel);
        }

        #endregion IPageVM members
    }
}
