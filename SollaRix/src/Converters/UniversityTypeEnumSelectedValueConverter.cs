/*
 * Turns a UniversityType value into a boolean that is true when it equals the enum member named by
 * the string converter parameter. This lets each bound control show whether its own type is
 * selected; converting back always yields the enum default.
 */
using MvvmCross.Platform;
using System;
using Xamarin.Forms;
using ObsaVik.ViewModels;

namespace SollaRix.Converters
{
    public class UniversityTypeEnumSelectedValueConverter : IValueConverter
    {

        public UniversityTypeEnumSelectedValueConverter ()
        {
        }

        public object Convert (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed UniversityType; null or any other type throws here.
            var universityType = (UniversityType)value;

            UniversityType parameterType;
            if (Enum.TryParse<UniversityType>((string)parameter, out parameterType))
            {
                return universityType == parameterType;
            }
            return false;
        }

        public object ConvertBack (object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return default(UniversityType);
        }
    }
}
