using ObsaVik.ViewModels;
using Xamarin.Forms;

namespace SollaRix.Pages.Settings
{
	public partial class SettingsPage : ContentPage
	{
		public SettingsPage()
		{
			// The header view replaces the navigation bar.
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();

			listOptions.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem != null)
				{
					// Rows are matched by their text.
					(BindingContext as SettingsViewModel)?.RowSelectedCommand.Execute((string)e.SelectedItem);
				}
			};
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Clearing lets the same row be picked again after returning; the handler ignores the
			// null this raises.
			listOptions.SelectedItem = null;
		}

		protected override bool OnBackButtonPressed()
		{
			// The bottom bar walks its own history first.
			var viewModel = BindingContext as IHasBottomBarViewModel;
			return (viewModel != null && viewModel.BottomBarViewModel.GoBack()) || base.OnBackButtonPressed();
		}
	}
}
