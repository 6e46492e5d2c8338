/*
 * A path-entry text box that starts from a fixed blacklist of characters and lets XAML append more
 * through a dependency property. On top of the base per-character check it adds position rules for
 * ':', '\\' and '.'. The base check always runs first, and the position rules apply only when a
 * caller passes a position.
 */
using System.Windows;
using System.Windows.Controls;

namespace JalraLia.NET.Common.View.Controls.CharacterRestrictingTextBoxes
{
    /// <summary>
    /// Restricted symbols is "*?\"&lt;&gt;|/"
    /// </summary>
    public class PathTextBox : BlackListCharactersTextBox
    {
        /// <summary>
        /// These are the characters blocked by default; the constructor assigns them to
        /// RestrictedSymbols.
        /// </summary>
        public const string FolderPathRestriction = "*?\"<>|/";

        #region DependencyProperty

        public static readonly DependencyProperty IsFileNameAllowedProperty =
            DependencyProperty.Register("IsFileNameAllowed", typeof(bool), typeof(PathTextBox),
                new PropertyMetadata(false));

        public bool IsFileNameAllowed
        {
            get => (bool)GetValue(IsFileNameAllowedProperty);
            set => SetValue(IsFileNameAllowedProperty, value);
        }

        public static readonly DependencyProperty IsFolderPathAllowedProperty =
            DependencyProperty.Register("IsFolderPathAllowed", typeof(bool), typeof(PathTextBox),
                new PropertyMetadata(false));


        public bool IsFolderPathAllowed
        {
            get => (bool)GetValue(IsFolderPathAllowedProperty);
            set => SetValue(IsFolderPathAllowedProperty, value);
        }

        /// <summary>
        /// Appends the new value to the current RestrictedSymbols instead of replacing it, so
        /// setting "#%" and then "&amp;" leaves all three blocked; a null value appends nothing.
        /// </summary>
        private static void AdditionalRestrictedSymbolsChanged(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs args) =>
            ((PathTextBox)dependencyObject).RestrictedSymbols += (string)args.NewValue;

        public static readonly DependencyProperty AdditionalRestrictedSymbolsProperty =
            DependencyProperty.Register("AdditionalRestrictedSymbols", typeof(string), typeof(PathTextBox),
                new PropertyMetadata(null, AdditionalRestrictedSymbolsChanged));

        public string AdditionalRestrictedSymbols
        {
            get => (string)GetValue(AdditionalRestrictedSymbolsProperty);
            set => SetValue(AdditionalRestrictedSymbolsProperty, value);
        }

        #endregion

        public PathTextBox()
        {
            RestrictedSymbols = FolderPathRestriction;
        }


        /// <summary>
        /// Returns the text unchanged, so this class does no whole-string filtering.
        /// </summary>
        protected override string LeaveOnlyAllowed(string inString, TextChangedEventArgs e)
        {
            return inString;
        }

        protected override bool IsAllowed(char c, int? nullablePosition = null)
        {
            var isAllowed = base.IsAllowed(c, nullablePosition);

            if (isAllowed)
            {
                if (nullablePosition != null)
                {
                    // ':' passes only at index 1, as in "C:". A '\\' is refused at positions above
                    // 2 when Text[position - 1] is already '\\'. A '.' is refused when position
                    // equals Text.Length - 1, e.g. position 2 in "abc".
                    var position = (int)nullablePosition;
                    // ':' only in second position
                    if (c == ':' && position != 1)
                        return false;

                    // do not allow double slashes "\\"
                    if (position > 2 && c == '\\' && Text[position - 1] == c)
                        return false;

                    // do not allow a dot "." at the last position
                    if (nullablePosition == Text.Length - 1 && c.Equals('.'))
                        return false;
                }
            }
            // With no position, or when no position rule fires, the base result is returned.
            return isAllowed;
        }
    }
}
