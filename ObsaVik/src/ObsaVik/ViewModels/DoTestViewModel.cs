using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Linq;
using ObsaVik.ModelTypes;
using System.Collections.ObjectModel;
using ObsaVik.Services;
using ObsaVik.TestsService;
using Renledor.Services;
using DORTALIX.Commands;

namespace ObsaVik.ViewModels
{
	/// <summary>
	/// Runs one test sitting. Ordinary sets load questions one at a time from the tests service,
	/// while scenario categories load every scenario up front and step through each scenario's
	/// actions.
	/// </summary>
	public class DoTestViewModel : BaseTestViewModel
	{
		#region Class Variables

		/// <summary>
		/// Static, so it is shared by every instance. Init overwrites it with the per-question time
		/// of the last scenario set loaded.
		/// </summary>
		private static TimeSpan s_resetTime = new TimeSpan(0, 0, 0);

		#endregion

		#region Instance Variables

		private TimeSpan _timeLeft = s_resetTime;

		private string _time = String.Empty;

		private Timer _timer;

		private QuestionSet _questionSet;
		private List<Question> _questions;

		private int _numberOfQuestions;
		private int _currentQuestionIndex;

		private IStatisticsService _statisticsService;
		private ITestsService _testService;

		private List<Scenario> _scenarios;
		private Scenario _scenario;
		private int _scenarioIndex;
		// Tracks the latest scenario visited, _scenarioIndex will get set backwards
		// as a user traverses backwards through the scenarios
		private int _latestScenario;

		// For presentation
		public ViewTransitionDirection QuestionTransitionDirection;

		#endregion

		#region Lifecycle

		// Constructor

		public DoTestViewModel(ITestCompositeService services)
			: base(services)
		{ 
		}

		/// <summary>
		/// Detaches the question view model handler so an old question view model cannot keep
		/// driving navigation after unsubscribe.
		/// </summary>
		protected override void Unsubscribe()
		{
			base.Unsubscribe();

			if (_questionViewModel != null)
			{
				_questionViewModel.PropertyChanged -= QuestionViewModelPropertyChanged;
				_questionViewModel = null;
			}
		}

		#endregion

		#region Properties

		public bool DidQuit
		{
			get;
			set;
		}

		public bool IsExampleTest
		{
			get
			{
				return Type == QuestionSetType.Example;
			}
		}

		public bool HideExampleTestText
		{
			get
			{
				return !IsExampleTest;
			}
		}

		public bool HideProgress
		{
			get
			{
				return IsExampleTest;
			}
		}

		public double Progress
		{
			get
			{
				// One-based, so the first question already counts as progress. For example,
				// question 3 of 10 gives 0.3.
				int currentProgress = CurrentQuestionIndex;

				if (Category.HasScenarios())
				{
					// Scenario tests measure progress by scenario, not by action within a
					// scenario.
					currentProgress = CurrentScenarioIndex;
				}

				// Guards the division while the question count is still unknown (zero).
				if (NumberOfQuestions > 0 && currentProgress > 0)
				{
					return (double)currentProgress / (double)NumberOfQuestions;
				}

				return 0;
			}
		}

		public string ProgressText
		{
			get
			{
				// dont know number of questions yet, don't display anything for now
				if (NumberOfQuestions == 0)
				{
					return SimpleStrings.GetReady;
				}

				if (Category.HasScenarios())
				{
					return String.Format(SimpleStrings.DoTestScenarioProgressTitleFormat, CurrentScenarioIndex, NumberOfQuestions);
				}

				return String.Format(SimpleStrings.DoTestProgressTitleFormat, CurrentQuestionIndex, NumberOfQuestions);
			}
		}

		public bool HidePreviousQuestionButton
		{
			get
			{
				// No previous questions with time per question
				if (_questionSet != null && _questionSet.TimePerQuestion > 0)
				{
					return true;
				}

				if (Category.HasScenarios())
				{
					return _scenarioIndex <= 0;
				}
				else
				{
					return _currentQuestionIndex <= 0;
				}
			}
		}

