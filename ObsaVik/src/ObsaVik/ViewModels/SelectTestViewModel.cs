/*
 * View model for the screen where the user picks the example, practice or full test of one
 * question set category. Init stores the category and type, updates the boot state, creates the
 * fetch cancellation source and loads the category's question sets into three slots; an empty slot
 * turns its Hide flag on. Each command runs FetchQuestionsAndNavigateToTest, which locks the
 * buttons, loads the set through the task cache and opens results, a pre-test screen or the test
 * itself. Download failures reach ErrorHandleFailedDownload. Init must run before any command,
 * because navigation and error handling both use FetchCancellationTokenSource.
 */
using System;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;

using DORTALIX.Commands;
using MvvmCross.Core.ViewModels;

using Renledor.Services;
using ObsaVik.Extensions;
using ObsaVik.ModelTypes;
using VelriLio;

namespace ObsaVik.ViewModels
{
	public class SelectTestViewModel : BaseTestViewModel
	{
        private DelegateCommand _exampleTextCommand;
        private DelegateCommand _practiceTestCommand;
        private DelegateCommand _fullTestCommand;
        private bool _showNetworkSpinner;
		    private SpecificTestViewModel _exampleTest;
		    private SpecificTestViewModel _practiceTest;
		    private SpecificTestViewModel _fullTest;
    		/// <summary>
    		/// Starts true so the buttons work on first display. It is cleared when a fetch begins,
    		/// and within this class only ErrorHandleFailedDownload sets it back to true.
    		/// </summary>
    		private bool _enableSelectTestButtons = true;

        public SelectTestViewModel(ITestCompositeService services)
            : base(services)
        {
        }

        /// <summary>
        /// Stays null until Init creates it. NavigateToTest cancels it, and
        /// ErrorHandleFailedDownload checks it so that a failure reported after navigation has
        /// started shows no alert.
        /// </summary>
        public CancellationTokenSource FetchCancellationTokenSource { get; private set; }

        /// <summary>
        /// Built by plain concatenation, so a CategoryName of "Verbal" gives
        /// "HexagonSelectTestVerbal".
        /// </summary>
        public string ImagePrefix { get { return "HexagonSelectTest" + CategoryName; } }
        public string CategorySelectTextKey
        {
            get 
            {
                var categoryName = CategoryName;

                // A null or empty name falls back to the fixed key; otherwise "Verbal" becomes
                // "VerbalSelectText".
                if (string.IsNullOrEmpty(categoryName))
                    return "MissingText";

                return categoryName + "SelectText";
            }
        }

        /// <summary>
        /// The set's own PreTestScreens decide the route. With none, DoTestViewModel opens with the
        /// modal bundle; otherwise PreTestViewModel opens with the non-modal bundle. Both get an
        /// anonymous object holding the category and the set's type. A type outside the three
        /// listed cases matches nothing, and no screen is shown.
        /// </summary>
        private void NavigateToTest(QuestionSet set) {
            var testType = set.Type;
            var preTestScreens = set.PreTestScreens;
            var parameters = new { category = this.Category, type = testType };

            // Cancelling before the screen opens marks this fetch as finished, so later error
            // callbacks for it return quietly.
            FetchCancellationTokenSource.Cancel();

            if (preTestScreens.Count <= 0) {
                switch (testType) {
                    case QuestionSetType.Full:      ShowViewModel<DoTestViewModel>(parameters, TestInternalModalPresentationBundle);  break;
                    case QuestionSetType.Practice:  ShowViewModel<DoTestViewModel>(parameters, TestInternalModalPresentationBundle);  break;
                    case QuestionSetType.Example:   ShowViewModel<DoTestViewModel>(parameters, TestInternalModalPresentationBundle);  break;
                }
            } else {
                switch (testType) {
                    case QuestionSetType.Full:      ShowViewModel<PreTestViewModel>(parameters, TestInternalPresentationBundle);  break;
                    case QuestionSetType.Practice:  ShowViewModel<PreTestViewModel>(parameters, TestInternalPresentationBundle);  break;
                    case QuestionSetType.Example:   ShowViewModel<PreTestViewModel>(parameters, TestInternalPresentationBundle);  break;
                }
            }
        }

        /// <summary>
        /// After cancellation it only hides the spinner, with no alert, no logging and no change to
        /// the button flag. Otherwise it shows the generic download alert, unlocks the buttons and
        /// logs the failure, with the exception text when one is given.
        /// </summary>
        private void ErrorHandleFailedDownload(QuestionSetType type, Exception ex = null)
        {
            if (FetchCancellationTokenSource.IsCancellationRequested)
            {
                ShowNetworkSpinner = false;
                return;
            }

            _services.UserFeedbackService.ShowAlert(new UserFeedbackDetails {
                Message = SimpleStrings.DownloadQuestionsUnknownErrorKey, 
                Ok = SimpleStrings.ErrorAlertDismissButtonText });
            
            EnableSelectTestButtons = true;

            if (ex == null)
                LogService.SharedLogService.Error($"Failed to download questions for category {Category} and type {type}");
            else
                LogService.SharedLogService.Error($"Downloading questions for category {Category} and type {type} raised exception {ex}");
        }

