/*
 * Builds the fourth welcome screen as a grid laid out in XAML. It takes the application's
 * resources, builds the layout, then gives its three labels fixed text.
 */
using System.Runtime.CompilerServices;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ObsaVik;
using SollaRix;
using SollaRix.Extensions;
using GifImageView.FormsPlugin.Abstractions;

namespace SollaRix.Views {
    public partial class WelcomeScreenFourView :Xamarin.Forms.Grid
    {

        public WelcomeScreenFourView()
        {
            this.Resources = Xamarin.Forms.Application.Current.Resources;

            // The named label fields are only set by this call, so the text assignments must come
            // after it.
            InitializeComponent();
            FirstLineLabel.Text = ObsaVik.SimpleStrings.WelcomeFourthFirstLabelText;
            SecondLineLabel.Text = ObsaVik.SimpleStrings.WelcomeFourthSecondLabelText;
            ThirdLineLabel.Text = ObsaVik.SimpleStrings.WelcomeFourthThirdLabelText;
        }
    }
}
