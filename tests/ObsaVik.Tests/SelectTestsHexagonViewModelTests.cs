/*
 * Checks the test hexagon screen: which category images carry the Done mark, the overall progress
 * derived from finished full tests and the user's interruption count, and the navigation a
 * category tap starts. ViewModel builds the screen over a composite service with three fakes. The
 * question service offers the given sets grouped by category database name, the cache runs each
 * delegate directly, and the current user has the given interruption count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Renledor.Services;
using Xunit;

namespace ObsaVik.Tests
{
    public class SelectTestsHexagonViewModelTests
    {
        readonly RecordingDispatcher _dispatcher = RecordingDispatcher.Register();

        /// <summary>
        /// A scored set has one score at the 60th percentile; otherwise its score list is empty.
        /// </summary>
        static QuestionSet Set(QuestionSetCategory category, QuestionSetType type, bool scored) => new QuestionSet
        {
            Category = category,
            Type = type,
            Scores = scored ? new List<Score> { new Score { Percentile = 60 } } : new List<Score>()
        };

        static SelectTestsHexagonViewModel ViewModel(int interruptions, params QuestionSet[] sets)
        {
            IQuestionService questions; ITaskCacheService cache; IUserService users; ITestCompositeService services;
            Fake<IQuestionService>.Create(out questions)
                .On("UpdateQuestionSetsAsync", a => Task.FromResult(true))
                .On("HasQuestionSets", a => Observable.Return(sets.Length > 0))
                .On("QuestionSets", a => Observable.Return<IDictionary<string, List<QuestionSet>>>(
                    sets.GroupBy(s => s.Category.ToDatabaseName()).ToDictionary(g => g.Key, g => g.ToList())));
            // Runs the cached delegate immediately and returns its result, so loads complete
            // inline.
            Fake<ITaskCacheService>.Create(out cache).On("Cache", a => ((Delegate)a[0]).DynamicInvoke());
            Fake<IUserService>.Create(out users).On("get_CurrentUser", a => new User { InterruptionCount = interruptions });
            Fake<ITestCompositeService>.Create(out services)
                .On("get_QuestionService", a => questions).On("get_TaskCacheService", a => cache).On("get_UserService", a => users);
            return new SelectTestsHexagonViewModel(services);
        }

        [Fact]
        public async Task ACategoryIsTickedOnceItsFullTestHasScores()
        {
            var vm = ViewModel(0,
                Set(QuestionSetCategory.Verbal, QuestionSetType.Full, true),
                Set(QuestionSetCategory.Numerical, QuestionSetType.Full, false),
                Set(QuestionSetCategory.Personality, QuestionSetType.Practice, true));

            await vm.UpdateHexagonStatesAsync();

            // Only Verbal is marked Done. Numerical's full test has no scores, and Personality's
            // scores come from a practice set.
            Assert.Equal(new[] { "HexagonSituationalJudgement", "HexagonVerbalDone", "HexagonPersonality", "HexagonInductiveReasoning",
                "HexagonCriticalThinking", "HexagonNumerical" }, vm.ImageNames);
            // The image list is indexed by category value minus one.
            Assert.Contains("Done", vm.ImageNames[(int)QuestionSetCategory.Verbal - 1]);
            // One finished category out of six gives InProgress.
            Assert.Equal(TestProgress.InProgress, vm.TestProgress);
            Assert.False(vm.ShowNetworkSpinner);
        }

        [Theory]
        [InlineData(0, 0, TestProgress.Start)]
        [InlineData(0, 6, TestProgress.Completed)]
        [InlineData(2, 1, TestProgress.Locked)]
        public async Task ProgressFollowsTheFinishedTestsUnlessLocked(int interruptions, int finished, TestProgress progress)
        {
            // Skip(1) leaves out the first category value, so the given number of the following
            // categories each get a scored full set.
            var categories = Enum.GetValues(typeof(QuestionSetCategory)).Cast<QuestionSetCategory>().Skip(1).Take(finished);
            var vm = ViewModel(interruptions, categories.Select(c => Set(c, QuestionSetType.Full, true)).ToArray());

            await vm.UpdateHexagonStatesAsync();

            Assert.Equal(progress, vm.TestProgress);
            // With two interruptions the screen locks even though one test is finished, and a
            // locked screen refuses DoTestCommand.
            Assert.Equal(progress == TestProgress.Locked, vm.Locked);
            Assert.Equal(!vm.Locked, vm.DoTestCommand.CanExecute(QuestionSetCategory.Verbal));
        }

        [Fact]
        public void ATestOpensItsSelectionScreenInANewModalStack()
        {
            // No states are loaded first; the tap alone sends the request.
            ViewModel(0).DoTestCommand.Execute(QuestionSetCategory.Numerical);

            var request = Assert.Single(_dispatcher.Requests);
            Assert.Equal(typeof(SelectTestViewModel), request.ViewModelType);
            Assert.Equal("Numerical", request.ParameterValues["category"]);
            Assert.Equal("testInternalModal", request.PresentationValues["navigationMode"]);
        }
    }
}
