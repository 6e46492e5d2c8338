/*
 * Extends BaseColoredButton with BulletContent, a dependency property of type object that stays
 * null until set; InitializeComponent loads the markup half of this partial class.
 */
using System.Windows;

namespace JalraLia.NET.Common.View.Controls.Buttons
{
  public partial class ColoredRoundBulletButton : BaseColoredButton
  {
    public static readonly DependencyProperty BulletContentProperty
      = DependencyProperty.Register(nameof(BulletContent), typeof(object), typeof(ColoredRoundBulletButton),
        new PropertyMetadata(null));

    public object BulletContent
    {
      get => GetValue(BulletContentProperty);
      set => SetValue(BulletContentProperty, value);
    }

    public ColoredRoundBulletButton()
    {
      InitializeComponent();
    }
  }
}
