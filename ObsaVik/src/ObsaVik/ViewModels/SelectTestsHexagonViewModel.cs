using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// The tests tab: six hexagons, one per category, ticked once the full test of that category
    /// has scores, and the overall progress shown in the heading.
    /// </summary>
    public class SelectTestsHexagonViewModel : DortalixViewModel, IHasBottomBarViewModel
    {
        /// <summary>
        /// The categories in enum order so category c has its image at (int)c - 1.
        /// </summary>
        static readonly QuestionSetCategory[] s_categories = Enum.GetValues(typeof(QuestionSetCategory))
            .Cast<QuestionSetCategory>().Where(c => c != QuestionSetCategory.None).ToArray();

        /// <summary>
        /// A test opens in its own modal stack, which its screens push onto and which closes back
        /// to this tab.
        /// </summary>
        static MvxBundle s_testModalBundle = new MvxBundle(new Dictionary<string, string> {
            { ViewModelConstants.NavigationModeKey, ViewModelConstants.NavigationModeTestInternalModal }
        });

        ITestCompositeService _services;
        IList<string> _imageNames = ImageNamesFor(new Dictionary<QuestionSetCategory, QuestionSet>());
        TestProgress _testProgress;
        bool _locked;
        bool _showNetworkSpinner;
        DelegateCommand<QuestionSetCategory> _doTestCommand;
        BottomBarViewModel _bottomBarViewModel;

        public SelectTestsHexagonViewModel(ITestCompositeService services)
        {
            _services = services;
        }

        public BottomBarViewModel BottomBarViewModel
        {
            get { return _bottomBarViewModel ?? (_bottomBarViewModel = new BottomBarViewModel { CurrentPage = BottomBarPage.Tests }); }
        }

        /// <summary>
        /// e.g. "HexagonVerbal", or "HexagonVerbalDone" once the Verbal test has scores.
        /// </summary>
        public IList<string> ImageNames
        {
            get { return _imageNames; }
            set { SetProperty(ref _imageNames, value); }
        }

        public TestProgress TestProgress
        {
            get { return _testProgress; }
            set { SetProperty(ref _testProgress, value); }
        }

        public bool Locked
        {
            get { return _locked; }
            set { SetProperty(ref _locked, value); }
        }

        public bool ShowNetworkSpinner
        {
            get { return _showNetworkSpinner; }
            set { SetProperty(ref _showNetworkSpinner, value); }
        }

        public DelegateCommand<QuestionSetCategory> DoTestCommand
        {
            get
            {
                return _doTestCommand ?? (_doTestCommand = new DelegateCommand<QuestionSetCategory>(
                    category => ShowViewModel<SelectTestViewModel>(new { category, type = QuestionSetType.None }, s_testModalBundle),
                    category => !Locked));
            }
        }

        /// <summary>
        /// Refreshes the question sets (with this user's scores) from the server, then ticks the
        /// finished categories. Locked comes first, since the page reads it when the images change.
        /// </summary>
        public async Task UpdateHexagonStatesAsync()
        {
            ShowNetworkSpinner = true;

            await _services.TaskCacheService.Cache(_services.QuestionService.UpdateQuestionSetsAsync,
                TaskCacheServiceKeys.QuestionServiceUpdateQuestionSets, TaskCacheServiceKeys.SuccessPredicate);

            var done = await FinishedFullSetsAsync(_services.QuestionService);

            Locked = _services.UserService.CurrentUser.IsLocked();
            ImageNames = ImageNamesFor(done);
            if (Locked)
                TestProgress = TestProgress.Locked;
            else if (done.Count == s_categories.Length)
                TestProgress = TestProgress.Completed;
            else if (done.Count > 0)
                TestProgress = TestProgress.InProgress;
            else
                TestProgress = TestProgress.Start;
            DoTestCommand.RaiseCanExecuteChanged();

            ShowNetworkSpinner = false;
        }

        /// <summary>
        /// The full set of each category whose full test has scores; none before the sets are stored.
        /// </summary>
        internal static async Task<Dictionary<QuestionSetCategory, QuestionSet>> FinishedFullSetsAsync(IQuestionService questionService)
        {
            var finished = new Dictionary<QuestionSetCategory, QuestionSet>();
            if (!await questionService.HasQuestionSets().Take(1).ToTask())
                return finished;

            var questionSets = await questionService.QuestionSets().Take(1).ToTask();
            foreach (var category in s_categories)
            {
                List<QuestionSet> sets;
                var full = questionSets.TryGetValue(category.ToDatabaseName(), out sets)
                    ? sets.FirstOrDefault(x => x.Type == QuestionSetType.Full && x.Scores != null && x.Scores.Count > 0) : null;
                if (full != null)
                    finished.Add(category, full);
            }
            return finished;
        }

        static IList<string> ImageNamesFor(IDictionary<QuestionSetCategory, QuestionSet> done)
        {
            return s_categories.Select(c => "Hexagon" + c.ToUserInterfaceName() + (done.ContainsKey(c) ? "Done" : string.Empty)).ToList();
        }
    }
}
