/*
 * Keeps one merged resource dictionary of theme colors in the application resources, switching
 * between normal and high-contrast color files. The singleton subscribes to system preference
 * changes and reapplies the theme when they occur. SetTheme replaces the same merged-dictionary
 * slot each time and raises OnThemeChanged after a dictionary loads. isShouldSkipTheme records the
 * applied theme, or the current high-contrast scheme name, to avoid reloading an unchanged theme.
 */
using System;
using Microsoft.Win32;
using System.IO;
using System.Windows;

namespace IxlaVex.ViewModel
{
    public class ThemeManager
    {
        public delegate void ThemeChanged();

        private static ThemeManager instance = null;
        private string _currentHighContrastSchema = "";

        /// <summary>
        /// Slot in MergedDictionaries that holds the theme; -1 means no theme has been added yet.
        /// </summary>
        private int _resourceIndex = -1;
        private Uri _currentThemeUri;

        private ThemeManager()
        {
            // General preference changes include switching high contrast on or off, so the color
            // file is chosen again.
            Microsoft.Win32.SystemEvents.UserPreferenceChanged += (s, e) =>
               {
                   if (e.Category == UserPreferenceCategory.General)
                   {
                       SetCurrentTheme();
                   }
               };
        }

        public static ThemeManager Instance
        {
            get
            {
                return instance ??
                       (instance = new ThemeManager());
            }
        }

        public void SetCurrentTheme()
        {
            string theme = "UltraTheme";
            theme = "LiteTheme";

            string schemaFileName = "Colors.xaml";
            if (SystemParameters.HighContrast)
            {
                schemaFileName = "HighContrastColors.xaml";
            }

            // Builds a relative URI such as "LiteTheme\Colors.xaml".
            string uri = string.Format("{0}\\{1}", theme, schemaFileName);
            SetTheme(new Uri(uri, UriKind.Relative));      
        }

        /// <summary>
        /// True only when the last theme applied was high contrast and the registry gave a
        /// non-empty scheme name.
        /// </summary>
        public bool isHighContrastTheme()
        {
            return !string.IsNullOrEmpty(_currentHighContrastSchema);
        }

        //returns true if _currentThemeUri is same as themeUri
        private bool isShouldSkipTheme(Uri themeUri)
        {
            // High-contrast themes share one URI, so the user's scheme name decides whether
            // anything changed; a different scheme forces a reload.
            if (themeUri.ToString().Contains("HighContrast"))
            {
                string userHighContrastSchema = (string)Registry.GetValue("HKEY_CURRENT_USER\\Control Panel\\Accessibility\\HighContrast",
                    "High Contrast Scheme", "");

                if (userHighContrastSchema == _currentHighContrastSchema)
                    return true;
                else
                    _currentHighContrastSchema = userHighContrastSchema;

            }
            else
            {
                if (themeUri == _currentThemeUri) return true;
                // Leaving high contrast clears the recorded scheme, so a later switch back
                // reloads.
                _currentHighContrastSchema = "";
            }
            // The new theme is recorded before it is loaded.
            _currentThemeUri = themeUri;
            return false;
        }

        private void SetTheme(Uri themeUri)
        {
            if (isShouldSkipTheme(themeUri)) return;
            ResourceDictionary dict = null;

            try
            {
                // An IOException while loading leaves dict null, so nothing is replaced and no
                // event is raised.
                dict = Application.LoadComponent(themeUri) as ResourceDictionary;
            }
            catch (IOException)
            {
            }

            if (dict != null)
            {

                // The first theme is appended and its index kept; later themes overwrite that
                // slot, so old colors are replaced rather than stacked.
                if (_resourceIndex == -1)
                {
                    Application.Current.Resources.MergedDictionaries.Add(dict);
                    _resourceIndex = Application.Current.Resources.MergedDictionaries.Count - 1;
                }
                else
                {
                    Application.Current.Resources.MergedDictionaries[_resourceIndex] = dict;
                }

                // Listeners are told only after the new dictionary is in place.
                if (OnThemeChanged != null)
                {
                    OnThemeChanged();
                }
            }
        }

        public event ThemeChanged OnThemeChanged;

    }
    
    
}
