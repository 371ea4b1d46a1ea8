/*
 * Welcome-screen grid that takes the app's shared resources, builds its XAML layout, then sets its
 * two label texts.
 */
using Xamarin.Forms;

namespace SollaRix.Views
{
	public partial class WelcomeScreenThreeView : Grid
	{
		public WelcomeScreenThreeView()
		{
			Resources = Application.Current.Resources;

			InitializeComponent();

			// This must follow InitializeComponent, which creates the named labels.
			FirstLineLabel.Text = ObsaVik.SimpleStrings.WelcomeScreenViewThreeFirstLabelText;
			SecondLineLabel.Text = ObsaVik.SimpleStrings.WelcomeThirdSecondLabelText;
		}
	}
}