		public bool HideNextQuestionButton
		{
			get
			{
				// No skipping questions during a question set with time
				if (_questionSet != null && _questionSet.TimePerQuestion > 0)
				{
					return true;
				}

				// Disable forward button if we are at the 'latest scenario',
				// not the 'last scenario', user needs to visit the scenario
				// before is selectable again
				//
				// Disable forward button if we're on the last loaded question
				if (Category.HasScenarios())
				{
					return _scenarioIndex >= _latestScenario;
				}
				else
				{
					// Non-scenario questions are fetched lazily, so this compares against the
					// loaded count rather than the total.
					return (_currentQuestionIndex >= (_questions.Count - 1));
				}
			}
		}

		public bool ShowPreviousQuestionButton
		{
			get
			{
				return !HidePreviousQuestionButton;
			}
		}

		public bool ShowNextQuestionButton
		{
			get
			{
				return !HideNextQuestionButton;
			}
		}

		public int NumberOfQuestions
		{
			get
			{
				return _numberOfQuestions;
			}
			set
			{
				// Every listed property depends on the question count, so each must be re-notified
				// when the count changes.
				SetProperty(ref _numberOfQuestions, value,
					"NumberOfQuestions",
					"Question",
					"QuestionViewModel",
					"HideNextQuestionButton",
					"HidePreviousQuestionButton",
					"ShowNextQuestionButton",
					"ShowPreviousQuestionButton",
					"Progress",
					"ProgressText"
				);
			}
		}

		public int CurrentQuestionIndex
		{
			get
			{
				// Exposed one-based for display, while the setter stores the raw zero-based value.
				// Callers set the zero-based index but read back index + 1.
				return _currentQuestionIndex + 1;
			}
			set
			{
				SetProperty(ref _currentQuestionIndex, value,
					"CurrentQuestionIndex",
					"Question",
					"QuestionViewModel",
					"HideNextQuestionButton", // NOTE: this is based on the current question index
					"HidePreviousQuestionButton", // NOTE: this is based on the current question index
					"ShowNextQuestionButton", // NOTE: this is based on the current question index
					"ShowPreviousQuestionButton", // NOTE: this is based on the current question index
					"Progress",
					"ProgressText"
				);
			}
		}

		public bool DisplayTimer
		{
			get
			{
				return _questionSet != null && _questionSet.Type != QuestionSetType.Example 
					&& _questionSet.TimePerQuestion != null && _questionSet.TimePerQuestion > 0;
			}
		}

		public bool DisplayInstructions
		{
			get
			{
				// This needs to be true if it's not a normal test with
				// a time limit on it AND it's not an example test
				return !DisplayTimer && _questionSet != null && _questionSet.Type != QuestionSetType.Example;
			}
		}

		protected override bool CloseViewModel()
		{
			return base.CloseViewModel();
		}

		#endregion

		#region QuestionViewModel

		public Question Question
		{
			get
			{
				// Returns null before any question or scenario is loaded, so bindings can read
				// this before Init finishes.
				if (_questions != null && _questions.Count() > 0)
				{
					return _questions[_currentQuestionIndex];
				}

				return null;
			}
		}

		private QuestionViewModel _questionViewModel;
		public QuestionViewModel QuestionViewModel
		{
			get
			{
				// Builds a new view model lazily whenever the current question changes. The
				// handler is moved to the new instance so only one question drives navigation.
				if (_questionViewModel == null || Question != _questionViewModel.Question)
				{
					if (_questionViewModel != null)
					{
						_questionViewModel.PropertyChanged -= QuestionViewModelPropertyChanged;
					}
					_questionViewModel = QuestionViewModel.Create(Category, Type);
					_questionViewModel.Question = Question;

					// Scenario view models drive their own action navigation through the commands
					// of this class.
					if (_questionViewModel is SituationalJudgementViewModel)
					{
						SituationalJudgementViewModel sjvm = (SituationalJudgementViewModel)_questionViewModel;
						sjvm.Scenario = Scenario;
						sjvm.CurrentQuestionIndex = CurrentQuestionIndex;
						sjvm.ShowNextActionCommand = ShowNextActionCommand;
						sjvm.ShowNextActionAfterAnsweringCommand = ShowNextActionAfterAnsweringCommand;
						sjvm.ShowPreviousActionCommand = ShowPreviousActionCommand;
					}

					RaiseQuestionImageOrTextChanged();

					_questionViewModel.PropertyChanged += QuestionViewModelPropertyChanged;
				}
				return _questionViewModel;
			}
		}

