using Xamarin.Forms;

namespace SollaRix.Pages.Settings
{
	/// <summary>
	/// The layout of every BaseHtmlViewModel screen: its title in the chisel header with a close
	/// button, and its HTML content. Each screen has its own class below, named for the page lookup.
	/// </summary>
	public partial class BaseHtmlPage : ContentPage
	{
		public BaseHtmlPage()
		{
			InitializeComponent();
			// The header view has its own close button.
			NavigationPage.SetHasNavigationBar(this, false);
		}
	}

	public class AboutZenroZoPage : BaseHtmlPage
	{
	}

	public class FAQPage : BaseHtmlPage
	{
	}

	public class TermsConditionsPage : BaseHtmlPage
	{
	}

	public class HonestyStatementPage : BaseHtmlPage
	{
	}

	public class PrivacyPolicyPage : BaseHtmlPage
	{
	}

	public class DisabilityPage : BaseHtmlPage
	{
	}
}
