using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace JalraLia.NET.Common.View.Controls.CharacterRestrictingTextBoxes
{
    /// <summary>
    /// A text box that lets through only the characters IsAllowed accepts: typed characters are
    /// checked at the caret, pasted text is filtered by LeaveOnlyAllowed, and key presses that type
    /// no text (Space among them) are checked by IsAllowed(Key).
    /// </summary>
    public abstract class BaseRestrictingTextBox : TextBox
    {
        protected BaseRestrictingTextBox()
        {
            DataObject.AddPastingHandler(this, OnPaste);
        }

        /// <summary>Editing and navigation keys, and shortcuts with Ctrl or Alt, always pass.</summary>
        protected virtual bool IsAllowed(Key k)
        {
            if ((Keyboard.Modifiers & (ModifierKeys.Control | ModifierKeys.Alt)) != 0)
                return true;
            switch (k)
            {
                case Key.Back: case Key.Delete: case Key.Tab: case Key.Enter: case Key.Escape:
                case Key.Left: case Key.Right: case Key.Up: case Key.Down: case Key.Home: case Key.End:
                case Key.LeftShift: case Key.RightShift: case Key.CapsLock: case Key.NumLock:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>Whether the character may be typed at the position (the caret), or anywhere when none is given.</summary>
        protected virtual bool IsAllowed(char c, int? position = null)
        {
            return true;
        }

        /// <summary>Drops the characters IsAllowed refuses.</summary>
        protected virtual string LeaveOnlyAllowed(string inString, TextChangedEventArgs e)
        {
            return new string(inString.Where(c => IsAllowed(c)).ToArray());
        }

        /// <summary>Pastes only the allowed part of the text; pastes without text are refused.</summary>
        protected virtual void OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            if (!(e.SourceDataObject.GetData(DataFormats.UnicodeText, true) is string text))
            {
                e.CancelCommand();
                return;
            }
            var allowed = LeaveOnlyAllowed(text, null);
            if (allowed != text)
                e.DataObject = new DataObject(DataFormats.UnicodeText, allowed);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!IsAllowed(e.Key))
                e.Handled = true;
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            int position = CaretIndex;
            foreach (var c in e.Text)
            {
                if (!IsAllowed(c, position++))
                {
                    e.Handled = true;
                    break;
                }
            }
            base.OnPreviewTextInput(e);
        }
    }
}