		private void QuestionViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			// Choosing an option advances at once. Situational judgement moves to the next
			// unanswered action; other categories move to the next question.
			if (e.PropertyName == "SelectedOption")
			{
				if (Category == QuestionSetCategory.SituationalJudgement)
				{
					ShowNextActionAfterAnsweringCommand.Execute(null);
				}
				else
				{
					ShowNextQuestionCommand.Execute(null);
				}
			}

			if (e.PropertyName == "AnswerExplanation")
			{
				RaiseQuestionImageOrTextChanged();
			}
		}

		// Called when the text explanation on the answer card comes and goes
		private void RaiseQuestionImageOrTextChanged()
		{
			RaisePropertyChanged("ShowQuestionImage");
			RaisePropertyChanged("ShowQuestionText");
		}

		public Scenario Scenario
		{
			get
			{
				return _scenario;
			}
			set
			{
				SetProperty(ref _scenario, value, "Scenario");

				if (_scenario != null)
				{
					_questions = _scenario.Questions;
				}
				else
				{
					_questions = null;
				}

				// Start at the first action of the new scenario
				_currentQuestionIndex = -1;
				CurrentQuestionIndex = 0;
			}
		}

		public int CurrentScenarioIndex
		{
			get
			{
				return _scenarioIndex + 1;
			}
		}

		private void GoToNextAction()
		{
			QuestionTransitionDirection = ViewTransitionDirection.RightToLeft;

			// Wraps from the last action back to the first. For example, with 4 actions, index 3
			// becomes 0.
			CurrentQuestionIndex = (_currentQuestionIndex + 1) % Scenario.Questions.Count();
		}

		private void GoToNextScenario()
		{
			QuestionTransitionDirection = ViewTransitionDirection.RightToLeft;

			// More scenarios to do?
			if (_scenarioIndex + 1 < _scenarios.Count())
			{
				_scenarioIndex = _scenarioIndex + 1;
				// Records the furthest scenario reached, so forward navigation is allowed only up
				// to scenarios already visited.
				_latestScenario = Math.Max(_latestScenario, _scenarioIndex);

				Scenario = _scenarios[_scenarioIndex];

				// Back to beginning of example test
				ExampleTestState = ExampleTestState.ShowQuestion;
			}
			else
			{
				// *if* it's a Practice Test, record scenario results to be saved
				// BEFORE transitioning to results page
				if (Type == QuestionSetType.Practice)
				{
					// Results must be stored on the service before GoToResults, because the
					// results screen reads them from there.
					ScenarioTestsService sts = _testService as ScenarioTestsService;
					var list = new List<ReadOnlyCollection<bool>>();
					foreach (var scenario in _scenarios)
					{
						var answerList = new List<bool>();
						foreach (var question in scenario.Questions)
						{
                            // An unanswered question counts as wrong. The int.MinValue substitute
                            // keeps the comparison away from null, and the explicit null check
                            // makes this unambiguous.
                            answerList.Add(question.BestOption() == (question.SelectedOption ?? int.MinValue) && (question.SelectedOption != null));
						}
						list.Add(new ReadOnlyCollection<bool>(answerList));
					}
					sts.TemporaryPracticeScenarioResults = new ReadOnlyCollection<ReadOnlyCollection<bool>>(list);
				}
				GoToResults(false);
			}
		}

