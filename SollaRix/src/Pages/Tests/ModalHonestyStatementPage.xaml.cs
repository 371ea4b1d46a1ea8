/*
 * Code-behind for the honesty statement page. It loads the page's XAML layout and hides the
 * navigation bar.
 */
using ObsaVik.ModelTypes;
using SollaRix.Converters;
using SollaRix.Views;
using Xamarin.Forms;

namespace SollaRix.Pages.Tests
{
    public partial class ModalHonestyStatementPage : ContentPage
    {
        public ModalHonestyStatementPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
