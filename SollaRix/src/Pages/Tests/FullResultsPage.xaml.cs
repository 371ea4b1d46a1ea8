/*
 * Full-screen results page with no navigation bar: each appearance loads the animated loading
 * image and resets the view model's go-to-tests command, and the hardware back button runs its
 * close command instead.
 */
using Xamarin.Forms;

namespace SollaRix.Pages.Tests
{
	public partial class FullResultsPage : ContentPage
	{
		public FullResultsPage ()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			// This line resolves the StaticResource bindings
			Resources = Xamarin.Forms.Application.Current.Resources;

			InitializeComponent ();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			_activityIndicator.Source = ImageSource.FromResource("SollaRix.Assets.loading_animated.gif");

			var viewmodel = BindingContext as ObsaVik.ViewModels.BaseResultsViewModel;

			viewmodel.GoToTestsCommand.Reset();
		}

		protected override bool OnBackButtonPressed()
		{
			var viewmodel = BindingContext as ObsaVik.ViewModels.BaseResultsViewModel;

			viewmodel.CloseCommand.Execute(null);

			// Returning true marks the back press as handled, so the default back navigation does
			// not also run.
			return true;
		}
	}
}
