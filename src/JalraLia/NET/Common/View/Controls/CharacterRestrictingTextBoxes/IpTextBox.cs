/*
 * Limits input to ASCII digits and dots. A key is accepted when the base class accepts it, or when
 * its character passes that check.
 */
using JalraLia.NET.Common.Utils;
using System.Text.RegularExpressions;
using System.Windows.Input;

namespace JalraLia.NET.Common.View.Controls.CharacterRestrictingTextBoxes
{
    public class IpTextBox : BaseRestrictingTextBox
    {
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
            // The one-character string matches only '0' to '9' or '.', so letters, colons and
            // non-ASCII digits are refused.
            if (Regex.IsMatch(c.ToString(), @"^[0-9\.]+$"))
                return true;
            return false;
        }
    }
}
