/*
 * Drives the screens shown before a test: it loads the question set for a category and type, steps
 * through its pre-test HTML screens and decides when the test may start. Init fetches the set
 * through the task cache and publishes its screens. For inductive reasoning it also waits on an
 * image download whose progress feeds Progress, and CanStartTest turns true only if that download
 * succeeds; for other categories it turns true at once. StartTestCommand shows a spinner, waits a
 * second and navigates to DoTestViewModel with the same category and type, while
 * HonestyStatementCommand opens the honesty statement modally with those values.
 */
using DORTALIX.Commands;
using Renledor.Services;
using ObsaVik.ModelTypes;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using System.Reactive.Threading.Tasks;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;

namespace ObsaVik.ViewModels
{
    public class PreTestViewModel : BaseTestViewModel
    {
        private Progress _progress;
        private bool _canStartTest;
        private int? _currentScreenIndex;

        #region ctor

        public PreTestViewModel(ITestCompositeService services) 
            : base(services) { }

        #endregion

        #region Properties

        public string ImagePrefix { get { return "HexagonPretest" + CategoryName; } }

        private bool _showNetworkSpinner;

        private List<PreTestScreen> _preTestScreens = new List<PreTestScreen>();

        #endregion

        #region Commands

        AsyncDelegateCommand _startTestCommand;
        public AsyncDelegateCommand StartTestCommand
        {
            get
            {
                // Built on first read and reused afterwards, so bindings keep the same instance.
                _startTestCommand = _startTestCommand
                    ?? new AsyncDelegateCommand(NavigateToDoTest);

                return _startTestCommand;
            }
        }

        private async Task NavigateToDoTest()
        {
            ShowNetworkSpinner = true;

            // The spinner stays visible through this one-second pause before navigation.
            await Task.Delay(1000);

            // Category and type are passed to DoTestViewModel as navigation parameters.
            var set = new
            {
                category = Category,
                type = Type,
            };

            ShowViewModel<DoTestViewModel>(set, TestInternalPopOnceAndPushPresentationBundle);
        }

        DelegateCommand _honestyStatementCommand;
        public DelegateCommand HonestyStatementCommand
        {
            get
            {
                if (_honestyStatementCommand == null)
                {
                    _honestyStatementCommand
                        = new DelegateCommand(NavigateToModalHonestyStatement);
                }
                return _honestyStatementCommand;
            }
        }

        private void NavigateToModalHonestyStatement()
        {
            var set = new
            {
                category = Category,
                type = Type,
            };

            ShowViewModel<ModalHonestyStatementViewModel>(set, TestInternalModalPresentationBundle);
        }

        #endregion

        public async Task Init(QuestionSetCategory category, QuestionSetType type)
        {
            InitQuestionSet(category, type);

            // The set is requested through the task cache under a key built from category and
            // type.
            var set = await _services.TaskCacheService.Cache(
                () => _services.QuestionService.QuestionSet(category, type).ToTask(),
                TaskCacheServiceKeys.QuestionSet(category, type));

            PreCacheQuestions(set);

            PreTestScreens = set.PreTestScreens;
            // With no pre-test screens there is nothing to show, so the start command runs
            // straight away and Init then carries on below.
            if (PreTestScreens.Count > 0)
            {
                // Clearing the field makes the assignment of 0 below a change from the stored
                // value, so SetProperty raises notifications for CurrentScreenIndex and Html even
                // when the index was already 0.
                _currentScreenIndex = null;
            }
            else
            {
                StartTestCommand.Execute(this);
                _currentScreenIndex = null;
            }
            CurrentScreenIndex = 0;

            // Get Images only for inductive
            if (category == QuestionSetCategory.InductiveReasoning)
            {
                // Each progress report from the image download replaces Progress for the bindings.
                var progressDisposable = _services.QuestionService.ImageProgress.Subscribe(progress => Progress = progress);

                try
                {
                    // The download result is cached with SuccessPredicate, and CanStartTest is set
                    // from whether the download succeeded.
                    var success = await _services.TaskCacheService.Cache(
                        () => _services.QuestionService.UpdateQuestionImagesAsync(set), 
                        TaskCacheServiceKeys.QuestionServiceUpdateQuestionImages(set), 
                        TaskCacheServiceKeys.SuccessPredicate);
                    CanStartTest = success;
                }
                finally
                {
                    // The progress subscription ends once the download finishes, whether it
                    // succeeded, failed or threw.
                    progressDisposable.Dispose();
                }
            }
            else
            {
                // Other categories need no images, so the test may start as soon as the set is
                // loaded.
                CanStartTest = true;
            }
        }

        public List<PreTestScreen> PreTestScreens
        {
            get
            {
                return _preTestScreens;
            }
            set
            {
                SetProperty(ref _preTestScreens, value);
            }
        }

        public string Html
        {
            get
            {
                // Html falls back to an empty string when the list is null or the index is past
                // its end; with two screens, index 1 gives the second screen's Html and index 2
                // gives an empty string.
                if (_preTestScreens != null && _preTestScreens.Count > CurrentScreenIndex)
                {
                    return _preTestScreens[CurrentScreenIndex].Html;
                }
                return string.Empty;
            }
        }

        public Progress Progress
        {
            get { return _progress; }
            set { SetProperty (ref _progress, value); }
        }

        public bool CanStartTest
        {
            get { return _canStartTest; }
            set
            {
                SetProperty(ref _canStartTest, value);
            }
        }

        public bool ShowProgress
        {
            get
            {
                // Only full inductive reasoning tests show download progress.
                return Category == QuestionSetCategory.InductiveReasoning
                    && Type == QuestionSetType.Full;
            }
        }

        public int CurrentScreenIndex
        {
            // An index that was never set reads as 0.
            get { return _currentScreenIndex ?? 0; }
            set
            {
                // Html is passed as a dependent name because it is computed from the index and
                // must refresh with it.
                SetProperty(ref _currentScreenIndex, (int?)value, "CurrentScreenIndex", new[] { "Html" });
            }
        }

        public string InstructionTextKey
        {
            get
            {
                // Unlisted types leave this empty, so the key becomes "TestInstructions" plus
                // CategoryName; Practice gives "TestInstructionsPractice" plus CategoryName.
                string type = string.Empty;
                switch (Type)
                {
                    case QuestionSetType.Example:
                        type = "Example";
                        break;
                    case QuestionSetType.Full:
                        type = "Full";
                        break;
                    case QuestionSetType.Practice:
                        type = "Practice";
                        break;
                    default:
                        break;
                }
                return "TestInstructions" + type + CategoryName;
            }
        }

        public bool ShowNetworkSpinner
        {
            get { return _showNetworkSpinner; }
            set
            {
                SetProperty(ref _showNetworkSpinner, value);
            }
        }
    }
}
