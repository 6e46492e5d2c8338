using System.Windows.Input;

namespace JalraLia.NET.Common.View.Controls.CharacterRestrictingTextBoxes
{
    /// <summary>A text box that refuses the characters listed in RestrictedSymbols and lets every other one through.</summary>
    public class BlackListCharactersTextBox : BaseRestrictingTextBox
    {
        public string RestrictedSymbols { get; set; } = string.Empty;

        /// <summary>Every key types; the typed characters are checked by IsAllowed(char).</summary>
        protected override bool IsAllowed(Key k)
        {
            return k != Key.Space || IsAllowed(' ');
        }

        protected override bool IsAllowed(char c, int? position = null)
        {
            return RestrictedSymbols.IndexOf(c) < 0;
        }
    }
}
