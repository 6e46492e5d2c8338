using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalraLia.NET.Common.View.Controls.CheckBoxes
{
    /// <summary>A check box with its own colour for the highlighted (mouse over) state, used by its template.</summary>
    public class BaseColoredCheckBox : CheckBox
    {
        public static readonly DependencyProperty HighlightedForegroundProperty = DependencyProperty.Register(
            nameof(HighlightedForeground), typeof(Brush), typeof(BaseColoredCheckBox), new PropertyMetadata(default(Brush)));

        public Brush HighlightedForeground
        {
            get => (Brush)GetValue(HighlightedForegroundProperty);
            set => SetValue(HighlightedForegroundProperty, value);
        }

        public BaseColoredCheckBox()
        {
            // On load an unset highlight colour takes the current Foreground, once. Later
            // Foreground changes are not followed, and a colour set before loading is kept.
            Loaded += (s, e) =>
            {
                if (HighlightedForeground == null)
                    HighlightedForeground = Foreground;
            };
        }
    }
}
