/*
 * A text box whose accepted characters depend on RestrictionMode. Email modes allow ASCII letters,
 * digits and . @ - _, with ',' added for several addresses; Serial allows hex digits; Undefined
 * allows any character. Key presses reach the same per-character check through the key's
 * character. Pastes are filtered and trimmed to MaxLength before the text is replaced directly.
 */
using JalraLia.NET.Common.Utils;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalraLia.NET.Common.View.Controls.CharacterRestrictingTextBoxes
{
    public class RestrictionModeTextBox : BaseRestrictingTextBox
    {
        /// <summary>
        /// Undefined is the default from the property metadata, and in that mode the character
        /// check accepts every character.
        /// </summary>
        public enum Restriction
        {
            Undefined,
            EmailSingle,
            EmailMultiple,
            Serial,
        }

        public static readonly DependencyProperty RestrictionModeProperty =
            DependencyProperty.Register("RestrictionMode", typeof(Restriction), typeof(RestrictionModeTextBox),
                new PropertyMetadata(Restriction.Undefined));

        public Restriction RestrictionMode
        {
            get => (Restriction)GetValue(RestrictionModeProperty);
            set => SetValue(RestrictionModeProperty, value);
        }

        protected override bool IsAllowed(Key k)
        {
            return base.IsAllowed(k) || AllowedKey(k);
        }

        private bool AllowedKey(Key key)
        {
            var unicode = DSUtils.GetCharFromKey(key);
            return IsAllowed(unicode);
        }

        protected override bool IsAllowed(char c, int? position = null)
        {
            if (RestrictionMode == Restriction.EmailSingle || RestrictionMode == Restriction.EmailMultiple)
            {
                if (Regex.IsMatch(c.ToString(), @"^[a-zA-Z0-9]+$") ||
                    c == '.' ||
                    c == '@' ||
                    c == '-' ||
                    c == '_')
                    return true;
                else if (RestrictionMode == Restriction.EmailMultiple && c == ',')
                    return true;

                return false;
            }

            // Serial accepts only hexadecimal digits, so 'G' or '-' is refused.
            if (RestrictionMode == Restriction.Serial)
            {
                if (Regex.IsMatch(c.ToString(), @"^[a-fA-F0-9]+$"))
                    return true;
                else
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Rebuilds the text by hand instead of running the default paste. Non-string data cancels
        /// the paste, while missing or empty Unicode text returns without cancelling.
        /// </summary>
        protected override void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                if (!e.SourceDataObject.GetDataPresent(DataFormats.UnicodeText, true))
                    return;

                var newstrUnicode = e.SourceDataObject.GetData(DataFormats.UnicodeText);

                if (newstrUnicode == null)
                    return;

                var newstr = newstrUnicode as string;

                if (string.IsNullOrEmpty(newstr))
                    return;

                var _tb = (TextBox)sender;
                var temp = _tb.Text;

                // The selected range is cut out first so the pasted text replaces it; prefix and
                // suffix are then split at CaretIndex.
                if (SelectedText != "")
                {
                    temp = temp.Substring(0, _tb.SelectionStart) + temp.Substring(SelectionStart + SelectionLength);
                }    

                var prefix = "";
                var suffix = temp;

                if (_tb.CaretIndex > 0)
                { 
                    prefix = temp.Substring(0, _tb.CaretIndex);
                    suffix = temp.Substring(_tb.CaretIndex);
                }

                newstr = LeaveOnlyAllowed(newstr, null);

                var maxLength = _tb.MaxLength;
                var textLength = prefix.Length + newstr.Length + suffix.Length;

                // A MaxLength of 0 means no limit; otherwise only the pasted part is shortened.
                // With MaxLength 10, prefix 4, suffix 3 and a filtered paste of 6, delta is 3 and
                // 3 pasted characters remain.
                if (maxLength != 0 && textLength > maxLength)
                {
                    var delta = textLength - maxLength;

                    newstr = newstr.Substring(0, newstr.Length - delta);
                }

                e.CancelCommand();

                _tb.Text = prefix + newstr + suffix;
                // Cancelling first stops the default paste from also inserting the raw text; the
                // caret then lands right after the inserted part.
                _tb.CaretIndex = prefix.Length + newstr.Length;
            }
            else
            {
                e.CancelCommand();
            }
        }
    }
}
