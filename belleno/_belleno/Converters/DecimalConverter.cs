/*
 * Shows a decimal as currency text, and reads typed text back by treating all its digits as cents.
 */
using _belleno.Common;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace _belleno.Converters
{
    public class DecimalConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Decimal.Parse(value.ToString()).FormatBRLSign();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Dropping every non-digit turns "12,34" into "1234", so separators and any minus sign
            // are lost.
            var input_str_numbers = Regex.Replace(value.ToString(), "\\D", "");
            if (input_str_numbers.Length <= 0)
                return 0;

            // More than 19 digits overflows long and yields 0.
            if (!long.TryParse(input_str_numbers, out long input_long))
                return 0;

            if (input_long <= 0)
                return 0;

            // Digits count as hundredths: 1234 gives 12.34.
            return ((decimal)input_long) / 100;
        }
    }
}
