/*
 * Shows the practice-test results page. The constructor hides the navigation bar and fills three
 * labels with fixed styled text. Each binding-context change re-reads the view model to pick
 * either a two-scenario situational score layout or a default layout. The back button runs the
 * view model's close command instead.
 */
using System;
using System.Linq;
using ObsaVik.ViewModels;
using SollaRix.Views;
using Xamarin.Forms;

namespace SollaRix.Pages.Tests
{
	public partial class PracticeResultsPage : ContentPage
	{
		private PracticeResultsViewModel _viewModel;

		public PracticeResultsPage ()
		{
	      NavigationPage.SetHasNavigationBar(this, false);

	      Resources = Application.Current.Resources;

			InitializeComponent ();

			var formattedString = new FormattedString ();
			formattedString.Spans.Add (new Span {
				Text = "That's the practice test completed.\n\n",
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			});
			formattedString.Spans.Add (new Span {
				Text = "You may find the full test more challenging than the practice.",
				FontSize = 16
			});
         FirstResultText.FormattedText = formattedString;

			var formattedString2 = new FormattedString ();
			formattedString2.Spans.Add (new Span {
				Text = "You can practice desktop versions of our tests by visiting ",
				FontSize = 16
			});
			formattedString2.Spans.Add (new Span {
				Text = "practice.testprep.example",
				FontAttributes = FontAttributes.Bold,
				FontSize = 16
			});
			SecondResultText.FormattedText = formattedString2;

			var formattedString3 = new FormattedString ();
			formattedString3.Spans.Add (new Span {
				Text = "Ready to take the full test and show employers what you're made of? ",
				FontSize = 16
			});
			ThirdResultText.FormattedText = formattedString3;
		}

		protected override void OnBindingContextChanged ()
		{
			base.OnBindingContextChanged ();
			// Runs on every context assignment, so the visibility and scores follow the latest
			// view model.
			BindViewModel ();
		}

		protected override bool OnBackButtonPressed ()
		{
			var vm = BindingContext as ObsaVik.ViewModels.BaseResultsViewModel;
			vm.CloseCommand.Execute (null);
			// Returning true marks the back press as handled, so Xamarin.Forms skips its default
			// navigation.
			return true;
		}

		public void BindViewModel ()
		{
			_viewModel = BindingContext as PracticeResultsViewModel;

			SituationalJudgementScoreResult.IsVisible = _viewModel.IsSituationalJudgement;
			DefaultScoreResult.IsVisible = !_viewModel.IsSituationalJudgement;

			if (_viewModel.IsSituationalJudgement) {
				// Each score is true entries over list length: [true, false, true] gives "2/3".
				// ScenarioResults needs at least two lists here.
				FirstSituationalScoreResult.Text = _viewModel.ScenarioResults [0].Count (x => x) + "/" + _viewModel.ScenarioResults [0].Count.ToString ();
				SecondSituationalScoreResult.Text = _viewModel.ScenarioResults [1].Count (x => x) + "/" + _viewModel.ScenarioResults [1].Count.ToString ();
			}
		}
	}
}
