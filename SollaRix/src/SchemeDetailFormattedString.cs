/*
 * Builds styled Xamarin.Forms text for a scheme detail screen from a SchemeDetailViewModel given
 * at construction. SchemeDetails and CompanyDetails each append their sections in a fixed order.
 * Each section becomes a bold title and its body text, and a section is skipped when its value is
 * null, empty or whitespace. The fonts are static and built when the type is first used.
 */
using ObsaVik;
using ObsaVik.ViewModels;
using Xamarin.Forms;

namespace SollaRix
{
    public class SchemeDetailFormattedString
    {
        /// <summary>
        /// These static fonts are built on first use of the type, so Application.Current must be
        /// set by then. The TextViewFontSize and SchemeCertificationFontSize resources must also
        /// exist as boxed doubles, or the cast throws.
        /// </summary>
        private static Font s_normalTextFont = Font.OfSize("OpenSans", (double)Application.Current.Resources["TextViewFontSize"]);
        private static Font s_normalTextBoldFont = Font.OfSize("OpenSans-Bold", (double)Application.Current.Resources["TextViewFontSize"]);
        private static Font s_certificationBoldFont = Font.OfSize("OpenSans-Bold", (double)Application.Current.Resources["SchemeCertificationFontSize"]);
        private SchemeDetailViewModel _viewModel;

        public SchemeDetailFormattedString(SchemeDetailViewModel viewModel)
        {
            _viewModel = viewModel;
        }

        /// <summary>
        /// Adds three spans in order: the bold title, a line break, then the body in the given font
        /// followed by a blank line. For example, the title "Places" with the body "40" yields
        /// "Places\n40\n\n". The title itself is not checked, only the paragraph.
        /// </summary>
        void Append(FormattedString attributed, string title, string paragraph, Font paragraphFont)
        {
            if (!string.IsNullOrWhiteSpace(paragraph))
            {
                attributed.Spans.Add(new Span() { Text = title, FontAttributes = FontAttributes.Bold });
                attributed.Spans.Add(new Span() { Text = "\n" });
                attributed.Spans.Add(new Span() { Text = paragraph + "\n\n", Font = paragraphFont });
            }
        }

        public FormattedString SchemeDetails()
        {
            var attributed = new FormattedString();
            Append(attributed, SimpleStrings.SchemesPlacesTitle, _viewModel.Places, s_normalTextFont);
            Append(attributed, SimpleStrings.EstimatedStartDateTitle, _viewModel.EstimatedStartDate, s_normalTextFont);
            Append(attributed, SimpleStrings.EntryRequirementsTitle, _viewModel.EntryRequirements, s_normalTextFont);
            Append(attributed, SimpleStrings.StartingSalaryTitle, _viewModel.StartingSalary, s_normalTextFont);
            Append(attributed, SimpleStrings.ClosingDateTitle, _viewModel.ClosingDate, s_normalTextFont);
            Append(attributed, SimpleStrings.SchemeDetailsTitle, _viewModel.SchemeDetails, s_normalTextFont);
            // Unlike the other sections, the certification body is drawn in the bold font sized by
            // SchemeCertificationFontSize.
            Append(attributed, SimpleStrings.SchemeCertificationTitle, _viewModel.SchemeCertification, s_certificationBoldFont);

            return attributed;
        }

        public FormattedString CompanyDetails()
        {
            var attributed = new FormattedString();
            // Every company section uses the normal text font, so only the titles appear bold.
            Append(attributed, SimpleStrings.CompanyProfile, _viewModel.CompanyProfile, s_normalTextFont);
            Append(attributed, SimpleStrings.UKEmployees, _viewModel.UKEmployees, s_normalTextFont);
            Append(attributed, SimpleStrings.UKOffices, _viewModel.UKOffices, s_normalTextFont);
            Append(attributed, SimpleStrings.GradIntake, _viewModel.GraduateIntake, s_normalTextFont);

            return attributed;
        }
    }
}
