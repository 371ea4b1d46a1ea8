/*
 * Picks an image file name from a boolean binding value: true gives the white timer icon and false
 * the instructions icon, but only when the target type is ImageSource.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    public class TimeOrInstructionsImageConverter : IValueConverter
    {
        public TimeOrInstructionsImageConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (targetType == typeof(ImageSource))
            {
                // The value must be a boxed bool; a null or any other type throws at this cast.
                return (bool)value ? "timer_icon_white.png" : "instructions_icon.png";
            }

            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
