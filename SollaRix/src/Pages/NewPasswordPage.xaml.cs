/*
 * Loads the new-password page's XAML and hides its navigation bar.
 */
using Xamarin.Forms;

namespace SollaRix.Pages
{
	public partial class NewPasswordPage : ContentPage
	{
		public NewPasswordPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}
}
