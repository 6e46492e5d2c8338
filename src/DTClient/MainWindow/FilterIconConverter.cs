/*
 * Gives XAML one shared converter that returns the application resource ICSideBarAll as an image,
 * whatever the bound value is. It returns null when that resource is missing or is not an
 * ImageSource, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using System.Windows.Media;
using DTClient.MainWindow;
using DotNetCommon;
using DotNetCommon.ViewModel.Wizards.Base;

namespace DTClient.MainWindow
{
    [MarkupExtensionReturnType(typeof(IValueConverter))]
    public class FilterIconConverter : MarkupExtension, IValueConverter
    {
        private static FilterIconConverter _converter;

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The first markup use creates the instance, and later uses get the same one.
            return _converter ?? (_converter = new FilterIconConverter());
        }

        public object Convert(object o, Type type, object parameter, CultureInfo culture)
        {
            return Application.Current.TryFindResource("ICSideBarAll") as ImageSource;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
