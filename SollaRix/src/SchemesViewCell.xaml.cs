/*
 * Fills a Xamarin.Forms list cell's labels and images from a bound Scheme whenever the binding
 * context changes.
 */
using ObsaVik.ModelTypes;
using System.IO;
using Xamarin.Forms;

namespace SollaRix
{
    public partial class SchemesViewCell : ViewCell
    {
        public SchemesViewCell()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var scheme = BindingContext as Scheme;
            // Null or non-Scheme contexts return early and leave the views as they were.
            if (scheme == null)
                return;

            _companyName.Text = scheme.Company;
            _schemeName.Text = scheme.Name;
            _detailsSummary.Text = scheme.DetailsSummary();

            // The factory lambda builds a new MemoryStream over the logo bytes each time the image
            // source reads it.
            if (scheme.SchemeLogoData != null)
                _imageCompanyLogo.Source = ImageSource.FromStream(() => new MemoryStream(scheme.SchemeLogoData));

            _imageApplied.IsVisible = scheme.UserApplied;
            _imageAccreditation.IsVisible = scheme.HasCertification;
        }
    }
}
