using System;
using System.Collections.Generic;
using ObsaVik.ViewModels;
using SollaRix.ViewModels;
using SollaRix.Views;
using Xamarin.Forms;

namespace SollaRix.Pages
{
	/// <summary>
	/// The welcome carousel (one view per WelcomeScreen*ViewModel item) with Log In, Sign Up and
	/// Use as guest.
	/// </summary>
	public partial class WelcomeRootPage : ContentPage
	{
		public WelcomeRootPage()
		{
			InitializeComponent();
			NavigationPage.SetHasNavigationBar(this, false);

			Carousel.ItemTemplate = new WelcomeScreenTemplateSelector();
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// The one-time commands are re-armed, so the buttons work again after coming back here.
			var viewModel = BindingContext as WelcomeRootViewModel;
			if (viewModel != null)
			{
				viewModel.LoginCommand.Reset();
				viewModel.SignupCommand.Reset();
				viewModel.UseAsGuestCommand.Reset();
			}
		}

		class WelcomeScreenTemplateSelector : DataTemplateSelector
		{
			// One template per item type, built once, as the platform lists require.
			readonly Dictionary<Type, DataTemplate> _templates = new Dictionary<Type, DataTemplate>
			{
				{ typeof(WelcomeScreenOneViewModel), new DataTemplate(typeof(WelcomeScreenOneView)) },
				{ typeof(WelcomeScreenTwoViewModel), new DataTemplate(typeof(WelcomeScreenTwoView)) },
				{ typeof(WelcomeScreenThreeViewModel), new DataTemplate(typeof(WelcomeScreenThreeView)) },
				{ typeof(WelcomeScreenFourViewModel), new DataTemplate(typeof(WelcomeScreenFourView)) },
			};

			protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
			{
				return _templates[item.GetType()];
			}
		}
	}
}
