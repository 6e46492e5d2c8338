using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using JalraLia.NET.Common.AdminRightsFeatures;
using JalraLia.NET.Common.Utils;
using Microsoft.Win32;

namespace DTClient.Themes
{
    /// <summary>
    /// Loads the colour dictionary of the current theme (light, dark or high contrast) into the
    /// application's resources and swaps it when the choice or Windows' settings change.
    /// </summary>
    public class ThemeManager
    {
        /// <summary>
        /// What caused the theme to be set again.
        /// </summary>
        public enum ChangeAction
        {
            Startup = 0,
            Preferences = 1,
            System = 2
        }

        /// <summary>
        /// Default follows the saved choice (or Windows' app theme when the accent colour comes from
        /// Windows).
        /// </summary>
        public enum ThemeType
        {
            Default = 0,
            Light = 1,
            Dark = 2,
            HighContrast = 3
        }

        public delegate void ThemeChanged();

        private static ThemeManager _instance;
        private int _resourceIndex = -1;
        private ThemeType _currentTheme = ThemeType.Default;

        private ThemeManager()
        {
            // High contrast and the app theme are general preference changes.
            SystemEvents.UserPreferenceChanged += (s, e) =>
            {
                if (e.Category == UserPreferenceCategory.General)
                {
                    SetCurrentTheme(ThemeType.Default, ChangeAction.System);
                }
            };
        }

        public static ThemeManager Instance
        {
            get { return _instance ?? (_instance = new ThemeManager()); }
        }

        public event ThemeChanged OnThemeChanged;

        public bool IsDarkTheme
        {
            get { return _currentTheme == ThemeType.Dark; }
        }

        public bool IsHighContrast
        {
            get { return SystemParameters.HighContrast; }
        }

        /// <summary>
        /// Windows' app theme: AppsUseLightTheme 0 means dark.
        /// </summary>
        public bool IsSystemInDarkTheme
        {
            get
            {
                object value = Registry.GetValue(@"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Themes\Personalize", "AppsUseLightTheme", 1);
                return value is int && (int)value == 0;
            }
        }

        public void SetCurrentTheme(ChangeAction action)
        {
            SetCurrentTheme(ThemeType.Default, action);
        }

        public void SetCurrentTheme(ThemeType theme, ChangeAction action = ChangeAction.System)
        {
            if (theme == ThemeType.Default)
            {
                theme = ResolveDefaultTheme();
            }
            ApplyTheme(theme);
            UpdateWindowColorTitle();
        }

        /// <summary>
        /// High contrast wins; then Windows' app theme when GetAccentColorFromOS is on (Windows 10
        /// and later); otherwise the saved CurrentColorScheme ("Dark" or "White").
        /// </summary>
        private ThemeType ResolveDefaultTheme()
        {
            if (IsHighContrast)
                return ThemeType.HighContrast;
            if (UACHelper.IsWindows10OrHigher() && RegistryHelper.GetBool("Config", "GetAccentColorFromOS", true))
                return IsSystemInDarkTheme ? ThemeType.Dark : ThemeType.Light;
            return RegistryHelper.GetString("GuiNamespace", "CurrentColorScheme", "White") == "Dark" ? ThemeType.Dark : ThemeType.Light;
        }

        private void ApplyTheme(ThemeType theme)
        {
            if (theme == _currentTheme || Application.Current == null)
                return;

            string fileName = theme == ThemeType.Dark ? "DarkColors.xaml"
                : theme == ThemeType.HighContrast ? "HighContrastColors.xaml"
                : "LightColors.xaml";
            ResourceDictionary dict = null;
            try
            {
                dict = Application.LoadComponent(new Uri("/DTLite;component/Themes/" + fileName, UriKind.Relative)) as ResourceDictionary;
            }
            catch (IOException)
            {
            }
            if (dict == null)
                return;

            // The first load adds a slot; later themes replace that same slot. The images the
            // windows look up by key come with the first load.
            if (_resourceIndex == -1)
            {
                Application.Current.Resources.MergedDictionaries.Add((ResourceDictionary)Application.LoadComponent(
                    new Uri("/JalraLia.NET.Common;component/View/Resources/Icons.xaml", UriKind.Relative)));
                Application.Current.Resources.MergedDictionaries.Add(dict);
                _resourceIndex = Application.Current.Resources.MergedDictionaries.Count - 1;
            }
            else
            {
                Application.Current.Resources.MergedDictionaries[_resourceIndex] = dict;
            }
            _currentTheme = theme;

            if (OnThemeChanged != null)
            {
                OnThemeChanged();
            }
        }

        private const int DWMWA_USE_IMMERSIVE_DARK_MODE = 20;

        [DllImport("dwmapi.dll")]
        private static extern int DwmSetWindowAttribute(IntPtr hwnd, int attribute, ref int value, int size);

        /// <summary>
        /// Gives the main window's title bar the theme's colour (dark or light) on Windows 10 and
        /// later.
        /// </summary>
        public void UpdateWindowColorTitle()
        {
            if (!UACHelper.IsWindows10OrHigher() || Application.Current == null || Application.Current.MainWindow == null)
                return;
            IntPtr hwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            if (hwnd == IntPtr.Zero)
                return;
            int dark = IsDarkTheme ? 1 : 0;
            try
            {
                DwmSetWindowAttribute(hwnd, DWMWA_USE_IMMERSIVE_DARK_MODE, ref dark, sizeof(int));
            }
            catch (Exception ex)
            {
                Tracer.TraceException(ex, nameof(UpdateWindowColorTitle));
            }
        }
    }
}
