/*
 * Gives a question view model an answer-button list that is built on first read and reused
 * afterwards, holding Button1Selected through Button5Selected in that order.
 */
using System.Collections.Generic;
using ObsaVik.ViewModels;

namespace ObsaVik
{
    public class ImageQuestionFourImageAnswersViewModel : QuestionViewModel
    {
        public ImageQuestionFourImageAnswersViewModel()
        {

        }

        public override List<AnswerButtonSelection> AnswerButtons
        {
            get
            {
                // The list is created only while the cached field is null, so every later read
                // returns the same list instance.
                if (_answerButtons == null)
                {
                    _answerButtons = new List<AnswerButtonSelection>() { AnswerButtonSelection.Button1Selected, AnswerButtonSelection.Button2Selected, AnswerButtonSelection.Button3Selected, AnswerButtonSelection.Button4Selected, AnswerButtonSelection.Button5Selected };
                }

                return _answerButtons;
            }
        }


    }
}