		/// <summary>
		/// Goes to next action after answering.
		/// 
		/// When answering a question, move to next scenario if appropriate,
		/// or find first unanswered action in scenario.   Otherwise continue
		/// onto next action.
		/// </summary>
		private void GoToNextActionAfterAnswering()
		{
			QuestionTransitionDirection = ViewTransitionDirection.RightToLeft;

			// When every action is answered, the scenario is complete and the test moves to the
			// next scenario.
			var count = Scenario.Questions.Count(x => x.SelectedOption != null);

			// All actions answered, move onto next scenario
			if (count == Scenario.Questions.Count)
			{
				GoToNextScenario();
				return;
			}

			// Otherwise, just move to next action in scenario.   Move until
			// we find an action not answered, but in the case of scenario where all
			// actions have been answered, move to next action
			int lastQuestion = _currentQuestionIndex;
			while (Scenario.Questions[_currentQuestionIndex].SelectedOption != null)
			{
				GoToNextAction();
				if (lastQuestion == _currentQuestionIndex)
				{
					break;
				}
			}
		}

		private void GoToNextQuestion()
		{
			QuestionTransitionDirection = ViewTransitionDirection.RightToLeft;

			// Situational Judgement actions are handled differently
			//
			// the user's choice is tracked by scenario not by test
			if (Category.HasScenarios())
			{
				var scenarioIndex = _scenarioIndex;

				GoToNextScenario();

				// Restarts the per-question countdown for the new scenario; after the last one the
				// test has gone to its results, and no countdown follows.
				if (_scenarioIndex != scenarioIndex)
				{
					StartTimer();
				}
			}
			else if (_currentQuestionIndex + 1 < _testService.TotalQuestionCount)
			{
				// Fetch the next question if it hasn't been loaded yet
				if (_currentQuestionIndex >= (_questions.Count - 1))
				{
					_questions.Add(_testService.Next());
				}

				CurrentQuestionIndex = _currentQuestionIndex + 1;

				// Back to beginning of example test
				ExampleTestState = ExampleTestState.ShowQuestion;

				StartTimer();
			}
			else
			{
				// Cancel timer
				// This also handles example tests when you hit "Done"
				StopTimer();

				GoToResults(false);
			}
		}

		private void GoToPreviousQuestionWithActions()
		{
			QuestionTransitionDirection = ViewTransitionDirection.LeftToRight;

			if (_scenarioIndex > 0)
			{
				_scenarioIndex = _scenarioIndex - 1;

				Scenario = _scenarios[_scenarioIndex];

				// Back to beginning of example test
				ExampleTestState = ExampleTestState.ShowQuestion;
			}
		}

		/// <summary>
		/// Goes to previous action.
		/// 
		/// From the first action, this wraps around to the last action.
		/// </summary>
		private void GoToPreviousAction()
		{
			QuestionTransitionDirection = ViewTransitionDirection.LeftToRight;

			// Go left, loop around to the last action
			CurrentQuestionIndex = (_currentQuestionIndex - 1 + Scenario.Questions.Count()) % Scenario.Questions.Count();
		}

		private void GoToPreviousQuestion()
		{
			QuestionTransitionDirection = ViewTransitionDirection.LeftToRight;

			if (Category.HasScenarios())
			{
				GoToPreviousQuestionWithActions();
			}
			else if (_currentQuestionIndex > 0)
			{
				CurrentQuestionIndex = _currentQuestionIndex - 1;

				// Back to beginning of example test
				ExampleTestState = ExampleTestState.ShowQuestion;
			}
		}

		/// <summary>
		/// Used by example tests to decide between showing the answer and finishing.
		/// </summary>
		private bool HasNextQuestion()
		{	
			if (Category.HasScenarios())
			{
				if ((_currentQuestionIndex + 1) < Scenario.Questions.Count())
				{
					return true;
				}
				else if ((_scenarioIndex + 1) < _scenarios.Count())
				{
					return true;
				}
			}
			else if (_currentQuestionIndex + 1 < _numberOfQuestions)
			{
				return true;
			}

			return false;
		}
			
