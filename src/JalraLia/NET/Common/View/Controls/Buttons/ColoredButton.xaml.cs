/*
 * Adds a bool dependency property, UacRequired, to a BaseColoredButton and shows or collapses the
 * template part named UacShield to match it. The change callback and OnApplyTemplate both go
 * through one method, so the value lands whether it was set before or after the template exists.
 */
using System.Windows;

namespace JalraLia.NET.Common.View.Controls.Buttons
{
  public partial class ColoredButton : BaseColoredButton
  {
    public static readonly DependencyProperty UacRequiredProperty
      = DependencyProperty.Register(nameof(UacRequired), typeof(bool), typeof(ColoredButton),
        new PropertyMetadata(false, UacRequiredChangedCallback));

    public bool UacRequired
    {
      get => (bool)GetValue(UacRequiredProperty);
      set => SetValue(UacRequiredProperty, value);
    }

    private static void UacRequiredChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      ((ColoredButton)d).OnUacRequiredChanged();
    }

    private void OnUacRequiredChanged()
    {
      // When the template has no element named UacShield of type UacImage, the pattern match fails
      // and the method returns without changing anything.
      if (!(Template.FindName("UacShield", this) is UacImage uacImage)) return;
      uacImage.Visibility = UacRequired ? Visibility.Visible : Visibility.Collapsed;
    }

    public ColoredButton()
    {
      InitializeComponent();
    }

    public override void OnApplyTemplate()
    {
      base.OnApplyTemplate();
      // Applies the current value again now that template parts can be found, because a value set
      // earlier may have found no shield.
      OnUacRequiredChanged();
    }
  }
}
