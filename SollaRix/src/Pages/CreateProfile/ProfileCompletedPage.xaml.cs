/*
 * Builds this page from its XAML layout with the navigation bar hidden.
 */
using Xamarin.Forms;

namespace SollaRix.Pages.CreateProfile
{
    public partial class ProfileCompletedPage : ContentPage
    {
        public ProfileCompletedPage()
        {
            // The hidden bar only matters while this page is shown inside a NavigationPage.
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();
        }
    }
}
