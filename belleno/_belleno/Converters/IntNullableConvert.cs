/*
 * Carries an optional integer between a binding and text, treating empty, unparsable or zero text
 * as no value.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace _belleno.Converters
{
    public class IntNullableConvert : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // Unboxing needs a boxed int; any other type throws here.
            return (int)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // Input that is not a string becomes null through the "as" cast and returns null.
            string text = value as string;
            if (string.IsNullOrEmpty(text))
                return null;

            if (int.TryParse(text, out int tmpInt))
            {
                // Zero is read as no value, so typing "0" clears the property.
                if (tmpInt == 0)
                    return null;

                return tmpInt;
            }

            return null;
        }
    }
}
