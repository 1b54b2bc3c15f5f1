/*
 * Shows a decimal followed by " %", and reads typed text back by treating all its digits as
 * hundredths.
 */
using _belleno.Common;
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace _belleno.Converters
{
    public class PercenteConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Decimal.Parse(value.ToString()).FormatBRLNoSign() + " %";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Digits only: "12,50 %" becomes "1250"; separators and signs are lost.
            var input_str_numbers = Regex.Replace(value.ToString(), "\\D", "");
            if (input_str_numbers.Length <= 0)
                return 0;

            // Overflowing long yields 0.
            if (!long.TryParse(input_str_numbers, out long input_long))
                return 0;

            if (input_long <= 0)
                return 0;

            // 1250 gives 12.50.
            return ((decimal)input_long) / 100;
        }
    }
}
