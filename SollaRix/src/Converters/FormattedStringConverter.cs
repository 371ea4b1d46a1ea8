using System;
using System.Globalization;
using SollaRix.Helpers;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    /// <summary>
    /// Text with the app's markup ('*' bold, '#' heading; see StringHelpers.FormatAttributedString)
    /// to a FormattedString. ConvertBack is not supported.
    /// </summary>
    public class FormattedStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((string)value).FormatAttributedString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
