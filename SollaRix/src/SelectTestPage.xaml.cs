/*
 * Selects a test type for a category; the constructor shares the app's resources and hides the
 * navigation bar. Once the binding context is set, labels are filled from localized strings, and
 * each appearance re-enables the buttons and runs the view model's interruption check.
 */
using System;
using System.Text;
using Xamarin.Forms;
using SollaRix.Converters;
using SollaRix.Views;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using ObsaVik;

namespace SollaRix
{
    public partial class SelectTestPage : ContentPage
	{
		public SelectTestPage()
		{
			// Set before InitializeComponent so resource lookups in the XAML can find the
			// application's entries.
			Resources = Application.Current.Resources;
			try
			{
				InitializeComponent();

				NavigationPage.SetHasNavigationBar(this, false);
			}
			catch(Exception ex)
			{
				ex.ToString();
			}
		}

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
			var vm = this.BindingContext as SelectTestViewModel;
			// The description is looked up by the key that the view model supplies.
			labelTestDescription.Text = SimpleStrings.ResourceManager.GetString(vm.CategorySelectTextKey);
			// Personality gets questionnaire wording; every other category gets test wording,
			// while the practice label is the same for all.
			if (vm.Category == QuestionSetCategory.Personality)
			{
				this._btnExampleTest.Text = SimpleStrings.ExampleQuestions;
				this._btnFullTest.Text = SimpleStrings.FullPersonalityQuestionnaire;
			}
			else
			{
				this._btnExampleTest.Text = SimpleStrings.ExampleTest;
				this._btnFullTest.Text = SimpleStrings.FullTest;
			}
			this._btnPracticeTest.Text = SimpleStrings.PracticeTest;
            
        }

        protected override void OnAppearing()
		{
			base.OnAppearing();
			var vm = this.BindingContext as SelectTestViewModel;
			// Runs on every appearance, including a return to this page.
			vm.EnableSelectTestButtons = true;
            vm.CheckInterruptionStatus();
		}
	}
}
