/*
 * Supplies a question view model whose answer buttons default to five selections, first through
 * fifth, in order.
 */
namespace ObsaVik
{
	public class TextQuestionFiveAnswersSymmetricViewModel : ObsaVik.ViewModels.QuestionViewModel
	{
		public TextQuestionFiveAnswersSymmetricViewModel()
		{

		}

		public override System.Collections.Generic.List<AnswerButtonSelection> AnswerButtons
		{
			get
			{
				// The list is built on first read and kept in the inherited field, so later reads
				// return the same list object.
				if (_answerButtons == null)
				{
					_answerButtons =
						new System.Collections.Generic.List<AnswerButtonSelection>
						{AnswerButtonSelection.Button1Selected,
							AnswerButtonSelection.Button2Selected,
							AnswerButtonSelection.Button3Selected,
							AnswerButtonSelection.Button4Selected,
							AnswerButtonSelection.Button5Selected };
				}

				return _answerButtons;
			}
		}

	}
}
