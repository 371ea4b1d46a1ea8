/*
 * Holds the state of a situational judgement question: a scenario, the index of the current
 * question within it, and three navigation commands for the view to bind. Setting
 * CurrentQuestionIndex or Scenario also raises change notices for ScenarioProgressText or
 * ScenarioText, so labels that depend on them refresh. The answer buttons are a fixed set of four
 * selections.
 */
using System;
using System.Reactive.Linq;
using DORTALIX.Commands;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using System.Collections.Generic;
using Renledor.Services;

namespace ObsaVik
{
	public class SituationalJudgementViewModel: QuestionViewModel
	{
		DelegateCommand _showNextActionAfterAnsweringCommand;
		DelegateCommand _showNextActionCommand;
		DelegateCommand _showPreviousActionCommand;

		public DelegateCommand ShowNextActionAfterAnsweringCommand
		{
			get { return _showNextActionAfterAnsweringCommand;}
			set { this.SetProperty(ref _showNextActionAfterAnsweringCommand, value ); }
		}

		public DelegateCommand ShowNextActionCommand
		{
			get { return _showNextActionCommand;}
			set { this.SetProperty(ref _showNextActionCommand, value ); }
		}

		public DelegateCommand ShowPreviousActionCommand
		{
			get { return _showPreviousActionCommand;}
			set { this.SetProperty(ref _showPreviousActionCommand, value ); }
		}

		int _currentQuestionIndex;

		Scenario _scenario;

		public SituationalJudgementViewModel()
		{
		}

		public String ScenarioProgressText
		{
			get
			{
				// Scenario must be set before this is read, since its Questions are dereferenced;
				// for example, index 2 with 5 questions fills the format with 2 and "5".
				return String.Format(SimpleStrings.SituationalJudgementQuestionNumber, CurrentQuestionIndex,
					Scenario.Questions.Count.ToString());				
			}
		}

		public int CurrentQuestionIndex 
		{ 
			get {return _currentQuestionIndex; }
			set { SetProperty(ref _currentQuestionIndex, value, nameof(CurrentQuestionIndex), nameof(ScenarioProgressText)); }
		}

		public Scenario Scenario
		{
			get {return _scenario; }
			set { this.SetProperty(ref _scenario, value, nameof(Scenario), nameof(ScenarioText)); }
		}


		public override String ScenarioText
		{
			get
			{ 
				// Yields an empty string when no scenario is set or its text is null.
				return _scenario?.Text ?? String.Empty;
			}
		}

		public override List<AnswerButtonSelection> AnswerButtons
		{
			get 
			{
				// _answerButtons is inherited; the list is built on first read and the same
				// instance is returned afterwards.
				return _answerButtons ?? (_answerButtons = new List<AnswerButtonSelection>() 
					{
						AnswerButtonSelection.Button1Selected,
						AnswerButtonSelection.Button2Selected,
						AnswerButtonSelection.Button3Selected,
						AnswerButtonSelection.Button4Selected
					});
			}	


		}


	}
}
