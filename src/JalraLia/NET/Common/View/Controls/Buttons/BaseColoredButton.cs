using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalraLia.NET.Common.View.Controls.Buttons
{
    /// <summary>
    /// A button with its own colours for the highlighted (mouse over) and disabled states and
    /// rounded corners; its template (ColoredButton.xaml, ColoredRoundBulletButton.xaml) uses them.
    /// A highlight brush left unset follows the normal one.
    /// </summary>
    public class BaseColoredButton : Button
    {
        /// <summary>
        /// Null default means "use the normal brush"; the Loaded handler fills it in.
        /// </summary>
        public static readonly DependencyProperty HighlightedBackgroundProperty = DependencyProperty.Register(
            nameof(HighlightedBackground), typeof(Brush), typeof(BaseColoredButton), new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty HighlightedForegroundProperty = DependencyProperty.Register(
            nameof(HighlightedForeground), typeof(Brush), typeof(BaseColoredButton), new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty HighlightedBorderBrushProperty = DependencyProperty.Register(
            nameof(HighlightedBorderBrush), typeof(Brush), typeof(BaseColoredButton), new PropertyMetadata(default(Brush)));

        /// <summary>
        /// The disabled brushes have fixed gray defaults and are never copied from the normal
        /// brushes.
        /// </summary>
        public static readonly DependencyProperty DisabledBackgroundProperty = DependencyProperty.Register(
            nameof(DisabledBackground), typeof(Brush), typeof(BaseColoredButton), new PropertyMetadata(Brushes.LightGray));

        public static readonly DependencyProperty DisabledForegroundProperty = DependencyProperty.Register(
            nameof(DisabledForeground), typeof(Brush), typeof(BaseColoredButton), new PropertyMetadata(Brushes.Gray));

        /// <summary>
        /// Default is all zeros, i.e. square corners.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            nameof(CornerRadius), typeof(CornerRadius), typeof(BaseColoredButton), new PropertyMetadata(default(CornerRadius)));

        public Brush HighlightedBackground
        {
            get => (Brush)GetValue(HighlightedBackgroundProperty);
            set => SetValue(HighlightedBackgroundProperty, value);
        }

        public Brush HighlightedForeground
        {
            get => (Brush)GetValue(HighlightedForegroundProperty);
            set => SetValue(HighlightedForegroundProperty, value);
        }

        public Brush HighlightedBorderBrush
        {
            get => (Brush)GetValue(HighlightedBorderBrushProperty);
            set => SetValue(HighlightedBorderBrushProperty, value);
        }

        public Brush DisabledBackground
        {
            get => (Brush)GetValue(DisabledBackgroundProperty);
            set => SetValue(DisabledBackgroundProperty, value);
        }

        public Brush DisabledForeground
        {
            get => (Brush)GetValue(DisabledForegroundProperty);
            set => SetValue(DisabledForegroundProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        public BaseColoredButton()
        {
            // The fallbacks are copied once, on Loaded. A later change to Background, Foreground
            // or BorderBrush is not followed by the highlight brushes. A Loaded event raised again
            // finds them already set.
            Loaded += (s, e) =>
            {
                // Copies the current value, which may itself be null if no brush was set.
                if (HighlightedBackground == null)
                    HighlightedBackground = Background;
                if (HighlightedForeground == null)
                    HighlightedForeground = Foreground;
                if (HighlightedBorderBrush == null)
                    HighlightedBorderBrush = BorderBrush;
            };
        }
    }
}
