using System;
using System.Collections.Generic;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using ObsaVik.ModelTypes;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// One question on the test screen: its answer buttons, the option chosen and, in example
    /// tests, the explanation. A first tap highlights an answer and a second tap on it submits it,
    /// which raises "SelectedOption".
    /// </summary>
    public abstract class QuestionViewModel : DortalixViewModel
    {
        protected List<AnswerButtonSelection> _answerButtons;
        Question _question;
        string _answerExplanation;
        AnswerButtonSelection _highlightedAnswer = AnswerButtonSelection.None;
        DelegateCommand<AnswerButtonSelection> _selectOptionCommand;
        DelegateCommand _selectCorrectOptionCommand;

        /// <summary>
        /// Images go to the image answers, agree/disagree and true/false scales to the symmetric five,
        /// numbers to five unlike answers, scenarios to their actions, the rest to four answers.
        /// </summary>
        public static QuestionViewModel Create(QuestionSetCategory category, QuestionSetType type)
        {
            QuestionViewModel viewModel;
            switch (category)
            {
                case QuestionSetCategory.InductiveReasoning:
                    viewModel = new ImageQuestionFourImageAnswersViewModel();
                    break;
                case QuestionSetCategory.Personality:
                case QuestionSetCategory.CriticalThinking:
                    viewModel = new TextQuestionFiveAnswersSymmetricViewModel();
                    break;
                case QuestionSetCategory.Numerical:
                    viewModel = new TextQuestionFiveAnswersAsymmetricViewModel();
                    break;
                case QuestionSetCategory.SituationalJudgement:
                    viewModel = new SituationalJudgementViewModel();
                    break;
                case QuestionSetCategory.Verbal:
                    viewModel = new TextQuestionFourAnswersViewModel();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(category), category, null);
            }
            viewModel.Category = category;
            viewModel.Type = type;
            return viewModel;
        }

        public QuestionSetCategory Category { get; private set; }

        public QuestionSetType Type { get; private set; }

        public abstract List<AnswerButtonSelection> AnswerButtons { get; }

        public virtual string ScenarioText
        {
            get { return string.Empty; }
        }

        public Question Question
        {
            get { return _question; }
            set
            {
                SetProperty(ref _question, value, nameof(Question), nameof(QuestionOrExplanationText));
                // An answer given earlier shows again when the candidate comes back to it.
                HighlightedAnswer = (AnswerButtonSelection)(_question?.SelectedOption ?? -1);
            }
        }

        public string AnswerExplanation
        {
            get { return _answerExplanation; }
            set { SetProperty(ref _answerExplanation, value, nameof(AnswerExplanation), nameof(QuestionOrExplanationText), nameof(ScenarioOrExplanationText)); }
        }

        public string QuestionOrExplanationText
        {
            get { return string.IsNullOrWhiteSpace(_answerExplanation) ? _question?.HeroText ?? string.Empty : _answerExplanation; }
        }

        public string ScenarioOrExplanationText
        {
            get { return string.IsNullOrWhiteSpace(_answerExplanation) ? ScenarioText : _answerExplanation; }
        }

        public AnswerButtonSelection HighlightedAnswer
        {
            get { return _highlightedAnswer; }
            set { SetProperty(ref _highlightedAnswer, value); }
        }

        /// <summary>
        /// The option position in Question.Options, or null while none has been submitted.
        /// </summary>
        public int? SelectedOption
        {
            get { return _question?.SelectedOption; }
        }

        public DelegateCommand<AnswerButtonSelection> SelectOptionCommand
        {
            get
            {
                return _selectOptionCommand ?? (_selectOptionCommand = new DelegateCommand<AnswerButtonSelection>(answer =>
                {
                    if (answer != HighlightedAnswer)
                    {
                        HighlightedAnswer = answer;
                        return;
                    }
                    _question.SelectedOption = (int)answer;
                    RaisePropertyChanged(nameof(SelectedOption));
                }));
            }
        }

        /// <summary>
        /// Shows the keyed answer and its explanation without submitting anything, so the test
        /// does not move on. Scenario actions are keyed by their best option.
        /// </summary>
        public DelegateCommand SelectCorrectOptionCommand
        {
            get
            {
                return _selectCorrectOptionCommand ?? (_selectCorrectOptionCommand = new DelegateCommand(() =>
                {
                    HighlightedAnswer = (AnswerButtonSelection)(Category == QuestionSetCategory.SituationalJudgement ? _question.BestOption() : _question.CorrectOption());
                    AnswerExplanation = _question.Explanation;
                }));
            }
        }
    }
}
