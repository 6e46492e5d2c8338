using System;
using System.Windows;
using System.Windows.Markup;


namespace JalraLia.NET.Common.Utils.RadioGroupScope
{
    /// <summary>
    /// LocalName is an attached property to record an
    /// application visible Name on an element.
    /// </summary>
    public class LocalName
    {
        // Using inherits for compatibility with the name scope implementations
        public static readonly DependencyProperty BaseNameProperty =
            DependencyProperty.RegisterAttached(
                "BaseName",
                typeof(string),
                typeof(LocalName),
                new FrameworkPropertyMetadata((string)null, FrameworkPropertyMetadataOptions.Inherits)
                );

        // AttachProperty accessor for BaseNameProperty
        public static string GetBaseName(FrameworkElement obj)
        {
            // Because the property inherits, this returns the nearest ancestor's BaseName when
            // none is set here. It returns null if no ancestor sets one.
            return (string)obj.GetValue(BaseNameProperty);
        }

        // Attached property mutator for BaseNameProperty
        public static void SetBaseName(FrameworkElement obj, string value)
        {
            obj.SetValue(BaseNameProperty, value);
        }
    }

    /// <summary>
    /// The XAML usage for this is
    ///   Name="{radiogroupscope:LocalName [Qualifier]}"
    /// where "radiogroupscope" maps to the namespace defining this LocalNameExtension
    /// </summary>
    public class LocalNameExtension : MarkupExtension
    {
        // Default CTOR needed for the XAML engine to use this class without declaring a qualifier
        public LocalNameExtension()
        {
        }

        // CTOR taking a single string as a qualifier so that the "Qualifier="
        // is not needed.  If multiple arguments are allowed, we can't tell the difference
        // between "{radiogroupscope:LocalName a,b}" vs "{radiogroupscope:LocalName Qualifier=a,b}"
        public LocalNameExtension(string qualifier)
        {
            _qualifier = qualifier;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget valueTarget = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            // The target must be a FrameworkElement, otherwise the cast throws.
            FrameworkElement targetObject = (FrameworkElement)valueTarget.TargetObject;
            // With BaseName "Paper" and qualifier "Size" the result is "PaperSize". With no
            // BaseName the result is just the qualifier, and with neither it is null.
            string result = LocalName.GetBaseName(targetObject);
            if (_qualifier != null)
            {
                result += _qualifier;
            }

            return result;
        }

        private string _qualifier;
    }

    /// <summary>
    /// The XAML usage for this is
    ///   Name="{radiogroupscope:UniqueName}"
    /// where "radiogroupscope" maps to the namespace defining this UniqueNameExtension
    /// </summary>
    public class UniqueNameExtension : MarkupExtension
    {
        public UniqueNameExtension()
        {
            // The name is fixed per extension instance. It is an underscore, so that it is a valid
            // element name, and 32 hex digits with no hyphens; repeated ProvideValue calls on the
            // same instance return the same name.
            _name = "_" + Guid.NewGuid().ToString("N");
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return _name;
        }

        private string _name;
    }

}
