/*
 * Formats a question view model's text as an attributed string. Situational judgement questions
 * use the scenario text, and every other question uses the question text. The font size comes from
 * QuestionViewModelFontSizeConverter applied to the same value.
 */
using System;
using System.Globalization;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using SollaRix.Helpers;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    public class QuestionViewModelFormattedStringConverter : IValueConverter
    {
        private QuestionViewModelFontSizeConverter _fontSizeConverter = new QuestionViewModelFontSizeConverter();

        public QuestionViewModelFormattedStringConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var str = GetString(value);
            // The font size converter receives the original bound value, not the extracted string.
            // Its result is unboxed directly to double.
            var fontSize = (double)_fontSizeConverter.Convert(value, typeof(double), null, culture);

            // Turns literal backslash-n sequences in the stored text into real line breaks before
            // formatting.
            str = str.Replace("\\n", Environment.NewLine);

            return StringHelpers.FormatAttributedString(str, default(Color?), false, QuestionSetCategory.None, fontSize);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private string GetString(object value)
        {
            var vm = value as QuestionViewModel;
            // A value that is not a QuestionViewModel yields empty text rather than an exception.
            if (vm == null)
                return string.Empty;

            if (vm.Category == QuestionSetCategory.SituationalJudgement)
                return vm.ScenarioOrExplanationText;

            return vm.QuestionOrExplanationText;
        }
    }
}
