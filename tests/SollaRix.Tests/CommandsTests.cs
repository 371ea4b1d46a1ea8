/*
 * Drives the app's pages the way a user would, through the Ui harness. Each test opens a page with
 * its view model loaded from request parameters, then acts on the page's views by tapping, typing,
 * selecting list rows or toggling switches. It then checks what the harness recorded: the next
 * view model requested, the presentation hint, a saved call or an alert. Commands often finish
 * asynchronously, so the main loop is pumped between the action and the assertion. Ui keeps its
 * records and fakes in static state, so every test starts from a fresh Ui.Start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Renledor.Services;
using SollaRix.Pages;
using SollaRix.Pages.CreateProfile;
using SollaRix.Pages.Schemes;
using SollaRix.Pages.Settings;
using SollaRix.Pages.Tests;
using SollaRix.Ui.Views;
using Xamarin.Forms;
using Xunit;
using Page = Xamarin.Forms.Page;

namespace SollaRix.Tests
{
    /// <summary>Each page's main command, run by tapping (or typing into) what the page shows for it.</summary>
    public class CommandsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every one of them.
        /// </summary>
        public CommandsTests()
        {
            // Clears Requests, Hints and Alerts and rebuilds the service fakes; without this a
            // test would see the previous test's navigation and answers.
            Ui.Start();
        }

        /// <summary>
        /// Reads the named command property from the page's view model by reflection; a misspelt
        /// name makes GetProperty return null and the call fail with a NullReferenceException.
        /// </summary>
        static ICommand CommandOf(Page page, string name) => (ICommand)page.BindingContext.GetType().GetProperty(name).GetValue(page.BindingContext);

        /// <summary>
        /// Each row gives the page, its view model, "name=value" parameters, the command property
        /// to run, and the name of the view model it should request. For example,
        /// "category=Verbal,type=Full" becomes two bundle entries.
        /// </summary>
        [Theory]
        [InlineData(typeof(CreateProfilePromptPage), typeof(CreateProfilePromptViewModel), "", "BeginCreateProfileCommand", "ProfileSchoolAndCollegeViewModel")]
        [InlineData(typeof(ProfileCompletedPage), typeof(ProfileCompletedViewModel), "initialJourney=true", "BeginTestsCommand", "SelectTestsHexagonViewModel")]
        [InlineData(typeof(SelectTestsHexagonPage), typeof(SelectTestsHexagonViewModel), "", "DoTestCommand", "SelectTestViewModel")]
        [InlineData(typeof(SelectTestPage), typeof(SelectTestViewModel), "category=Verbal,type=Full", "FullTestCommand", "FullResultsViewModel")]
        [InlineData(typeof(SchemeDetailPage), typeof(SchemeDetailViewModel), "schemeId=s1", "ApplyCommand", "ReviewApplicationViewModel")]
        [InlineData(typeof(FullResultsPage), typeof(FullResultsViewModel), "category=Verbal,type=Full,direct=true", "GoToMatchesCommand", "SchemesTableViewModel")]
        [InlineData(typeof(PersonalityResultsPage), typeof(PersonalityResultsViewModel), "category=Personality,type=Full,direct=true", "GoToMatchesCommand", "SchemesTableViewModel")]
        [InlineData(typeof(DiversityPage), typeof(DiversityViewModel), "", "RowSelectedCommand", "DiversitySelectionViewModel")]
        public void TheMainCommandOpensTheNextPage(Type pageType, Type viewModelType, string parameters, string command, string next)
        {
            // Open also checks that the view model type matches and that every named XAML field
            // was built.
            var page = Ui.Open(pageType, viewModelType, Ui.Parameters(parameters));

            // The Diversity page acts on a row selection rather than a tap, so its first list item
            // is selected instead.
            if (page is DiversityPage)
                Ui.Find<ListView>(page, l => true).SelectedItem = ((IEnumerable<object>)Ui.Find<ListView>(page, l => true).ItemsSource).First();
            else
                Ui.Tap(page, CommandOf(page, command));
            // Runs the main loop at most 50 times, stopping as soon as any request is recorded.
            Ui.PumpUntil(() => Ui.Requests.Count > 0);

            // Only the type name is compared, and the last request is taken in case an earlier one
            // was also recorded.
            Assert.Equal(next, Ui.Requests.Last().ViewModelType.Name);
        }

        /// <summary>
        /// PopAll is expected when the page returns to the tests, and Close when the modal is
        /// dismissed.
        /// </summary>
        [Theory]
        [InlineData(typeof(PracticeResultsPage), typeof(PracticeResultsViewModel), "category=Verbal,type=Practice,direct=true", "GoToTestsCommand", typeof(MvxPopAllPresentationHint))]
        [InlineData(typeof(ModalHonestyStatementPage), typeof(ModalHonestyStatementViewModel), "category=Verbal,type=Full", "CloseCommand", typeof(MvxClosePresentationHint))]
        public void TheMainCommandLeavesThePage(Type pageType, Type viewModelType, string parameters, string command, Type hint)
        {
            var page = Ui.Open(pageType, viewModelType, Ui.Parameters(parameters));

            // Tap pumps the loop once itself, so the hint must already be recorded by the time it
            // returns.
            Ui.Tap(page, CommandOf(page, command));

            Assert.IsType(hint, Ui.Hints.Last());
        }

        [Fact]
        public void TheBottomBarMarksItsPageAndOpensTheOthers()
        {
            // The hexagon page belongs to the Tests tab.
            var page = Ui.Open<SelectTestsHexagonPage>(typeof(SelectTestsHexagonViewModel));
            var bar = Ui.Find<Views.BottomBarView>(page, v => true);

            // Assert.Same requires the very style object from the app resources, not merely an
            // equal one.
            Assert.Same(Application.Current.Resources["BottomBarViewButtonSelectedStyle"], Ui.Find<Button>(bar, b => b.StyleId == "TestsButton").Style);
            Assert.Same(Application.Current.Resources["BottomBarViewButtonUnselectedStyle"], Ui.Find<Button>(bar, b => b.StyleId == "ProfileButton").Style);
            // Tap sends Clicked and then pumps the loop, so the request is recorded synchronously
            // here.
            Ui.Tap(Ui.Find<Button>(bar, b => b.StyleId == "SchemesButton"));

            // Single also proves the tap caused exactly one request.
            Assert.Equal(typeof(SchemesTableViewModel), Ui.Requests.Single().ViewModelType);
        }

        [Fact]
        public void PreTestContinueStartsTheTestAfterTheLastScreen()
        {
            // The anonymous object's properties become string parameters via Convert.ToString with
            // the invariant culture, so the enums pass as their names.
            var page = Ui.Open<PreTestPage>(typeof(PreTestViewModel), new { category = QuestionSetCategory.Numerical, type = QuestionSetType.Full });

            // The question set faked in Ui.Start has one pre-test screen, so the first screen is
            // also the last and shows the start-test text.
            Ui.Tap(Ui.Find<Button>(page, b => b.Text == SimpleStrings.ContinueButtonStartTestText));
            Ui.PumpUntil(() => Ui.Requests.Count > 0);

            Assert.Equal(typeof(DoTestViewModel), Ui.Requests.Single().ViewModelType);
        }

        [Fact]
        public void SchoolGradesTypedInTheFieldsEnableNext()
        {
            var page = Ui.Open<ProfileSchoolAndCollegePage>(typeof(ProfileSchoolAndCollegeViewModel), new { initialJourney = true });
            var next = Ui.Find<Button>(page, b => b.StyleId == "NextButton");
            // Next stays disabled while both grades are empty.
            Assert.False(next.IsEnabled);

            // Setting the entry text reaches the view model through the bindings, as typing would.
            Ui.Find<TitleInfoEntryView>(page, v => v.StyleId == "GcseMathsGradeTitleInfoEntryView").TextEntryView.Text = "A";
            Ui.Find<TitleInfoEntryView>(page, v => v.StyleId == "GcseEnglishGradeTitleInfoEntryView").TextEntryView.Text = "B";
            Ui.Tap(next);
            Ui.PumpUntil(() => Ui.Requests.Count > 0);

            // Confirms that the binding wrote the grade back to the view model.
            Assert.Equal("A", ((ProfileSchoolAndCollegeViewModel)page.BindingContext).GcseMaths);
            Assert.Equal(typeof(ProfileUniversityUndergraduateViewModel), Ui.Requests.Single().ViewModelType);
        }

        [Theory]
        [InlineData(typeof(ProfileUniversityUndergraduatePage), typeof(ProfileUniversityUndergraduateViewModel))]
        [InlineData(typeof(ProfileUniversityPostGraduatePage), typeof(ProfileUniversityPostGraduateViewModel))]
        public void UniversityFieldsArePickedFromTheListsAndNextCompletesTheProfile(Type pageType, Type viewModelType)
        {
            // The answers are set before Open so the view model loads these two-item lists when it
            // starts; each observable yields one list.
            Ui.Service<IQuestionService>()
                .On("UKUniversities", a => Observable.Return<IEnumerable<string>>(new[] { "Oxford", "York" }))
                .On("DegreeTypes", a => Observable.Return<IEnumerable<string>>(new[] { "BSc", "BA" }))
                .On("DegreeGrades", a => Observable.Return<IEnumerable<string>>(new[] { "2:1", "First" }));
            var page = Ui.Open(pageType, viewModelType, Ui.Parameters("initialJourney=true"));
            var vm = (BaseProfileUniversityViewModel)page.BindingContext;

            // These four fields are filled from a list page rather than by typing.
            foreach (var field in new[] { "UniversityTitleInfoEntryView", "CourseSubjectTypeTitleInfoEntryView", "ExpectedAchievedGradeTitleInfoEntryView", "GraduationYearTitleInfoEntryView" })
            {
                // Giving the entry focus makes the page push a GlobalListPage onto its navigation
                // stack.
                Ui.Touch(Ui.Find<TitleInfoEntryView>(page, v => v.StyleId == field).TextEntryView);
                var list = (GlobalListPage)page.Navigation.NavigationStack.Last();
                var listView = Ui.Find<ListView>(list, l => true);
                // Picking the last item gives York, BA and First from the faked lists.
                listView.SelectedItem = ((IEnumerable<string>)listView.ItemsSource).Last();
                // Lets the selection propagate back to the view model before the next field is
                // touched.
                Ui.Pump();
            }
            // The subject name is free text.
            Ui.Find<TitleInfoEntryView>(page, v => v.StyleId == "CourseSubjectNameTitleInfoEntryView").TextEntryView.Text = "Physics";
            Ui.Tap(page, vm.NextCommand);
            Ui.PumpUntil(() => Ui.Requests.Count > 0);

            Assert.Equal(new[] { "York", "BA", "Physics", "First" }, new[] { vm.University, vm.DegreeType, vm.DegreeSubject, vm.DegreeGrade });
            // The graduation year list is not faked, so only a non-empty value is checked.
            Assert.False(string.IsNullOrEmpty(vm.GraduationYear));
            Assert.Equal(typeof(ProfileCompletedViewModel), Ui.Requests.Single().ViewModelType);
        }

        /// <summary>
        /// The last argument is the name of a SimpleStrings field, read by reflection when
        /// asserting.
        /// </summary>
        [Theory]
        [InlineData(typeof(ActivationCodePage), typeof(ActivationCodeViewModel), "SubmitCommand", "123456", nameof(SimpleStrings.ActivationUnknownErrorOccurredMessage))]
        public void APostThatCannotReachTheServerIsReported(Type pageType, Type viewModelType, string command, string typed, string message)
        {
            var page = Ui.Open(pageType, viewModelType, null);

            // The page's first Entry receives the code.
            Ui.Find<Entry>(page, e => true).Text = typed;
            // Submit is enabled once the user id stored at sign-up is there too.
            if (page.BindingContext is ActivationCodeViewModel activation)
                activation.UserId = "u-1";
            Ui.Tap(page, CommandOf(page, command));
            // Ui.Start points the endpoint at localhost port 1, so the post fails at once. The
            // fake feedback service then records the alert's message.
            Ui.PumpUntil(() => Ui.Alerts.Count > 0);

            // Exactly one alert, equal to the message.
            Assert.Equal(new[] { typeof(SimpleStrings).GetField(message).GetValue(null) }, Ui.Alerts);
        }

        [Fact]
        public void SubmittingAnApplicationShowsItSentAndATapClosesIt()
        {
            Ui.Service<ISchemeService>().On("ApplyToScheme", a => Task.FromResult(true));
            // The scheme fake from Ui.Start answers for the id s1.
            var page = Ui.Open<ReviewApplicationPage>(typeof(ReviewApplicationViewModel), new { schemeId = "s1" });

            Ui.Tap(Ui.Find<Button>(page, b => b.StyleId == "SubmitButton"));
            // Waits until the success label has been added to the page.
            Ui.PumpUntil(() => Ui.Find<Label>(page, l => l.Text == SimpleStrings.ApplicationSubmitSuccess) != null);
            // Find returns the first match in depth-first order: the named overlay, or the first
            // StackLayout carrying a gesture.
            var overlay = Ui.Find<StackLayout>(page, s => s.StyleId == "stackSubmittingOverlay" || s.GestureRecognizers.Count > 0);
            ((TapGestureRecognizer)overlay.GestureRecognizers[0]).SendTapped(overlay);

            Assert.False(overlay.IsVisible);
            Assert.IsType<MvxClosePresentationHint>(Ui.Hints.Single());
        }

        [Fact]
        public void TogglingACommunicationOptionSavesTheUser()
        {
            var page = Ui.Open<NotificationsAndCommunicationsPage>(typeof(NotificationsAndCommunicationsViewModel));

            // The list's first row, as the platform builds it from the template.
            var row = (ViewCell)((ITemplatedItemsView<Cell>)Ui.Find<ListView>(page, l => true)).TemplatedItems.GetGroup(0)[0];
            // XOR flips the switch whatever its starting state.
            Ui.Find<Switch>(row.View, s => true).IsToggled ^= true;
            Ui.Pump();

            // Calls holds the method name of each call made on the fake.
            Assert.Contains("PostAndSaveUserAsync", Ui.Service<IUserService>().Calls);
        }
    }
}
