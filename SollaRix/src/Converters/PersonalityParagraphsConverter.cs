/*
 * Builds one formatted text block from a personality results view model's paragraphs. Each heading
 * is numbered and wrapped in '#' markers before the joined text goes to
 * StringHelpers.FormatAttributedString with the Personality category. While the paragraphs are
 * missing or empty, it returns the calculating-results placeholder text instead.
 */
using System;
using System.Globalization;
using System.Linq;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using SollaRix.Helpers;
using Xamarin.Forms;

namespace SollaRix.Converters
{
    public class PersonalityParagraphsConverter : IValueConverter
    {
        public PersonalityParagraphsConverter()
        {
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            QuestionSetCategory category = QuestionSetCategory.Personality;
            var viewModel = value as PersonalityResultsViewModel;

            if (viewModel?.PersonalityParagraphs == null || viewModel.PersonalityParagraphs.Count <= 0)
                return SimpleStrings.CalculatingResultsText;

            // The Select lambda reads and increments this counter, so headings are numbered 1, 2,
            // 3 in enumeration order. Numbering restarts at 1 on every call.
            int order = 1;

            var str = string.Join(Environment.NewLine + Environment.NewLine, viewModel.PersonalityParagraphs.Select(x =>
            {
                var numberedHeading = string.Format("{0}. {1}", order++, x.Heading);
                // For a first paragraph headed Traits, this yields "#1. Traits#", then a blank
                // line, then its text. The Join separator puts another blank line between
                // paragraphs.
                return "#" + numberedHeading + "#" + Environment.NewLine + Environment.NewLine + x.Text;
            }));


            return StringHelpers.FormatAttributedString(str, default(Color?), false, category);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
