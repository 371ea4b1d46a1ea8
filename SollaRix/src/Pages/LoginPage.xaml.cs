using ObsaVik.ViewModels;
using Xamarin.Forms;

namespace SollaRix.Pages
{
	public partial class LoginPage : ContentPage
	{
		public LoginPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Forgotten password pushes a page this one returns from, so its one-time command is
			// re-armed here.
			(BindingContext as LoginViewModel)?.ForgotPasswordCommand.Reset();
		}

		/// <summary>
		/// Leaving a field checks it with its message, which shows or hides the error banner.
		/// </summary>
		void OnEntryUnfocused(object sender, FocusEventArgs e)
		{
			var viewModel = (LoginViewModel)BindingContext;
			if (sender == EmailEntry)
				viewModel.EmailAddressOk(true);
			else
				viewModel.PasswordOk(true);
		}
	}
}
