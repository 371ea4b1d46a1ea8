/*
 * Question screen with four text answers: AnswerButtons builds the four button selections on first
 * read into the inherited _answerButtons field and returns that same list on every later read.
 */
using System.Collections.Generic;
using ObsaVik.ViewModels;

namespace ObsaVik
{
	public class TextQuestionFourAnswersViewModel : QuestionViewModel
	{
		public TextQuestionFourAnswersViewModel () : base ()
		{
		}

		public override List<AnswerButtonSelection> AnswerButtons {
			get {
				_answerButtons = _answerButtons ?? new List<AnswerButtonSelection> {
					AnswerButtonSelection.Button1Selected,
					AnswerButtonSelection.Button2Selected,
					AnswerButtonSelection.Button3Selected,
					AnswerButtonSelection.Button4Selected
				};
				return _answerButtons;
			}
		}
	}
}
