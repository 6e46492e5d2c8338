/*
 * Extends BaseColoredCheckBox with six ImageSource dependency properties, one for each pairing of
 * checked or unchecked with normal, highlighted or disabled. Each defaults to null, and nothing in
 * this class chooses between them or fills in an unset one, so any choice by state happens outside
 * this code.
 */
using System.Windows;
using System.Windows.Media;

namespace JalraLia.NET.Common.View.Controls.CheckBoxes
{
  public partial class ImageCheckBox : BaseColoredCheckBox
  {
    /// <summary>
    /// Image for the unchecked, enabled, not highlighted state.
    /// </summary>
    public static readonly DependencyProperty BulletImageSourceProperty
      = DependencyProperty.Register(nameof(BulletImageSource), typeof(ImageSource),
        typeof(ImageCheckBox), new PropertyMetadata(null));

    /// <summary>
    /// Unchecked image while highlighted.
    /// </summary>
    public static readonly DependencyProperty BulletHighlightedImageSourceProperty
      = DependencyProperty.Register(nameof(BulletHighlightedImageSource), typeof(ImageSource),
        typeof(ImageCheckBox), new PropertyMetadata(null));

    /// <summary>
    /// Checked image in the normal, enabled state.
    /// </summary>
    public static readonly DependencyProperty BulletIsCheckedImageSourceProperty
      = DependencyProperty.Register(nameof(BulletIsCheckedImageSource), typeof(ImageSource),
        typeof(ImageCheckBox), new PropertyMetadata(null));

    /// <summary>
    /// Checked image while highlighted.
    /// </summary>
    public static readonly DependencyProperty BulletIsCheckedHighlightedImageSourceProperty
      = DependencyProperty.Register(nameof(BulletIsCheckedHighlightedImageSource), typeof(ImageSource),
        typeof(ImageCheckBox), new PropertyMetadata(null));

    /// <summary>
    /// Unchecked image while the control is disabled.
    /// </summary>
    public static readonly DependencyProperty BulletDisabledImageSourceProperty
      = DependencyProperty.Register(nameof(BulletDisabledImageSource), typeof(ImageSource),
        typeof(ImageCheckBox), new PropertyMetadata(null));

    /// <summary>
    /// Checked image while disabled; like the others it stays null until set, so leaving it unset
    /// yields no image from this property.
    /// </summary>
    public static readonly DependencyProperty BulletIsCheckedDisabledImageSourceProperty
      = DependencyProperty.Register(nameof(BulletIsCheckedDisabledImageSource), typeof(ImageSource),
        typeof(ImageCheckBox), new PropertyMetadata(null));

    /// <summary>
    /// These wrappers only forward to GetValue and SetValue; bindings, styles and markup set the
    /// dependency property directly, so logic added to a setter would be skipped for them.
    /// </summary>
    public ImageSource BulletImageSource
    {
      get => (ImageSource)GetValue(BulletImageSourceProperty);
      set => SetValue(BulletImageSourceProperty, value);
    }

    public ImageSource BulletHighlightedImageSource
    {
      get => (ImageSource)GetValue(BulletHighlightedImageSourceProperty);
      set => SetValue(BulletHighlightedImageSourceProperty, value);
    }

    public ImageSource BulletIsCheckedImageSource
    {
      get => (ImageSource)GetValue(BulletIsCheckedImageSourceProperty);
      set => SetValue(BulletIsCheckedImageSourceProperty, value);
    }

    public ImageSource BulletIsCheckedHighlightedImageSource
    {
      get => (ImageSource)GetValue(BulletIsCheckedHighlightedImageSourceProperty);
      set => SetValue(BulletIsCheckedHighlightedImageSourceProperty, value);
    }

    public ImageSource BulletDisabledImageSource
    {
      get => (ImageSource)GetValue(BulletDisabledImageSourceProperty);
      set => SetValue(BulletDisabledImageSourceProperty, value);
    }

    public ImageSource BulletIsCheckedDisabledImageSource
    {
      get => (ImageSource)GetValue(BulletIsCheckedDisabledImageSourceProperty);
      set => SetValue(BulletIsCheckedDisabledImageSourceProperty, value);
    }

    /// <summary>
    /// InitializeComponent loads the markup half of this partial class.
    /// </summary>
    public ImageCheckBox()
    {
      InitializeComponent();
    }
  }
}
