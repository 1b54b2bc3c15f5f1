using System;
using System.Globalization;
using Xamarin.Forms;

namespace _belleno.Converters
{
    /// <summary>
    /// Width of a layout on Android (App resource "AndroidResponsive"): taken as measured.
    /// </summary>
    public class AndroidResponsiveConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }
}
