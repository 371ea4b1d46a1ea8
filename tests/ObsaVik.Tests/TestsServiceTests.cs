/*
 * Exercises the test engines and the screens that drive them. It covers the factory's choice of
 * adaptive, sequential or scenario service, the Rasch ability estimate, filtering to questions
 * whose image is held, and interruption uploads. It also checks how DoTestViewModel and
 * SelectTestViewModel close or report errors when loading fails. The constructor registers fakes
 * for the cache, user, feedback and question services, plus a lazily built TestCompositeService.
 * Offer sets what the fake question service returns, with three questions per test and a norm mean
 * of zero. Serve then builds a service for a category and type through TestsServiceFactory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using ObsaVik.ModelTypes;
using ObsaVik.Services;
using ObsaVik.TestsService;
using ObsaVik.ViewModels;
using Renledor.Services;
using Xunit;

namespace ObsaVik.Tests
{
    public class TestsServiceTests
    {
        readonly RecordingDispatcher _dispatcher = RecordingDispatcher.Register();
        readonly Fake<IQuestionService> _questions;
        readonly IQuestionService _questionService;
        readonly Fake<ITaskCacheService> _cache;
        readonly Fake<IUserFeedbackService> _feedback;

        public TestsServiceTests()
        {
            ITaskCacheService cache; IUserService users; IUserFeedbackService feedback;
            // The cache fake runs each delegate at once and hands back its result, so cached loads
            // run inline.
            _cache = Fake<ITaskCacheService>.Create(out cache).On("Cache", a => ((Delegate)a[0]).DynamicInvoke());
            Fake<IUserService>.Create(out users).On("get_CurrentUser", a => new User());
            _feedback = Fake<IUserFeedbackService>.Create(out feedback);
            _questions = Fake<IQuestionService>.Create(out _questionService);
            Mvx.RegisterSingleton(cache);
            Mvx.RegisterSingleton(users);
            Mvx.RegisterSingleton(feedback);
            Mvx.RegisterSingleton(_questionService);
            Mvx.LazyConstructAndRegisterSingleton<ITestCompositeService, TestCompositeService>();
        }

        /// <summary>The second option is the right one (and, for scenario actions, the best).</summary>
        static Question Q(string id, double difficulty = 0) => new Question
        {
            Id = id,
            Difficulty = difficulty,
            Options = new List<Question.Option> { new Question.Option { Index = -1 }, new Question.Option { Index = 2 }, new Question.Option { Index = -1 } }
        };

        void Offer(QuestionSetCategory category, QuestionSetType type, params Question[] questions)
        {
            var set = new QuestionSet { Category = category, Type = type, NormGroupMean = 0, QuestionsPerTest = 3 };
            // Both handlers return the same set and questions on every call. Tests that need other
            // behaviour register a new handler for the same name afterwards.
            _questions.On("QuestionSet", a => Observable.Return(set)).On("Questions", a => Observable.Return<IEnumerable<Question>>(questions));
        }

        ITestsService Serve(QuestionSetCategory category, QuestionSetType type, params Question[] questions)
        {
            Offer(category, type, questions);
            return TestsServiceFactory.TestsService(new StatisticsService(), _questionService, category, type);
        }

        [Fact]
        public void AdaptiveTestStartsBelowTheNormMeanThenFollowsTheAnswers()
        {
            var service = Serve(QuestionSetCategory.Verbal, QuestionSetType.Full, Q("a", -0.3), Q("b", 0.3), Q("c", 1.0), Q("d", -1.0), Q("e", -0.6));
            // Verbal full tests are adaptive and stop at the set's three questions per test,
            // although five are offered.
            Assert.IsType<AdaptiveTestsService>(service);
            Assert.Equal(3, service.TotalQuestionCount);

            var first = service.Next();
            // Option 1 has Index 2 and is the right answer; option 0 has Index -1 and is wrong.
            first.SelectedOption = 1;
            var second = service.Next();
            second.SelectedOption = 0;
            var third = service.Next();

            // Right at -0.3 gives 0.1, nearest b; then one right of two gives a Rasch estimate of 0, target -0.7.
            Assert.Equal(new[] { "a", "b", "e" }, new[] { first.Id, second.Id, third.Id });
            Assert.Null(service.Next());
            // The third question was served but never answered, so it counts as wrong.
            Assert.Equal(new[] { true, false, false }, service.PracticeResults);
        }

        [Fact]
        public void AllWrongAnswersStillGiveAFiniteAbility()
        {
            var service = Serve(QuestionSetCategory.Numerical, QuestionSetType.Full, Q("a", -0.3), Q("e", -0.6));

            service.Next().SelectedOption = 0;
            service.Next().SelectedOption = 2;

            // Counted as one right answer of two: ln(1/1) = 0, so the estimate is the mean difficulty.
            Assert.Equal(-0.45, service.RaschAbilityEstimate, 6);
        }

        [Theory]
        [InlineData(10, 15, 0.6931)]
        [InlineData(5, 5, 1.6094)]
        public void RaschEstimateIsTheLogOddsOfRightToWrong(int right, int asked, double expected)
        {
            // 10 right of 15 gives ln(10/5) = 0.6931. 5 right of 5 has no wrong answers yet gives
            // ln(5/1) = 1.6094, so a wrong count of zero is treated as one, matching the all-wrong
            // case above.
            Assert.Equal(expected, new StatisticsService().RaschAbilityEstimate(0, 0, right, asked), 4);
        }

        [Theory]
        [InlineData(2)]
        [InlineData(0)]
        public void AnImageTestAsksOnlyTheQuestionsWhoseImageIsHeld(int held)
        {
            var questions = new[] { Q("a", -0.3), Q("b", 0.3), Q("c", 1.0) };
            foreach (var question in questions.Take(held))
                question.ImageData = new byte[1];
            var service = Serve(QuestionSetCategory.InductiveReasoning, QuestionSetType.Full, questions);

            // held 2 gives two questions and DoQuestionsExist true; held 0 gives none and false.
            Assert.Equal((held, held > 0), (service.TotalQuestionCount, ((AbstractTestsService)service).DoQuestionsExist));
            // Calling Next past the end must not add null entries to AnsweredQuestions.
            for (var i = 0; i < 3; i++)
                service.Next();
            Assert.DoesNotContain(null, service.AnsweredQuestions);
        }

        [Fact]
        public async Task AnInterruptionDuringAnUploadLeavesNoNegativePendingCount()
        {
            var post = new TaskCompletionSource<bool>();
            var pending = new List<int>();
            ILocalDataService storage; IUserRestService rest;
            // Records every value saved under PendingInterruption, in order.
            Fake<ILocalDataService>.Create(out storage).On("SaveAsync", a =>
            {
                if ((string)a[0] == "PendingInterruption") pending.Add((int)a[1]);
                return Task.FromResult(true);
            });
            // The upload stays pending until post is completed below.
            var uploads = Fake<IUserRestService>.Create(out rest).On("PostInterruptionCountAsync", a => post.Task);
            var users = new UserService(storage, rest, null);

            await users.InterruptAsync();
            await users.InterruptAsync();
            // The second interruption starts no second upload while the first is still running.
            Assert.Single(uploads.Calls);
            post.SetResult(true);
            // Polls for up to about two seconds until the last pending count written is zero.
            for (var i = 0; i < 100 && pending.Last() != 0; i++)
                await Task.Delay(20);

            // The count rises 1, 2 with the two interruptions, then falls 1, 0 once the single
            // upload succeeds, never going below zero.
            Assert.Equal(new[] { 1, 2, 1, 0 }, pending);
        }

        [Fact]
        public void SequentialTestServesQuestionsInIdOrder()
        {
            // Personality practice tests are sequential.
            var service = Serve(QuestionSetCategory.Personality, QuestionSetType.Practice, Q("1.10"), Q("1.2"), Q("1.4.b"), Q("1.4"), Q("1.4.a"));
            Assert.IsType<SequentialTestsService>(service);

            var served = Enumerable.Range(0, 6).Select(i => service.Next()?.Id).ToList();

            // Ids are ordered part by part, with numeric parts compared as numbers, so 1.10 comes
            // after 1.4.b and 1.4.a follows its parent 1.4. A sixth Next returns null.
            Assert.Equal(new[] { "1.2", "1.4", "1.4.a", "1.4.b", "1.10", null }, served);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ATestWithoutQuestionsOrWhoseLoadFailsClosesWithAnError(bool loadFails)
        {
            Offer(QuestionSetCategory.Personality, QuestionSetType.Full);
            if (loadFails)
                _questions.On("Questions", a => Observable.Throw<IEnumerable<Question>>(new HttpRequestException("Network is unreachable")));
            var vm = Mvx.IocConstruct<DoTestViewModel>();

            vm.Init(QuestionSetCategory.Personality, QuestionSetType.Full);

            // With an empty list, the service built by Init exists but reports that it has no
            // questions.
            if (!loadFails)
                Assert.False(((AbstractTestsService)TestsServiceFactory.Current).DoQuestionsExist);
            // Either case sets the error alert and sends one close hint for this view model.
            Assert.Equal(SimpleStrings.DoTestViewModelAlertError, vm.AlertMessageBeforeClose);
            Assert.Same(vm, Assert.IsType<MvxClosePresentationHint>(Assert.Single(_dispatcher.Hints)).ViewModelToClose);
        }

        [Fact]
        public void PracticeScenarioResultsAreKeptOnTheRunningTest()
        {
            var scenarios = new List<Scenario>
            {
                new Scenario { Id = 1, Questions = new List<Question> { Q("1.1"), Q("1.2") } },
                new Scenario { Id = 2, Questions = new List<Question> { Q("2.1") } }
            };
            Offer(QuestionSetCategory.SituationalJudgement, QuestionSetType.Practice, scenarios.SelectMany(s => s.Questions).ToArray());
            _questions.On("Scenarios", a => Observable.Return<IEnumerable<Scenario>>(scenarios));
            var vm = Mvx.IocConstruct<DoTestViewModel>();
            vm.Init(QuestionSetCategory.SituationalJudgement, QuestionSetType.Practice);
            // Each answer sets the option, then runs the command that moves on after answering.
            Action<int> answer = option => { vm.Question.SelectedOption = option; vm.ShowNextActionAfterAnsweringCommand.Execute(null); };

            answer(1);
            answer(0);
            // After two answers the first scenario is done, and the only question of the second is
            // shown with Progress 1.0.
            Assert.Equal(("2.1", 1.0), (vm.Question.Id, vm.Progress));
            answer(1);

            Assert.IsType<ScenarioTestsService>(TestsServiceFactory.Current);
            // Results are kept per scenario in order: right then wrong for scenario 1, right for
            // scenario 2.
            Assert.Equal(new[] { new[] { true, false }, new[] { true } }, TestsServiceFactory.Current.PracticeScenarioResults.Select(r => r.ToArray()));
            Assert.Equal(new[] { "1.1", "1.2", "2.1" }, TestsServiceFactory.Current.AnsweredQuestions.Select(q => q.Id));
            // The last answer opens the practice results screen for the category.
            var results = Assert.Single(_dispatcher.Requests);
            Assert.Equal(typeof(PracticeResultsViewModel), results.ViewModelType);
            Assert.Equal("SituationalJudgement", results.ParameterValues["category"]);
        }

        [Fact]
        public void ATimedScenarioTestEndsOnceWhenTheLastCountdownRunsOut()
        {
            var scenarios = new List<Scenario> { new Scenario { Id = 1, Questions = new List<Question> { Q("1.1") } } };
            // One second per question. The single question is never answered, so the countdown
            // ends the test.
            var set = new QuestionSet { Category = QuestionSetCategory.SituationalJudgement, Type = QuestionSetType.Practice, TimePerQuestion = 1 };
            _questions.On("QuestionSet", a => Observable.Return(set))
                .On("Questions", a => Observable.Return<IEnumerable<Question>>(scenarios[0].Questions))
                .On("Scenarios", a => Observable.Return<IEnumerable<Scenario>>(scenarios));

            Mvx.IocConstruct<DoTestViewModel>().Init(QuestionSetCategory.SituationalJudgement, QuestionSetType.Practice);

            // Waits up to five seconds for the first navigation, then two more seconds to show
            // that no second request follows.
            Assert.True(SpinWait.SpinUntil(() => _dispatcher.Requests.Count > 0, 5000));
            Thread.Sleep(2000);
            Assert.Single(_dispatcher.Requests);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task AFailedDownloadIsShownAndLeavesNoLoadPending(bool setFails)
        {
            await StoredDefaults.Load(BootState.ShowTestHexagon);
            var loads = new List<Task>();
            // Wraps the cache so every task it starts is recorded, letting the test check that
            // none is left running.
            _cache.On("Cache", a => { var load = (Task)((Delegate)a[0]).DynamicInvoke(); loads.Add(load); return load; });
            Offer(QuestionSetCategory.Numerical, QuestionSetType.Practice, Q("a"));
            var error = new HttpRequestException("Network is unreachable");
            // No question sets are listed, and UpdateQuestionsAsync reports false.
            _questions.On("QuestionSets", a => Observable.Return(new List<QuestionSet>())).On("UpdateQuestionsAsync", a => Task.FromResult(false));
            // Either the set or the questions fail with a network error.
            if (setFails)
                _questions.On("QuestionSet", a => Observable.Throw<QuestionSet>(error));
            else
                _questions.On("Questions", a => Observable.Throw<IEnumerable<Question>>(error));
            var vm = Mvx.IocConstruct<SelectTestViewModel>();
            await vm.Init(QuestionSetCategory.Numerical, QuestionSetType.None);

            vm.PracticeTestCommand.Execute(null);

            // The select buttons come back once the load has failed.
            Assert.True(SpinWait.SpinUntil(() => vm.EnableSelectTestButtons, 5000));
            // ShowAlert was called exactly once, with the generic download error key as its
            // message.
            var alert = (UserFeedbackDetails)_feedback.Calls.Single(c => c.Item1 == "ShowAlert").Item2[0];
            Assert.Equal(SimpleStrings.DownloadQuestionsUnknownErrorKey, alert.Message);
            // Every recorded load has completed, so none stays pending after the failure.
            Assert.All(loads, load => Assert.True(load.IsCompleted));
        }
    }
}
