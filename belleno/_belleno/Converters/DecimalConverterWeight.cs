/*
 * Shows a decimal as weight text, and reads typed text back by treating all its digits as
 * thousandths.
 */
using _belleno.Common;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace _belleno.Converters
{
    public class DecimalConverterWeight : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Decimal.Parse(value.ToString()).FormatBRLNoSignPeso(); 
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Dropping every non-digit turns "1,500" into "1500", so separators and any minus sign
            // are lost.
            var input_str_numbers = Regex.Replace(value.ToString(), "\\D", "");
            if (input_str_numbers.Length <= 0)
                return 0;

            // Too many digits overflow long and yield 0.
            if (!long.TryParse(input_str_numbers, out long input_long))
                return 0;

            if (input_long <= 0)
                return 0;

            // Digits count as thousandths: 1500 gives 1.5.
            return ((decimal)input_long) / 1000;
        }
    }
}
