using ObsaVik.ViewModels;
using Xamarin.Forms;

namespace SollaRix.Pages
{
	public partial class SignupPage : ContentPage
	{
		public SignupPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// Terms and privacy policy push pages this one returns from, so their one-time
			// commands are re-armed here.
			var viewModel = BindingContext as SignupViewModel;
			if (viewModel != null)
			{
				viewModel.TermsAndConditionsCommand.Reset();
				viewModel.PrivacyPolicyCommand.Reset();
			}
		}

		/// <summary>
		/// Leaving a field checks it with its message, which shows or hides the error banner.
		/// </summary>
		void OnEntryUnfocused(object sender, FocusEventArgs e)
		{
			var viewModel = (SignupViewModel)BindingContext;
			if (sender == FirstNameEntry)
				viewModel.FirstNameOk(true);
			else if (sender == LastNameEntry)
				viewModel.LastNameOk(true);
			else if (sender == EmailEntry)
				viewModel.EmailAddressOk(true);
			else
				viewModel.PasswordOk(true);
		}
	}
}
