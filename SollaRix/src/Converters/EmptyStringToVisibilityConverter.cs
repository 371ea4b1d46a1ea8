/*
 * Turns a bound value into a bool for visibility bindings. The result is false when the value is
 * null, is not a string, or is an empty string, and true otherwise. Converting back is not
 * supported.
 */
using System;
using System.Globalization;

using Xamarin.Forms;

namespace SollaRix.Converters
{
    public sealed class EmptyStringToVisibilityConverter : IValueConverter
    {
        public EmptyStringToVisibilityConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var stringValue = value as string;

            return string.IsNullOrEmpty(stringValue) ? false : true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