		private void TriggerIsReady()
		{
			// The timer starts before IsReady is raised, so the countdown is already set when the
			// view appears.
			StartTimer();

			// Question is ready
			IsReady = true;
		}

		public void Init(QuestionSetCategory category, QuestionSetType type)
		{
			try
			{
				InitQuestionSet(category, type);

				var questionService = _services.QuestionService;

				_statisticsService = new Renledor.Services.StatisticsService();

				_testService = TestsServiceFactory.TestsService(_statisticsService, questionService, Category, Type);

				// Initialize the test, pull in questions and when it's finished
				// 'Ready' will be called
				if (Category.HasScenarios())
				{
					// Loads the question set, then all of its scenarios
					bool ready =
						questionService.QuestionSet(Category, Type).SelectMany(questionSet => {
							_questionSet = questionSet;

							// A missing per-question time becomes zero, which keeps DisplayTimer
							// false.
							int resetTime = Convert.ToInt32(_questionSet.TimePerQuestion != null ? _questionSet.TimePerQuestion.Value : 0);
							s_resetTime = new TimeSpan(0, 0, resetTime);

							return questionService.Scenarios(questionSet);
						}).
						Select (scenarios => {
							// Cache all scenarios
							_scenarios = scenarios.OrderBy(scenario => scenario.Id).ToList();

							_currentQuestionIndex = 0;
							if (_scenarios != null && _scenarios.Count > 0)
							{
								_scenarioIndex = 0;
								Scenario = _scenarios.First();
								NumberOfQuestions = _scenarios.Count();

								// Always update and re-set scenarios, those might have changed
								ScenarioTestsService sts = _testService as ScenarioTestsService;
								sts.TemporaryScenarios = new ReadOnlyCollection<Scenario>(_scenarios);

								TriggerIsReady();

								return true;
							}
							else
							{
								TriggerIsReady();

								return false;
							}
						}).
						Take(1).
						ToTask ().Result;
				}
				else
				{
					_questions = new List<Question>();
					var question = _testService.Next();
					// With no first question the test cannot run, so the view closes and shows an
					// alert.
					if (question == null)
					{
						AlertMessageBeforeClose = SimpleStrings.DoTestViewModelAlertError;
						CloseViewModel();
						return;
					}
					_questions.Add(question);

					// This property is invalid if there are no _questions
					_questionSet = _testService.QuestionSet;
					if (_questionSet == null)
					{
						LogService.SharedLogService.Error("Question set was null when trying to 'DoTest'");
						return;
					}

					NumberOfQuestions = _testService.TotalQuestionCount;
					CurrentQuestionIndex = 0;

					TriggerIsReady();
				}
			}
			catch (Exception)
			{
				// A failed load cannot run the test either, so the view closes with the same alert.
				AlertMessageBeforeClose = SimpleStrings.DoTestViewModelAlertError;
				CloseViewModel();
			}
		}

		private bool _isReady;
		public bool IsReady
		{
			get
			{
				return _isReady;
			}
			set
			{
				SetProperty(ref _isReady, value, "IsReady");
			}
		}

		#endregion

		#region Commands

		private DelegateCommand _quitCommand;
		public DelegateCommand QuitCommand
		{
			get
			{
				if (_quitCommand == null)
				{
					_quitCommand = new DelegateCommand(() => {
						DidQuit = true;

						Close(this);
					});
				}
				return _quitCommand;
			}
		}

		private DelegateCommand _showNextQuestionCommand;
		public DelegateCommand ShowNextQuestionCommand
		{
			get
			{
				if (_showNextQuestionCommand == null)
				{
					_showNextQuestionCommand = new DelegateCommand(GoToNextQuestion);
				}
				return _showNextQuestionCommand;
			}
		}

		private DelegateCommand _showPreviousQuestionCommand;
		public DelegateCommand ShowPreviousQuestionCommand
		{
			get
			{
				if (_showPreviousQuestionCommand == null)
				{
					_showPreviousQuestionCommand = new DelegateCommand(GoToPreviousQuestion);
				}
				return _showPreviousQuestionCommand;
			}
		}

