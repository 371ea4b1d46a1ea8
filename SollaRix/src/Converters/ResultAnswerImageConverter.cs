using System;
using System.Globalization;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    /// <summary>
    /// Whether a practice answer was right to its tick or cross image. ConvertBack is not supported.
    /// </summary>
    public class ResultAnswerImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ImageSource.FromFile((bool)value ? "result_answer_correct.png" : "result_answer_incorrect.png");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
