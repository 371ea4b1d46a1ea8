/*
 * Shows a personality test result page without a navigation bar, loads an animated loading image
 * each time it appears, and sends the back button to the bound view model's close command.
 */
using Xamarin.Forms;
using ObsaVik.ViewModels;

namespace SollaRix.Pages.Tests
{
    public partial class PersonalityResultsPage : ContentPage
    {
        public PersonalityResultsPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            // Assigned before InitializeComponent so the XAML can resolve the application's shared
            // resources while it loads.
            Resources = Application.Current.Resources;

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            _activityIndicator.Source = ImageSource.FromResource("SollaRix.Assets.loading_animated.gif");
        }

        protected override bool OnBackButtonPressed()
        {
            (BindingContext as BaseResultsViewModel).CloseCommand.Execute(null);

            // Returning true marks the back press as handled, so the page is not popped by
            // default.
            return true;
        }
    }
}
