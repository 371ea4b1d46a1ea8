/*
 * Builds a grid-based welcome view that shares the app-wide resources and fills six labels with
 * static strings once the XAML has loaded.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObsaVik;

namespace SollaRix.Views
{
	public partial class WelcomeScreenTwoView : Grid
	{
		public WelcomeScreenTwoView()
		{
			// Set before InitializeComponent so resource keys used in the XAML resolve while it
			// loads.
			Resources = Application.Current.Resources;
			InitializeComponent();

			// The named labels exist only after InitializeComponent, so their text is assigned
			// here.
			FirstLineLabel.Text = SimpleStrings.WelcomeScreenViewOneFirstLineLabelText;
			SecondLineLabel.Text = SimpleStrings.WelcomeScreenViewOneSecondLineLabelText;
			ThirdLineLabel.Text = SimpleStrings.WelcomeScreenViewOneThirdLineLabelText;
			FourthLineLabel.Text = SimpleStrings.WelcomeScreenViewOneFourthLineLabelText;
			FifthLineLabel.Text = SimpleStrings.WelcomeScreenViewOneFifthLineLabelText;
			SixthLineLabel.Text = SimpleStrings.WelcomeScreenViewOneSixthLineLabelText;
		}
	}
}
