/*
 * Picks a font size for a bound question view model, larger for shorter text; any case it cannot
 * size, such as a non-double target, a null model or category None, falls back to 14.
 */
using System;
using System.Globalization;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    public class QuestionViewModelFontSizeConverter : IValueConverter {

        public QuestionViewModelFontSizeConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (targetType == typeof(double))
            {
                var model = value as QuestionViewModel;
                if (model == null) {
                    return 14d;
                }
                else if(model.Category == QuestionSetCategory.None) {
                    return 14d;
                }
                else
                {
                    // Thresholds step down every 80 characters: for example, 100 characters fails
                    // the first test, passes the second and gets 20, while 240 or more falls
                    // through to 14.
                    if (model.QuestionOrExplanationText.Length < 80)
                    {
                        return 24d;
                    }
                    if (model.QuestionOrExplanationText.Length < 160)
                    {
                        return 20d;
                    }
                    if (model.QuestionOrExplanationText.Length < 240)
                    {
                        return 18d;
                    }
                    return 14d;
                }
            }

            return 14d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
