using ObsaVik.Extensions;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Xamarin.Forms;

namespace SollaRix.Pages.Schemes
{
	public partial class SchemesTablePage : ContentPage
	{
		public SchemesTablePage()
		{
			// The header view replaces the navigation bar.
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();

			listSchemes.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem != null)
				{
					(BindingContext as SchemesTableViewModel)?.SchemeSelectedCommand.Execute((Scheme)e.SelectedItem);
				}
			};

			// An application sent from the scheme pages changes the applied ticks, so the list is
			// fetched again from the server.
			MessagingCenter.Subscribe<ContentPage>(this, "ReloadSchemes", sender =>
				(BindingContext as SchemesTableViewModel)?.ReloadSchemesAsync(true).Forget());
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Clearing lets the same scheme be opened again after returning; the handler ignores
			// the null this raises.
			listSchemes.SelectedItem = null;
		}

		protected override bool OnBackButtonPressed()
		{
			// The bottom bar walks its own history first.
			var viewModel = BindingContext as IHasBottomBarViewModel;
			return (viewModel != null && viewModel.BottomBarViewModel.GoBack()) || base.OnBackButtonPressed();
		}
	}
}
