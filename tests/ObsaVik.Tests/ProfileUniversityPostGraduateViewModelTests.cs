/*
 * Checks the postgraduate step of the profile flow. Next needs every degree field, including the
 * graduation year, and saving posts a user carrying those fields. Lists pushed after a screen
 * opens still reach the diversity and university search view models. The constructor wires fake
 * question, cache and user services; the current user already holds university, degree type,
 * subject and grade. An AutoMapper configuration copies User onto User.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using AutoMapper;
using MvvmCross.Platform;
using ObsaVik.ViewModels;
using Renledor.Services;
using Renledor.ViewModels;
using Xunit;

namespace ObsaVik.Tests
{
    public class ProfileUniversityPostGraduateViewModelTests
    {
        readonly RecordingDispatcher _dispatcher = RecordingDispatcher.Register();
        readonly Fake<IUserService> _users;
        readonly Fake<IQuestionService> _questions;
        readonly ProfileUniversityPostGraduateViewModel _vm;

        public ProfileUniversityPostGraduateViewModelTests()
        {
            IQuestionService questions; ITaskCacheService cache; IUserService users;
            _questions = Fake<IQuestionService>.Create(out questions);
            // The cache fake returns a completed true task without running the delegate it is
            // given.
            Fake<ITaskCacheService>.Create(out cache).On("Cache", a => Task.FromResult(true));
            _users = Fake<IUserService>.Create(out users)
                .On("get_CurrentUser", a => new User { PostGraduateUniversity = "Leeds", PostGraduateDegreeType = "MSc", PostGraduateSubject = "Maths", PostGraduateGrade = "Merit" })
                .On("PostAndSaveUserAsync", a => Task.FromResult(true));
            // The bottom bar built by the profile base resolves these itself.
            Mvx.RegisterSingleton(questions);
            Mvx.RegisterSingleton(cache);
            var mapper = new MapperConfiguration(cfg => cfg.CreateMap<User, User>()).CreateMapper();
            _vm = new ProfileUniversityPostGraduateViewModel(questions, users, cache, mapper);
        }

        [Fact]
        public async Task SaveIsEnabledOnlyWithEveryDegreeFieldAndSavesThePostgraduateDegree()
        {
            // The fake user has no graduation year, so Next starts disabled.
            await _vm.Init(true);
            Assert.False(_vm.EnableNextButton);

            _vm.GraduationYear = "2025";
            Assert.True(_vm.EnableNextButton);
            _vm.OnSelectUniversityType.Execute(UniversityType.International);
            _vm.NextCommand.Execute(null);

            // Takes the user passed to the single PostAndSaveUserAsync call. Choosing
            // International earlier must leave IsUKPostGraduateUniversity false on it.
            var saved = (User)_users.Calls.Single(c => c.Item1 == "PostAndSaveUserAsync").Item2[0];
            Assert.Equal(new[] { "Leeds", "MSc", "Maths", "Merit", "2025" }, new[] { saved.PostGraduateUniversity, saved.PostGraduateDegreeType,
                saved.PostGraduateSubject, saved.PostGraduateGrade, saved.PostGraduateGraduationYear });
            Assert.False(saved.IsUKPostGraduateUniversity);
            Assert.Equal(typeof(ProfileCompletedViewModel), Assert.Single(_dispatcher.Requests).ViewModelType);

            // Clearing any one degree field turns Next off again.
            _vm.DegreeSubject = "";
            Assert.False(_vm.EnableNextButton);
        }

        [Fact]
        public void ListsThatArriveAfterTheScreenOpensAreShownAndSearched()
        {
            var list = new Subject<IEnumerable<string>>();
            // One subject serves both lists, so a single OnNext reaches both view models, which
            // subscribed during Init before any value existed.
            _questions.On("GenderData", a => list).On("UKUniversities", a => list);
            var diversity = new DiversitySelectionViewModel(Mvx.Resolve<IQuestionService>(), null, null, null);
            diversity.Init(DiversityCategory.DivGenderIdentity);
            var raised = new List<string>();
            diversity.PropertyChanged += (s, e) => raised.Add(e.PropertyName);
            var search = new UKUniversitySearchViewModel(Mvx.Resolve<IQuestionService>());
            search.Init("University", "leeds");

            list.OnNext(new[] { "University of Leeds", "University of York" });

            Assert.Contains("Items", raised);
            // The lower-case query "leeds" keeps only "University of Leeds", so the search ignores
            // case.
            Assert.Equal(new[] { "University of Leeds" }, search.Items);
        }
    }
}
