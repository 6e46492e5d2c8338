/*
 * Extends the WPF RadioButton with dependency properties for per-state brushes, bullet size and
 * placement, highlight flags and corner radius, which a style or template can bind to. The class
 * draws nothing itself and holds no other state. Its only logic is a fallback: when the control
 * loads and when its style changes, any of the three Highlighted brushes that is still null is
 * given the current Background, BorderBrush or Foreground. A highlight state with no colors of its
 * own therefore looks like the normal state.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace JalraLia.NET.Common.View.Controls.RadioButtons
{
    /// <summary>
    /// Only stores values and applies the Highlighted fallback. How checked, highlighted or
    /// disabled states look is decided by whatever template reads these properties.
    /// </summary>
    public class BaseColoredRadioButton : RadioButton
    {
        #region Binding Properties

        /// <summary>
        /// Highlighted color
        /// </summary>
        public Brush HighlightedBackground
        {
            // Null by default. SetUnsetStyles fills it from Background if it is still null at load
            // or style change, so a value from a caller or a style setter present at that moment
            // is kept.
            get => (Brush)GetValue(HighlightedBackgroundProperty);
            set => SetValue(HighlightedBackgroundProperty, value);
        }

        /// <summary>
        /// Font color of checked radio button
        /// </summary>
        public Brush HighlightedForeground
        {
            // Falls back to Foreground. Foreground inherits down the element tree, so the copied
            // brush may come from a parent rather than this control.
            get => (Brush)GetValue(HighlightedForegroundProperty);
            set => SetValue(HighlightedForegroundProperty, value);
        }

        /// <summary>
        /// Border color of specific radio button 
        /// </summary>
        public Brush HighlightedBorderBrush
        {
            // Falls back to BorderBrush under the same null check as the other two Highlighted
            // brushes.
            get => (Brush)GetValue(HighlightedBorderBrushProperty);
            set => SetValue(HighlightedBorderBrushProperty, value);
        }

        /// <summary>
        /// Disabled background color of specific radio button
        /// </summary>
        public Brush DisabledBackground
        {
            // The Disabled brushes have no fallback. SetUnsetStyles does not touch them, so they
            // stay null unless a caller or style sets them.
            get => (Brush)GetValue(DisabledBackgroundProperty);
            set => SetValue(DisabledBackgroundProperty, value);
        }

        /// <summary>
        /// Disabled border color of specific radio button
        /// </summary>
        public Brush DisabledBorderBrush
        {
            get => (Brush)GetValue(DisabledBorderBrushProperty);
            set => SetValue(DisabledBorderBrushProperty, value);
        }

        /// <summary>
        /// Disabled font color of specific radio button
        /// </summary>
        public Brush DisabledForeground
        {
            get => (Brush)GetValue(DisabledForegroundProperty);
            set => SetValue(DisabledForegroundProperty, value);
        }

        /// <summary>
        /// The three IsChecked brushes also get no fallback and stay null until set.
        /// </summary>
        public Brush IsCheckedBorderBrush
        {
            get => (Brush)GetValue(IsCheckedBorderBrushProperty);
            set => SetValue(IsCheckedBorderBrushProperty, value);
        }

        public Brush IsCheckedBackground
        {
            get => (Brush)GetValue(IsCheckedBackgroundProperty);
            set => SetValue(IsCheckedBackgroundProperty, value);
        }

        public Brush IsCheckedForeground
        {
            get => (Brush)GetValue(IsCheckedForegroundProperty);
            set => SetValue(IsCheckedForegroundProperty, value);
        }

        /// <summary>
        /// The IsCheckedHighlighted brushes are separate from the plain Highlighted ones. The
        /// fallback fills only HighlightedBackground, HighlightedBorderBrush and
        /// HighlightedForeground, never these.
        /// </summary>
        public Brush IsCheckedHighlightedBackground
        {
            get => (Brush)GetValue(IsCheckedHighlightedBackgroundProperty);
            set => SetValue(IsCheckedHighlightedBackgroundProperty, value);
        }

        public Brush IsCheckedHighlightedBorderBrush
        {
            get => (Brush)GetValue(IsCheckedHighlightedBorderBrushProperty);
            set => SetValue(IsCheckedHighlightedBorderBrushProperty, value);
        }

        public Brush IsCheckedHighlightedForeground
        {
            get => (Brush)GetValue(IsCheckedHighlightedForegroundProperty);
            set => SetValue(IsCheckedHighlightedForegroundProperty, value);
        }

        /// <summary>
        /// The IsCheckedDisabled brushes likewise default to null with no fallback.
        /// </summary>
        public Brush IsCheckedDisabledBackground
        {
            get => (Brush)GetValue(IsCheckedDisabledBackgroundProperty);
            set => SetValue(IsCheckedDisabledBackgroundProperty, value);
        }

        public Brush IsCheckedDisabledBorderBrush
        {
            get => (Brush)GetValue(IsCheckedDisabledBorderBrushProperty);
            set => SetValue(IsCheckedDisabledBorderBrushProperty, value);
        }

        public Brush IsCheckedDisabledForeground
        {
            get => (Brush)GetValue(IsCheckedDisabledForegroundProperty);
            set => SetValue(IsCheckedDisabledForegroundProperty, value);
        }

        /// <summary>
        /// Height of fill color in radio button
        /// </summary>
        public double BulletHeight
        {
            // Defaults to 14 device-independent units. With BulletWidth also at 14, the bullet is
            // a 14 by 14 square until either is changed.
            get => (double)GetValue(BulletHeightProperty);
            set => SetValue(BulletHeightProperty, value);
        }

        /// <summary>
        /// Width of fill color in radio button
        /// </summary>
        public double BulletWidth
        {
            get => (double)GetValue(BulletWidthProperty);
            set => SetValue(BulletWidthProperty, value);
        }

        /// <summary>
        /// Margin of fill color horizontal aligment in radio button
        /// </summary>
        public Thickness BulletMargin
        {
            // Defaults to a zero Thickness on all four sides.
            get => (Thickness)GetValue(BulletMarginProperty);
            set => SetValue(BulletMarginProperty, value);
        }

        /// <summary>
        /// Horizontal aligment of fill color in radio button
        /// </summary>
        public HorizontalAlignment BulletHorizontalAlignment
        {
            // Defaults to Center, and BulletVerticalAlignment does too, so an unchanged bullet
            // sits in the middle of its area.
            get => (HorizontalAlignment)GetValue(BulletHorizontalAlignmentProperty);
            set => SetValue(BulletHorizontalAlignmentProperty, value);
        }

        /// <summary>
        /// Vertical aligment of fill color in radio button
        /// </summary>
        public VerticalAlignment BulletVerticalAlignment
        {
            get => (VerticalAlignment)GetValue(BulletVerticalAlignmentProperty);
            set => SetValue(BulletVerticalAlignmentProperty, value);
        }

        /// <summary>
        /// Binding highlight
        /// </summary>
        public bool IsHighlighted
        {
            // Defaults to false. Nothing in this class reads or writes it, so it changes only
            // through callers, bindings or styles.
            get => (bool)GetValue(IsHighlightedProperty);
            set => SetValue(IsHighlightedProperty, value);
        }

        /// <summary>
        /// General use of mouse over highlight
        /// </summary>
        public bool IsMouseOverHiglightEnabled
        {
            // Defaults to true, unlike IsHighlighted. This class never reads it.
            get => (bool)GetValue(IsMouseOverHiglightEnabledProperty);
            set => SetValue(IsMouseOverHiglightEnabledProperty, value);
        }

        /// <summary>
        /// Corner radius...
        /// </summary>
        public CornerRadius CornerRadius
        {
            // Defaults to a zero CornerRadius, which gives square corners.
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The metadata default is null. That null is exactly the "unset" value SetUnsetStyles
        /// checks for before copying in a fallback.
        /// </summary>
        public static readonly DependencyProperty HighlightedBackgroundProperty = DependencyProperty.Register(
            nameof(HighlightedBackground), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty HighlightedForegroundProperty = DependencyProperty.Register(
            nameof(HighlightedForeground), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty HighlightedBorderBrushProperty = DependencyProperty.Register(
            nameof(HighlightedBorderBrush), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty DisabledBackgroundProperty = DependencyProperty.Register(
            nameof(DisabledBackground), typeof(Brush), typeof(BaseColoredRadioButton), new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty DisabledBorderBrushProperty = DependencyProperty.Register(
            nameof(DisabledBorderBrush), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty DisabledForegroundProperty = DependencyProperty.Register(
            nameof(DisabledForeground), typeof(Brush), typeof(BaseColoredRadioButton), new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsCheckedBorderBrushProperty = DependencyProperty.Register(
            nameof(IsCheckedBorderBrush), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsCheckedBackgroundProperty = DependencyProperty.Register(
            nameof(IsCheckedBackground), typeof(Brush), typeof(BaseColoredRadioButton), new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsCheckedForegroundProperty = DependencyProperty.Register(
            nameof(IsCheckedForeground), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsCheckedHighlightedBackgroundProperty = DependencyProperty.Register(
            nameof(IsCheckedHighlightedBackground), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsCheckedHighlightedBorderBrushProperty =
            DependencyProperty.Register(
                nameof(IsCheckedHighlightedBorderBrush), typeof(Brush), typeof(BaseColoredRadioButton),
                new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsCheckedHighlightedForegroundProperty =
            DependencyProperty.Register(
                nameof(IsCheckedHighlightedForeground), typeof(Brush), typeof(BaseColoredRadioButton),
                new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsCheckedDisabledBackgroundProperty = DependencyProperty.Register(
            nameof(IsCheckedDisabledBackground), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsCheckedDisabledBorderBrushProperty = DependencyProperty.Register(
            nameof(IsCheckedDisabledBorderBrush), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        public static readonly DependencyProperty IsCheckedDisabledForegroundProperty = DependencyProperty.Register(
            nameof(IsCheckedDisabledForeground), typeof(Brush), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Brush)));

        /// <summary>
        /// The default must be the double literal 14d, because Register rejects a default whose
        /// type does not match the declared property type.
        /// </summary>
        public static readonly DependencyProperty BulletHeightProperty = DependencyProperty.Register(
            nameof(BulletHeight), typeof(double), typeof(BaseColoredRadioButton), new PropertyMetadata(14d));

        public static readonly DependencyProperty BulletWidthProperty = DependencyProperty.Register(
            nameof(BulletWidth), typeof(double), typeof(BaseColoredRadioButton), new PropertyMetadata(14d));

        public static readonly DependencyProperty BulletMarginProperty = DependencyProperty.Register(
            nameof(BulletMargin), typeof(Thickness), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(Thickness)));

        public static readonly DependencyProperty BulletHorizontalAlignmentProperty =
            DependencyProperty.Register(nameof(BulletHorizontalAlignment), typeof(HorizontalAlignment),
                typeof(BaseColoredRadioButton),
                new PropertyMetadata(HorizontalAlignment.Center));

        public static readonly DependencyProperty BulletVerticalAlignmentProperty =
            DependencyProperty.Register(nameof(BulletVerticalAlignment), typeof(VerticalAlignment),
                typeof(BaseColoredRadioButton),
                new PropertyMetadata(VerticalAlignment.Center));

        public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(
            nameof(IsHighlighted), typeof(bool), typeof(BaseColoredRadioButton), new PropertyMetadata(false));

        /// <summary>
        /// Its default of true is the only bool default in the class that is not false.
        /// </summary>
        public static readonly DependencyProperty IsMouseOverHiglightEnabledProperty = DependencyProperty.Register(
            nameof(IsMouseOverHiglightEnabled), typeof(bool), typeof(BaseColoredRadioButton),
            new PropertyMetadata(true));

        /// <summary>
        /// The default(CornerRadius) metadata gives all four corners a radius of zero.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            nameof(CornerRadius), typeof(CornerRadius), typeof(BaseColoredRadioButton),
            new PropertyMetadata(default(CornerRadius)));
        #endregion

        public BaseColoredRadioButton()
        {
            // The handler stays attached for the control's lifetime. Loaded can fire again, for
            // example when the control is re-added to a tree, and each time SetUnsetStyles
            // repeats. Since only null brushes are filled, repeats change nothing once the three
            // brushes have values.
            Loaded += OnLoaded;
        }

        protected override void OnStyleChanged(Style oldStyle, Style newStyle)
        {
            // Runs the fallback on every style change as well as on Loaded. A brush that is still
            // null at one of these points is filled at whichever one comes next.
            SetUnsetStyles();
            base.OnStyleChanged(oldStyle, newStyle);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetUnsetStyles();
        }

        /// <summary>
        /// Copies the brush references as local values rather than binding them, so the copy is a
        /// snapshot. For example, if Background is red when this runs, HighlightedBackground
        /// becomes that same red brush; setting Background to blue later leaves
        /// HighlightedBackground red. Local values also outrank style setters in WPF, so a style
        /// applied after the copy cannot replace these three brushes.
        /// </summary>
        private void SetUnsetStyles()
        {
            // If Background is itself null, the assignment writes null back. HighlightedBackground
            // stays unset and is checked again on the next style change or Loaded.
            if (HighlightedBackground == null)
            {
                HighlightedBackground = Background;
            }

            if (HighlightedBorderBrush == null)
            {
                HighlightedBorderBrush = BorderBrush;
            }

            if (HighlightedForeground == null)
            {
                HighlightedForeground = Foreground;
            }
        }
    }
}
