/*
 * Builds the activation-code screen with its navigation bar hidden, and fills its title,
 * explanatory text, code entry placeholder and both buttons from shared string values.
 */
using ObsaVik;
using MvvmCross.Platform;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace SollaRix.Pages
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ActivationCodePage : ContentPage
	{
		public ActivationCodePage ()
		{
            // Application resources are assigned before InitializeComponent so that resource
            // lookups made while the XAML loads can find them.
            Resources = Application.Current.Resources;
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);

            TitleLabelLabel.Text = SimpleStrings.AccountValidationLabelText;
            TextLabel.Text = SimpleStrings.AccountValidationBlurbText;
            CodeEntry.Placeholder = $" {SimpleStrings.ActivationCodeTextEntryPlaceholderText}";
            ResendCodeButton.Text = SimpleStrings.ActivationCodeResendCodeButtonText;
            SubmitButton.Text = SimpleStrings.ActivationCodeSubmitButtonText;
        }
	}
}
