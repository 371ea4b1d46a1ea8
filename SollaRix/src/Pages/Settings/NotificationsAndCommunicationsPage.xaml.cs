/*
 * Code-behind for a settings page that flattens the view model's grouped Items into one ListView
 * source each time the page appears, and resets LinkCommand. Tapping a row runs LinkCommand with
 * that option's Id and then clears the selection. Toggling a row's switch runs RowToggleCommand
 * with the option bound to that switch.
 */
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObsaVik;

namespace SollaRix.Pages.Settings
{
    public partial class NotificationsAndCommunicationsPage : ContentPage
    {
        public NotificationsAndCommunicationsPage ()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent ();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            var viewModel = BindingContext as NotificationsAndCommunicationsViewModel;
            // SelectMany joins every group's options into a single flat sequence, so the list
            // shows no group headers.
            var list = 
                viewModel.Items.SelectMany(g => g.ToList());

            ListView.ItemsSource = list;
            viewModel.LinkCommand.Reset();
        }

        public void ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this handler again with a null item, and
            // this return ends that second call.
            if(e.SelectedItem == null) return;

            var viewModel = BindingContext as NotificationsAndCommunicationsViewModel;
            var item = (CommunicationOption)e.SelectedItem;
            viewModel.LinkCommand.Execute(item.Id);

            ((ListView)sender).SelectedItem = null;
        }

        public void ItemToggled(object sender, ToggledEventArgs e)
        {
            var viewModel = BindingContext as NotificationsAndCommunicationsViewModel;
            var item = ((Switch)sender).BindingContext as CommunicationOption;

            viewModel.RowToggleCommand.Execute(item);
        }
    }
}
