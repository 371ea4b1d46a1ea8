/*
 * Hides the navigation bar and sends each selected row's string to MatchLevelViewModel's
 * RowSelectedCommand, skipping a null selection.
 */
using ObsaVik;
using Xamarin.Forms;

namespace SollaRix.Pages.Settings
{
	public partial class MatchLevelPage : ContentPage
	{
		public MatchLevelPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);
			InitializeComponent();

			listOptions.ItemSelected += (sender, e) =>
			{
				if (e.SelectedItem != null)
				{
					(BindingContext as MatchLevelViewModel)?.RowSelectedCommand.Execute((string)e.SelectedItem);
				}
			};
		}
	}
}
