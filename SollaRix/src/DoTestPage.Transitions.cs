/*
 * Fades the answer view back in after a short pause, and the question view too unless a
 * situational-judgement test stays on the same scenario.
 */
using System.Threading.Tasks;
using ObsaVik;
using Xamarin.Forms;

namespace SollaRix
{
	public partial class DoTestPage
	{
		private async Task TransitionViews()
		{
			var isSameScenario = _viewModel.IsSituationalJudgement &&
								_previousScenarioIndex == _viewModel.CurrentScenarioIndex;

			// Recorded before branching so that the next call compares against this scenario.
			_previousScenarioIndex = _viewModel.CurrentScenarioIndex;

			if (isSameScenario)
			{
				// Transition answers
				_answerView.Opacity = 0;
				await Task.Delay(250);
				await _answerView.FadeTo(1, 250, Easing.CubicIn);
			}
			else
			{
				// Transition questions and answers
				_answerView.Opacity = _questionView.Opacity = 0;
				await Task.Delay(250);
				await Task.WhenAll(_questionView.FadeTo(1, 250, Easing.CubicIn), _answerView.FadeTo(1, 250, Easing.CubicIn));
			}
		}
	}
}