		private DelegateCommand _showNextActionCommand;
		public DelegateCommand ShowNextActionCommand
		{
			get
			{
				if (_showNextActionCommand == null)
				{
					_showNextActionCommand = new DelegateCommand(GoToNextAction);
				}
				return _showNextActionCommand;
			}
		}

		private DelegateCommand _showNextActionAfterAnsweringCommand;
		public DelegateCommand ShowNextActionAfterAnsweringCommand
		{
			get
			{
				if (_showNextActionAfterAnsweringCommand == null)
				{
					_showNextActionAfterAnsweringCommand = new DelegateCommand(GoToNextActionAfterAnswering);
				}
				return _showNextActionAfterAnsweringCommand;
			}
		}

		private DelegateCommand _showPreviousActionCommand;
		public DelegateCommand ShowPreviousActionCommand
		{
			get
			{
				if (_showPreviousActionCommand == null)
				{
					_showPreviousActionCommand = new DelegateCommand(GoToPreviousAction);
				}
				return _showPreviousActionCommand;
			}
		}

		#endregion

		#region Test Timer Logic

		private void StartTimer()
		{
			// Cancel timer
			if (_timer != null)
			{
				_timer.Cancel();
				_timer.Dispose();
				_timer = null;
			}

			// Don't start a new timer when no timer is displayed
			if (!DisplayTimer)
			{
				return; 
			}

			// The countdown restarts from the full per-question time on each call.
			TimeLeft = new TimeSpan(0, 0, (int)_questionSet.TimePerQuestion.Value);

			if (_timer == null)
			{
				// Ticks start after one second and repeat each second. The callback can run off
				// the UI thread, so TimerExpired marshals to the main thread.
				_timer = new Timer(OnTick, null, 1000, 1000);
			}
		}

		private void OnTick(object args)
		{
			TimeLeft = _timeLeft.Subtract(new TimeSpan(0, 0, 1));

			// Stop timer
			if (_timeLeft.TotalSeconds <= 0)
			{
				TimerExpired();
			}
		}

		private TimeSpan TimeLeft
		{
			get
			{
				return _timeLeft;
			}
			set
			{
				SetProperty(ref _timeLeft, value, "TimeLeft");
				// Formats the time as minutes and zero-padded seconds. For example, 75 seconds
				// shows as "1:15".
				Time = String.Format("{0:m\\:ss}", _timeLeft);
			}
		}

		public void StopTimer()
		{
			if (_timer == null)
			{
				return;
			}

			_timer.Dispose();
			_timer = null;
		}

		private void TimerExpired()
		{
			StopTimer();

			InvokeOnMainThread(() => {
				ShowNextQuestionCommand.Execute(null);
			});
		}

		public string Time
		{
			get
			{
				return _time;
			}
			set
			{
				SetProperty(ref _time, value, "Time", "TimeOrInstructions");
			}
		}

		public string TimeOrInstructions
		{
			get
			{
				// If we have a time, display that
				if (DisplayTimer)
				{
					return Time;
				}
				// If we have infinite time, display instructions test
				if (DisplayInstructions)
				{
					return SimpleStrings.Instructions;
				}

				// no time or instructions to display
				return String.Empty;
			}
		}

		public bool DisplayTimeOrInstructionsIcon
		{
			get
			{
				return !String.IsNullOrEmpty(TimeOrInstructions);
			}
		}

		#endregion

		#region Example test state

		private ExampleTestState _exampleTestState;
		public ExampleTestState ExampleTestState
		{
			get
			{
				return _exampleTestState;
			}
			set
			{
				// The switch runs only when the state actually changes, so re-setting the same
				// state does not re-select the answer.
				if (SetProperty(ref _exampleTestState, value,
					"ExampleTestState",
					"ExampleTestMessage",
					"ExampleTestStateIsShowQuestion",
					"ExampleTestStateIsNotShowQuestion"))
				{
					switch (value)
					{
						case ExampleTestState.ShowQuestion:
							break;
						case ExampleTestState.ShowAnswer:
							// Showing the answer, or finishing, marks the correct option on the
							// current question.
							QuestionViewModel.SelectCorrectOptionCommand.Execute(null);
							break;
						case ExampleTestState.Done:
							QuestionViewModel.SelectCorrectOptionCommand.Execute(null);
							break;
						default:
							break;
					}
				}
			}
		}

