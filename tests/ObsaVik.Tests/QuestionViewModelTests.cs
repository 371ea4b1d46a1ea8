/*
 * Checks the question view models. The factory picks the answer view and button count from the
 * category. An answer needs a highlight tap and then a second tap on the same button to be
 * submitted. Example questions reveal the keyed answer and the explanation without submitting.
 */
using System;
using System.Collections.Generic;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Xunit;

namespace ObsaVik.Tests
{
    public class QuestionViewModelTests
    {
        [Theory]
        [InlineData(QuestionSetCategory.InductiveReasoning, typeof(ImageQuestionFourImageAnswersViewModel), 5)]
        [InlineData(QuestionSetCategory.Personality, typeof(TextQuestionFiveAnswersSymmetricViewModel), 5)]
        [InlineData(QuestionSetCategory.Numerical, typeof(TextQuestionFiveAnswersAsymmetricViewModel), 5)]
        [InlineData(QuestionSetCategory.Verbal, typeof(TextQuestionFourAnswersViewModel), 4)]
        [InlineData(QuestionSetCategory.CriticalThinking, typeof(TextQuestionFiveAnswersSymmetricViewModel), 5)]
        [InlineData(QuestionSetCategory.SituationalJudgement, typeof(SituationalJudgementViewModel), 4)]
        public void CreatePicksTheAnswerViewForTheCategory(QuestionSetCategory category, Type type, int buttons)
        {
            var vm = QuestionViewModel.Create(category, QuestionSetType.Practice);

            Assert.IsType(type, vm);
            Assert.Equal(category, vm.Category);
            Assert.Equal(buttons, vm.AnswerButtons.Count);
        }

        /// <summary>
        /// Four text options whose Index values are -1, 0, 3 and -2. The example test shows Verbal
        /// keying the second option (Index 0) and situational judgement the third (Index 3, the
        /// highest).
        /// </summary>
        static Question Question() => new Question
        {
            HeroText = "12 + 3?",
            Explanation = "Add them.",
            Options = new List<Question.Option> {
                new Question.Option { Label = "14", Index = -1 }, new Question.Option { Label = "15", Index = 0 },
                new Question.Option { Label = "16", Index = 3 }, new Question.Option { Label = "17", Index = -2 } }
        };

        [Fact]
        public void TheFirstTapMarksAnAnswerAndASecondTapOnItSubmits()
        {
            var vm = QuestionViewModel.Create(QuestionSetCategory.Verbal, QuestionSetType.Full);
            vm.Question = Question();
            var raised = new List<string>();
            vm.PropertyChanged += (s, e) => raised.Add(e.PropertyName);

            // A first tap only highlights; SelectedOption stays null.
            vm.SelectOptionCommand.Execute(AnswerButtonSelection.Button3Selected);
            Assert.Equal(AnswerButtonSelection.Button3Selected, vm.HighlightedAnswer);
            Assert.Null(vm.Question.SelectedOption);

            // Tapping another button moves the highlight, and tapping it again submits.
            // SelectedOption is the zero-based button position, 1 for Button2.
            vm.SelectOptionCommand.Execute(AnswerButtonSelection.Button2Selected);
            vm.SelectOptionCommand.Execute(AnswerButtonSelection.Button2Selected);
            Assert.Equal(1, vm.Question.SelectedOption);
            // The SelectedOption change is raised once, for the submit, and not for the highlights
            // before it.
            Assert.Single(raised, p => p == "SelectedOption");
        }

        [Theory]
        [InlineData(QuestionSetCategory.Verbal, AnswerButtonSelection.Button2Selected)]
        [InlineData(QuestionSetCategory.SituationalJudgement, AnswerButtonSelection.Button3Selected)]
        public void TheExampleAnswerShowsTheKeyAndExplanationWithoutSubmitting(QuestionSetCategory category, AnswerButtonSelection keyed)
        {
            var vm = QuestionViewModel.Create(category, QuestionSetType.Example);
            vm.Question = Question();

            vm.SelectCorrectOptionCommand.Execute(null);

            Assert.Equal(keyed, vm.HighlightedAnswer);
            Assert.Equal("Add them.", vm.QuestionOrExplanationText);
            // The view model's SelectedOption stays null, so the example is never submitted.
            Assert.Null(vm.SelectedOption);
        }
    }
}
