/*
 * Shows the items of a DiversitySelectionViewModel in a list and passes each tapped row to its
 * RowSelectedCommand; the list source is set whenever the binding context changes.
 */
using ObsaVik;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRix.Pages.Settings
{
    public partial class DiversitySelectionPage : ContentPage
    {
        public DiversitySelectionPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            listOptions.ItemSelected += (sender, e) =>
            {
                // Skips the null selection raised when OnAppearing clears the list.
                if (e.SelectedItem != null)
                {
                    var viewModel = BindingContext as DiversitySelectionViewModel;
                    viewModel?.RowSelectedCommand.Execute(e.SelectedItem);
                }
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Clearing lets the same row fire ItemSelected again after returning to this page.
            listOptions.SelectedItem = null;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = BindingContext as DiversitySelectionViewModel;
            if (viewModel != null)
            {
                // Any other binding context keeps the previous items.
                listOptions.ItemsSource = viewModel.Items;
            }
        }
    }
}
