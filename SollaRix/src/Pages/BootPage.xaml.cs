/*
 * Builds a content page from its XAML layout with the navigation bar hidden.
 */
using Xamarin.Forms;

namespace SollaRix.Pages
{
    public partial class BootPage : ContentPage
    {
        public BootPage()
        {
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
