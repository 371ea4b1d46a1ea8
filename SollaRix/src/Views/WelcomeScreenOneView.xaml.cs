/*
 * Builds the first welcome screen the same way: it takes the application's resources, builds the
 * XAML grid, then gives its one label fixed text.
 */
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ObsaVik;
using SollaRix;
using SollaRix.Extensions;
using GifImageView.FormsPlugin.Abstractions;

namespace SollaRix.Views {
    public partial class WelcomeScreenOneView :Xamarin.Forms.Grid
    {

        public WelcomeScreenOneView ()
        {
            this.Resources = Xamarin.Forms.Application.Current.Resources;

            // Must run before the label's text is set.
            InitializeComponent ();
            WelcomeFirstTextLabel.Text = ObsaVik.SimpleStrings.WelcomeFirstText;
        }
    }
}
