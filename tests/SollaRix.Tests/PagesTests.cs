using System;
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ObsaVik.ModelTypes;
using System.Reflection;
using ObsaVik;
using ObsaVik.ViewModels;
using SollaRix.Pages;
using SollaRix.Pages.CreateProfile;
using SollaRix.Pages.Schemes;
using SollaRix.Pages.Settings;
using SollaRix.Pages.Tests;
using Xamarin.Forms;
using Xunit;

namespace SollaRix.Tests
{
    public class PagesTests
    {
        /// <summary>"name=value,…" as the request's parameters.</summary>
        public static Dictionary<string, string> Parameters(string text) =>
            text.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);

        /// <summary>A start whose services hold a test's worth of data: a scored set with one pre-test screen, a scheme.</summary>
        public static void StartWithData()
        {
            Ui.Start();
            Ui.Service<IQuestionService>().On("QuestionSet", a => Observable.Return(new QuestionSet
            {
                Category = (QuestionSetCategory)a[0],
                Type = (QuestionSetType)a[1],
                Scores = new List<Score> { new Score { Percentile = 60 } },
                PreTestScreens = new List<PreTestScreen> { new PreTestScreen { Html = "<p>Find a quiet place.</p>" } }
            }));
            Ui.Service<ISchemeService>().On("Scheme", a => Task.FromResult(new Scheme { Id = (string)a[0], Name = "Graduate scheme", Company = "Acme", HowToApply = "EMAIL" }));
        }

        public PagesTests()
        {
            StartWithData();
        }

        [Theory]
        [InlineData(typeof(ActivationCodePage), typeof(ActivationCodeViewModel), "")]
        [InlineData(typeof(BootPage), typeof(BootViewModel), "")]
        [InlineData(typeof(CreateProfilePromptPage), typeof(CreateProfilePromptViewModel), "")]
        [InlineData(typeof(ProfileCompletedPage), typeof(ProfileCompletedViewModel), "initialJourney=true")]
        [InlineData(typeof(ProfileSchoolAndCollegePage), typeof(ProfileSchoolAndCollegeViewModel), "initialJourney=true")]
        [InlineData(typeof(ProfileUniversityUndergraduatePage), typeof(ProfileUniversityUndergraduateViewModel), "initialJourney=true")]
        [InlineData(typeof(ProfileUniversityPostGraduatePage), typeof(ProfileUniversityPostGraduateViewModel), "initialJourney=false")]
        [InlineData(typeof(ResetPasswordPage), typeof(ResetPasswordViewModel), "")]
        [InlineData(typeof(SelectTestsHexagonPage), typeof(SelectTestsHexagonViewModel), "")]
        [InlineData(typeof(SelectTestPage), typeof(SelectTestViewModel), "category=Verbal,type=Full")]
        [InlineData(typeof(PreTestPage), typeof(PreTestViewModel), "category=Numerical,type=Full")]
        [InlineData(typeof(ModalHonestyStatementPage), typeof(ModalHonestyStatementViewModel), "category=Verbal,type=Full")]
        [InlineData(typeof(PracticeResultsPage), typeof(PracticeResultsViewModel), "category=Verbal,type=Practice,direct=true")]
        [InlineData(typeof(FullResultsPage), typeof(FullResultsViewModel), "category=Verbal,type=Full,direct=true")]
        [InlineData(typeof(PersonalityResultsPage), typeof(PersonalityResultsViewModel), "category=Personality,type=Full,direct=true")]
        [InlineData(typeof(SchemeDetailPage), typeof(SchemeDetailViewModel), "schemeId=s1")]
        [InlineData(typeof(ReviewApplicationPage), typeof(ReviewApplicationViewModel), "schemeId=s1")]
        [InlineData(typeof(DiversityPage), typeof(DiversityViewModel), "")]
        [InlineData(typeof(DiversitySelectionPage), typeof(DiversitySelectionViewModel), "")]
        [InlineData(typeof(NotificationsAndCommunicationsPage), typeof(NotificationsAndCommunicationsViewModel), "")]
        [InlineData(typeof(StandardErrorPage), typeof(StandardErrorViewModel), "")]
        public void EveryPageOpensWithItsViewModel(Type pageType, Type viewModelType, string parameters)
        {
            var page = Ui.Open(pageType, viewModelType, Parameters(parameters));

            Assert.IsType(viewModelType, page.BindingContext);
            // Every x:Name of the XAML was built (some pages swallow load errors).
            var named = pageType.GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.GetCustomAttribute<GeneratedCodeAttribute>() != null);
            Assert.All(named, f => Assert.NotNull(f.GetValue(page)));
        }
    }
}
