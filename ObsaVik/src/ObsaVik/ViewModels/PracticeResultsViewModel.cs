using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using DORTALIX.Commands;
using ObsaVik.ModelTypes;
using ObsaVik.Services;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// Practice results, worked out on the device from the practice test just taken: one tick or
    /// cross per question, or per action of each scenario for situational judgement.
    /// </summary>
    public class PracticeResultsViewModel : BaseResultsViewModel
    {
        /// <summary>
        /// The site the page names for desktop practice tests.
        /// </summary>
        const string WebTestUrl = "http://practice.testprep.example";

        IOpenUrlService _openUrlService;
        IList<bool> _results;
        IReadOnlyList<ReadOnlyCollection<bool>> _scenarioResults;
        DelegateCommand _goToWebTestCommand;

        public PracticeResultsViewModel(ITestCompositeService services, IOpenUrlService openUrlService) : base(services)
        {
            _openUrlService = openUrlService;
        }

        public override async Task Init(QuestionSetCategory category, QuestionSetType type, bool direct)
        {
            await base.Init(category, type, direct);

            var testsService = TestsServiceFactory.Current;
            if (IsSituationalJudgement)
                ScenarioResults = testsService.PracticeScenarioResults;
            else
                Results = testsService.PracticeResults.ToList();
        }

        public IList<bool> Results
        {
            get { return _results; }
            set { SetProperty(ref _results, value, nameof(Results), nameof(TextResultString)); }
        }

        public IReadOnlyList<ReadOnlyCollection<bool>> ScenarioResults
        {
            get { return _scenarioResults; }
            set { SetProperty(ref _scenarioResults, value, nameof(ScenarioResults), nameof(TextResultString)); }
        }

        /// <summary>
        /// Right answers over all answers, e.g. "3/5 - All done!".
        /// </summary>
        public string TextResultString
        {
            get
            {
                var all = (IEnumerable<bool>)_results ?? _scenarioResults?.SelectMany(x => x) ?? Enumerable.Empty<bool>();
                return string.Format(SimpleStrings.AllDoneCount, all.Count(x => x), all.Count());
            }
        }

        public DelegateCommand GoToWebTestCommand
        {
            get { return _goToWebTestCommand ?? (_goToWebTestCommand = new DelegateCommand(() => _openUrlService.OpenUrl(WebTestUrl))); }
        }
    }
}