		private DelegateCommand _exampleTapCommand;
		public DelegateCommand ExampleTapCommand
		{
			get
			{
				if (_exampleTapCommand == null)
				{
					_exampleTapCommand = new DelegateCommand(() => {
						switch (ExampleTestState)
						{
							case ExampleTestState.ShowQuestion:
								if (HasNextQuestion())
								{
									ExampleTestState = ExampleTestState.ShowAnswer;
								}
								else
								{
									ExampleTestState = ExampleTestState.Done;
								}
								break;
							case ExampleTestState.ShowAnswer:
								// Go back to question
								ExampleTestState = ExampleTestState.ShowQuestion;

								// And onto the next question
								if (Category.HasScenarios())
								{
									// Answer the current action with its correct option
									Scenario.Questions [_currentQuestionIndex].SelectedOption = 
										Scenario.Questions [_currentQuestionIndex].CorrectOption();

									ShowNextActionAfterAnsweringCommand.Execute(null);
								}
								else
								{
									ShowNextQuestionCommand.Execute(null);
								}
								break;
							case ExampleTestState.Done:
								Close(this);
								break;
							default:
								break;
						}
					});
				}
				return _exampleTapCommand;
			}
		}

		private DelegateCommand _exampleBackCommand;
		public DelegateCommand ExampleBackCommand
		{
			get
			{
				_exampleBackCommand = _exampleBackCommand ?? new DelegateCommand(() => {
					// Go back to the question
					ExampleTestState = ExampleTestState.ShowQuestion;
					QuestionViewModel.AnswerExplanation = null;
				});

				return _exampleBackCommand;
			}
		}

		private OneTimeCommand _showInstructionsCommand;
		public OneTimeCommand ShowInstructionsCommand
		{
			get
			{
				// Wrapped in a OneTimeCommand so that repeated taps cannot open the instructions
				// more than once.
				_showInstructionsCommand = _showInstructionsCommand ?? new OneTimeCommand(new DelegateCommand(() => {
					if (DisplayInstructions)
					{
						// Show the instructions within the test presentation
						var parameters = new { category = Category, type = Type };
						ShowViewModel<InstructionsViewModel>(parameters, BaseTestViewModel.TestInternalPresentationBundle);
					}
				}));

				return _showInstructionsCommand;
			}
		}

		public string ExampleTestMessage
		{
			get
			{
				switch (ExampleTestState)
				{
					case ExampleTestState.ShowQuestion:
						return SimpleStrings.ExampleTestShowQuestionText;
					case ExampleTestState.ShowAnswer:
						return SimpleStrings.ExampleTestShowAnswerText;
					case ExampleTestState.Done:
						return SimpleStrings.ExampleTestDoneText;
					default:
						break;
				}

				return SimpleStrings.ExampleTestShowQuestionText;
			}
		}

		public bool ShowQuestionImage
		{
			get
			{
				// A visible answer explanation replaces the image with text.
				return HasImages && String.IsNullOrWhiteSpace(QuestionViewModel?.AnswerExplanation);
			}
		}

		public bool ShowQuestionText
		{
			get
			{
				return !ShowQuestionImage;
			}
		}

		public bool ExampleTestStateIsShowQuestion
		{
			get
			{
				return IsExampleTest && ExampleTestState == ExampleTestState.ShowQuestion;
			}
		}

		public bool ExampleTestStateIsNotShowQuestion
		{
			get
			{
				return IsExampleTest && !ExampleTestStateIsShowQuestion;
			}
		}

		#endregion
	}

}