        /// <summary>
        /// The EnableSelectTestButtons check also blocks re-entry: a second tap during a fetch
        /// returns at once, because the flag is already false.
        /// </summary>
        async Task FetchQuestionsAndNavigateToTest(QuestionSetType type)
        {
            if (EnableSelectTestButtons)
            {
                EnableSelectTestButtons = false;
                var id = TaskCacheServiceKeys.QuestionSet(Category, type);
                // The set comes through the task cache, so a repeat visit can reuse an earlier
                // download of the same category and type. A failed download is reported like the
                // ones below.
                QuestionSet set;
                try {
                    set = await _services.TaskCacheService.Cache(() => _services.QuestionService.QuestionSet(Category, type).ToTask(), id, false);
                } catch (Exception ex) {
                    ErrorHandleFailedDownload (type, ex);
                    return;
                }
                // A full test that already has scores opens the results instead of downloading
                // anything more.
                if (type == QuestionSetType.Full && set.Scores != null && set.Scores.Count > 0) {
                    GoToResults(true);
                } else {
                    PreCacheQuestions(set);
                    var questionService = _services.QuestionService;

                    // Take(1) processes only the first set the service emits. The async SelectMany
                    // then runs the updates in order, and its Boolean result goes to the
                    // subscriber.
                    questionService
                        .QuestionSet(Category, type)
                        .Take(1)
                        .SelectMany(async questionSet =>
                        {
                            // The spinner appears only once the updates begin, not while the
                            // cached set is loading above.
                            ShowNetworkSpinner = true;
                            var hasUpdateQuestions = await questionService.UpdateQuestionsAsync(questionSet);

                            // Each flag starts as true, so a category without scenarios or images
                            // is not blocked by a step it skips.
                            var hasUpdatedScenarios = true;
                            if (ObsaVik.ModelTypes.QuestionSetStringExtensions.HasScenarios(Category))
                                hasUpdatedScenarios = await questionService.UpdateScenariosAsync();

                            var hasUpdatedImages = true;
                            if (Category.HasImages())
                            {
                                // For a full test, the image download is started through the cache
                                // and not awaited, so navigation goes ahead and hasUpdatedImages
                                // stays true. Other types wait for the cached download, and its
                                // result counts.
                                if (questionSet.Type == QuestionSetType.Full)
                                {
                                    _services.TaskCacheService.Cache(() => _services.QuestionService.UpdateQuestionImagesAsync(set),
                                                                     TaskCacheServiceKeys.QuestionServiceUpdateQuestionImages(set),
                                                                     TaskCacheServiceKeys.SuccessPredicate, false).Forget();
                                }
                                else
                                {
                                    hasUpdatedImages = await _services.TaskCacheService.Cache(() => _services.QuestionService.UpdateQuestionImagesAsync(set),
                                                                                        TaskCacheServiceKeys.QuestionServiceUpdateQuestionImages(set),
                                                                                        TaskCacheServiceKeys.SuccessPredicate, false);
                                }
                            }
                                
                            // Navigation needs all three to succeed; a single false goes to the
                            // error path without an exception.
                            return hasUpdateQuestions && hasUpdatedScenarios && hasUpdatedImages;
                        })
                        .Subscribe(
                            hasDownloadedStuff => {
                                // The spinner is hidden after either branch, and also in the error
                                // callback below.
                                if (hasDownloadedStuff) {
                                    NavigateToTest(set);
                                } else {
                                    ErrorHandleFailedDownload (type);
                                }
                                ShowNetworkSpinner = false;
                            },
                            ex =>
                            {
                                ErrorHandleFailedDownload (type, ex);
                                ShowNetworkSpinner = false;
                            },
                            () => {}
                        );
                }
            }
        }

        public DelegateCommand ExampleTestCommand
        {
            get {
                // Created once on first access and reused. Each command's can-execute check reads
                // EnableSelectTestButtons, and the Task returned by the fetch is discarded.
                return _exampleTextCommand ?? (_exampleTextCommand = new DelegateCommand(
                    () => FetchQuestionsAndNavigateToTest(QuestionSetType.Example),
                    () => EnableSelectTestButtons));
            }
        }

        public DelegateCommand PracticeTestCommand
        {
            get {
                return _practiceTestCommand ?? (_practiceTestCommand = new DelegateCommand(
                    () => FetchQuestionsAndNavigateToTest(QuestionSetType.Practice),
                    () => EnableSelectTestButtons));
            }
        }

        public DelegateCommand FullTestCommand{
            get {
                return _fullTestCommand ?? (_fullTestCommand = new DelegateCommand(
                    () => FetchQuestionsAndNavigateToTest(QuestionSetType.Full),
                    () => EnableSelectTestButtons));
            }
        }

        public bool ShowNetworkSpinner
        {
            get { return _showNetworkSpinner; }
            set { SetProperty(ref _showNetworkSpinner, value); }
        }

