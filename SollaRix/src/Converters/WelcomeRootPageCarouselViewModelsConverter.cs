/*
 * Supplies the welcome root page's carousel with its four welcome screen view models, in order
 * from one to four.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SollaRix.ViewModels;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    public class WelcomeRootPageCarouselViewModelsConverter : IValueConverter
    {
        public WelcomeRootPageCarouselViewModelsConverter()
        {
        }
        /// <summary>
        /// The bound value and the parameter are ignored; each call builds a new list with fresh
        /// view model instances.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return new List<object>
            {
                new WelcomeScreenOneViewModel(),
                new WelcomeScreenTwoViewModel(),
                new WelcomeScreenThreeViewModel(),
                new WelcomeScreenFourViewModel()
            };
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
