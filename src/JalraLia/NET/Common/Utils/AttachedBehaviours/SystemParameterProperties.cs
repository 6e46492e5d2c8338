using System.Windows;

namespace JalraLia.NET.Common.Utils.AttachedBehaviours
{
    public static class SystemParameterProperties
    {
        // Using a DependencyProperty as the backing store for HighContrast.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty HighContrastProperty =
            DependencyProperty.RegisterAttached("HighContrast", typeof(bool), typeof(SystemParameterProperties),
                new FrameworkPropertyMetadata {Inherits = true});

        public static bool GetHighContrast(DependencyObject obj)
        {
            return (bool) obj.GetValue(HighContrastProperty);
        }

        public static void SetHighContrast(DependencyObject obj, bool value)
        {
            obj.SetValue(HighContrastProperty, value);
        }
    }
}