        public bool EnableSelectTestButtons
        {
            get { return _enableSelectTestButtons; }
            set { SetProperty(ref _enableSelectTestButtons, value); }
        }

        public void CheckInterruptionStatus()
        {
            // Same test that UpdateQuestionSets makes: any positive interruption count sets
            // Interrupted.
            Interrupted = _services.UserService.CurrentUser.InterruptionCount > 0;
        }

        /// <summary>
        /// InitQuestionSet runs first because the loading below reads Category. The token source is
        /// created before the await, so it exists even while the sets are still loading.
        /// </summary>
        public async Task Init(QuestionSetCategory category, QuestionSetType type)
        {
            InitQuestionSet (category, type);
            UserDefaults.SharedUserDefaults.UpdateBootState (BootState.ShowTestHexagon, true);
            FetchCancellationTokenSource = new CancellationTokenSource();
            await UpdateQuestionSets ();
		    }

        /// <summary>
        /// Interrupted is set before the try, so it is updated even when loading fails.
        /// </summary>
        public async Task UpdateQuestionSets()
        {
			      Interrupted = _services.UserService.CurrentUser.InterruptionCount > 0;
			      try {
                var questionSets = await _services.QuestionService.QuestionSets(Category).ToTask();

				        // Only the first set of each type is kept, wrapped in a
				        // SpecificTestViewModel. A type with no set leaves its slot null, which
				        // makes the matching Hide property true.
				        ExampleTest = questionSets
				          .Where(x => x.Type == QuestionSetType.Example)
				          .Select(x => new SpecificTestViewModel(x))
				          .FirstOrDefault();

				        PracticeTest = questionSets
				          .Where(x => x.Type == QuestionSetType.Practice)
				          .Select(x => new SpecificTestViewModel(x))
				          .FirstOrDefault();

				        FullTest = questionSets
				          .Where(x => x.Type == QuestionSetType.Full)
				          .Select(x => new SpecificTestViewModel(x))
				          .FirstOrDefault();
			      } catch (DocumentNotFoundException) {}
        }

		public SpecificTestViewModel ExampleTest
	    {
	        get { return _exampleTest; }
	        // HideExampleTest has no field; it is derived from this slot, and its name is passed
	        // to SetProperty together with ExampleTest.
	        set { SetProperty (ref _exampleTest, value, "ExampleTest", "HideExampleTest"); }
	    }

	    public bool HideExampleTest { get { return ExampleTest == null; } }

	    public SpecificTestViewModel PracticeTest
	    {
	        get { return _practiceTest; }
	        set { SetProperty (ref _practiceTest, value, "PracticeTest", "HidePracticeTest"); }
	    }

	    public bool HidePracticeTest { get { return PracticeTest == null; } }

	    public SpecificTestViewModel FullTest
	    {
	        get { return _fullTest; }
	        set { SetProperty (ref _fullTest, value, "FullTest", "HideFullTest"); }
	    }

	    public bool HideFullTest { get { return FullTest == null; } }

	    /// <summary>
	    /// Maps each of six categories to its interrupt image, and returns an empty string for any
	    /// other category.
	    /// </summary>
	    public string LockImageName
		{
			get {
				var category = Category;

				if (category == ObsaVik.ModelTypes.QuestionSetCategory.CriticalThinking)
	            	return "HexagonPretestCriticalThinkingInterrupt.png";

	        	if (category == ObsaVik.ModelTypes.QuestionSetCategory.InductiveReasoning)
	            	return "HexagonPretestInductiveReasoningInterrupt.png";

	        	if (category == ObsaVik.ModelTypes.QuestionSetCategory.Numerical)
	            	return "HexagonPretestNumericalInterrupt.png";

	        	if (category == ObsaVik.ModelTypes.QuestionSetCategory.Personality)
	            	return "HexagonPretestPersonalityInterrupt.png";

	        	if (category == ObsaVik.ModelTypes.QuestionSetCategory.SituationalJudgement)
	            	return "HexagonPretestSituationalJudgementInterrupt.png";

	        	if (category == ObsaVik.ModelTypes.QuestionSetCategory.Verbal)
	            	return "HexagonPretestVerbalInterrupt.png";

        		return "";
			}
		}
	}

	/// <summary>
	/// Read-only view of one QuestionSet that turns missing numbers into zero.
	/// </summary>
	public class SpecificTestViewModel
	{
		public SpecificTestViewModel(ObsaVik.ModelTypes.QuestionSet questionSet)
		{
			QuestionSet = questionSet;
		}
		public ObsaVik.ModelTypes.QuestionSet QuestionSet { get; private set; }

		public string TestId { get { return QuestionSet.TestId; } }
		public double TimePerQuestion { get { return QuestionSet.TimePerQuestion ?? 0.0f; } }
		public int QuestionsPerTest { get { return QuestionSet.QuestionsPerTest ?? 0; } }
		/// <summary>
		/// Derived from the two defaulted values, so 1.5 per question across 20 questions gives
		/// 30.0, and a missing value on either side gives 0.
		/// </summary>
		public double TimePerTest { get { return TimePerQuestion * QuestionsPerTest; } }
	}
}
