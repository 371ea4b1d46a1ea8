/*
 * Maps a bound QuestionSetCategory to the colour GetColor returns for it, for use in one-way
 * bindings.
 */
using System;
using System.Globalization;
using ObsaVik.ModelTypes;
using SollaRix.Extensions;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    /// <summary>
    /// A test category to its colour (QuestionSetCategoryExtensions.GetColor). ConvertBack is not
    /// supported.
    /// </summary>
    public class CategoryToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The unboxing cast throws if the bound value is null or of an incompatible type, so
            // bindings must supply a category.
            return ((QuestionSetCategory)value).GetColor();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any two-way binding that writes back through this converter throws.
            throw new NotImplementedException();
        }
    }
}
