using System;
using System.Globalization;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    /// <summary>
    /// An HTML string to a WebView source. ConvertBack is not supported.
    /// </summary>
    public class HtmlWebViewSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new HtmlWebViewSource { Html = (string)value };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
