/*
 * Opens SollaRix pages with their ObsaVik view models through Ui.Open and asserts on what each
 * page shows and where its controls lead, reading the results back from Ui.Requests, Ui.Alerts and
 * Ui.Hints. Where a page needs data, the test first registers a named observable reply on
 * IQuestionService or ISchemeService with Ui.Service(...).On, and only then calls Ui.Open. The
 * view model is reached through the page's BindingContext. Inner elements are reached through
 * FindByName or Ui.Find predicates, so renaming _answerView, _questionText or an entry's StyleId
 * breaks these tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using MvvmCross.Core.ViewModels;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using SollaRix.Pages;
using SollaRix.Pages.Schemes;
using SollaRix.Pages.Settings;
using SollaRix.Pages.Tests;
using Xamarin.Forms;
using Xunit;

namespace SollaRix.Tests
{
    /// <summary>The pages the first commit named but did not hold, opened with their view models.</summary>
    public class MissingPagesTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so Ui.Start runs once before every test in
        /// this class.
        /// </summary>
        public MissingPagesTests()
        {
            Ui.Start();
        }

        /// <summary>
        /// Matches on the exact Text, so the page's button must show the same SimpleStrings value
        /// or literal that the test passes.
        /// </summary>
        static Button ButtonOf(Element page, string text) => Ui.Find<Button>(page, b => b.Text == text);

        /// <summary>
        /// Writes straight to the Text of the Entry with the given StyleId, so each page must set
        /// these StyleIds for the helper to find its entries.
        /// </summary>
        static void Type(Element page, string styleId, string text) => Ui.Find<Entry>(page, e => e.StyleId == styleId).Text = text;

        [Fact]
        public void WelcomeShowsTheFourScreensAndOpensLogin()
        {
            var page = Ui.Open<WelcomeRootPage>(typeof(WelcomeRootViewModel));

            // The carousel's ItemsSource is cast to IEnumerable<object>, which needs a sequence of
            // a reference type, and the welcome flow is expected to hold four screens.
            Assert.Equal(4, ((IEnumerable<object>)Ui.Find<CarouselView>(page, c => true).ItemsSource).Count());
            Ui.Tap(ButtonOf(page, SimpleStrings.LoginButtonText));
            // Single fails unless the login tap left exactly one entry in Ui.Requests.
            Assert.Equal(typeof(LoginViewModel), Ui.Requests.Single().ViewModelType);
        }

        [Fact]
        public void LeavingABadFieldShowsItsErrorUntilClosed()
        {
            var page = Ui.Open<SignupPage>(typeof(SignupViewModel));
            var email = Ui.Find<Entry>(page, e => e.StyleId == "EmailEntry");
            // The text has no '@', so the field holds an invalid address.
            email.Text = "ann.x.org";

            // IsFocused is read-only on VisualElement, so it is set through its property key;
            // going to true and back to false is the focus loss after which the test expects the
            // error banner.
            email.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
            email.SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, false);
            var banner = Ui.Find<Label>(page, l => l.Text == SimpleStrings.InvalidEmailAddress);
            // Visibility is held by the label's parent Grid, whose second child is the close
            // ImageButton; running that button's command is expected to hide the Grid.
            Assert.True(((View)banner.Parent).IsVisible);

            ((Views.ImageButton)((Grid)banner.Parent).Children[1]).Command.Execute(null);
            Assert.False(((View)banner.Parent).IsVisible);
        }

        [Fact]
        public void NewPasswordSubmitsTheCodeFromTheLink()
        {
            // The anonymous object carries the token parameter, which the page is expected to
            // place unchanged in ResetCodeEntry.
            var page = Ui.Open<NewPasswordPage>(typeof(NewPasswordViewModel), new { token = "c0de" });
            Assert.Equal("c0de", Ui.Find<Entry>(page, e => e.StyleId == "ResetCodeEntry").Text);

            Type(page, "EmailEntry", "ann@x.org");
            Type(page, "PasswordEntry", "secret");
            Type(page, "RepeatPasswordEntry", "secret");
            Ui.Tap(ButtonOf(page, SimpleStrings.SubmitButtonText));
            // The submit finishes asynchronously, so the test pumps until at least one alert
            // exists before it checks.
            Ui.PumpUntil(() => Ui.Alerts.Count > 0);

            // No service reply is registered in this test, and the whole alert list is compared,
            // so exactly the unknown-error message and nothing else must appear.
            Assert.Equal(new[] { SimpleStrings.NewPasswordUnknownErrorOccurredErrorMessage }, Ui.Alerts);
        }

        /// <summary>
        /// Builds a question with five options whose Index is their position, 0 to 4; HeroText and
        /// Explanation embed the id so that assertions can tell questions apart, as with "Statement
        /// 2" and "Because 1".
        /// </summary>
        static Question Question(string id) => new Question
        {
            Id = id, HeroText = "Statement " + id, Explanation = "Because " + id,
            Options = new[] { "Strongly disagree", "Disagree", "Neutral", "Agree", "Strongly agree" }.Select((l, i) => new Question.Option { Label = l, Index = i }).ToList()
        };

        DoTestPage OpenTest(QuestionSetType type, QuestionSetCategory category = QuestionSetCategory.Personality)
        {
            // Registers three replies before opening: the set with the requested category and
            // type, two plain questions "1" and "2", and one scenario with id 1 holding questions
            // "1.1" and "1.2". Which of these the page shows depends on the category.
            Ui.Service<IQuestionService>()
                .On("QuestionSet", a => Observable.Return(new QuestionSet { Category = category, Type = type }))
                .On("Questions", a => Observable.Return<IEnumerable<Question>>(new[] { Question("1"), Question("2") }))
                .On("Scenarios", a => Observable.Return<IEnumerable<Scenario>>(new[] { new Scenario { Id = 1, Text = "At work", Questions = new List<Question> { Question("1.1"), Question("1.2") } } }));
            return Ui.Open<DoTestPage>(typeof(DoTestViewModel), new { category, type });
        }

        /// <summary>
        /// Rebuilt on each call from the StackLayout named _answerView, so after a tap it returns
        /// the current buttons; the cast throws if any child is not a Button.
        /// </summary>
        static List<Button> Answers(DoTestPage page) => ((StackLayout)page.FindByName("_answerView")).Children.Cast<Button>().ToList();

        [Fact]
        public void ASecondTapOnAnAnswerSubmitsItAndShowsTheNextQuestion()
        {
            var page = OpenTest(QuestionSetType.Practice);
            var vm = (DoTestViewModel)page.BindingContext;
            Assert.Equal(new[] { "Strongly disagree", "Disagree", "Neutral", "Agree", "Strongly agree" }, Answers(page).Select(b => b.Text));
            // With two questions loaded, the progress label reads the format filled with 1 and 2,
            // and it is found by matching the view model's ProgressText.
            Assert.Equal(string.Format(SimpleStrings.DoTestProgressTitleFormat, 1, 2), Ui.Find<Label>(page, l => l.Text == vm.ProgressText).Text);

            // The first tap only selects: the chosen button's text turns white and
            // CurrentQuestionIndex stays at 1.
            Ui.Tap(Answers(page)[2]);
            Assert.Equal(Color.White, Answers(page)[2].TextColor);
            Assert.Equal(1, vm.CurrentQuestionIndex);
            // A second tap on the same answer submits it, moving the index from 1 to 2 and showing
            // "Statement 2" with a fresh set of five answers.
            Ui.Tap(Answers(page)[2]);

            Assert.Equal(2, vm.CurrentQuestionIndex);
            Assert.Equal("Statement 2", ((Label)page.FindByName("_questionText")).FormattedText.ToString());
            Assert.Equal(5, Answers(page).Count);

            // The instructions button is found by its bound command; Single on Ui.Requests also
            // shows that the two answer taps added no request.
            var instructions = Ui.Find<Views.ImageButton>(page, b => b.Command == vm.ShowInstructionsCommand);
            Assert.Equal("instructions_icon.png", ((FileImageSource)instructions.ImageSource).File);
            instructions.Command.Execute(null);
            Assert.Equal(typeof(InstructionsViewModel), Ui.Requests.Single().ViewModelType);
        }

        [Fact]
        public void ATestPageLetsGoOfItsViewModel()
        {
            var page = OpenTest(QuestionSetType.Practice);

            // Record.Exception returns null when the action does not throw, so clearing
            // BindingContext must detach the page from its view model without error.
            Assert.Null(Record.Exception(() => page.BindingContext = null));
        }

        [Fact]
        public void AScenarioShowsItsTextAndMovesToTheNextUnansweredAction()
        {
            var page = OpenTest(QuestionSetType.Practice, QuestionSetCategory.SituationalJudgement);
            // In the situational judgement category the question text shows the scenario's text,
            // and the number label counts the scenario's two questions, starting at 1 of 2.
            Assert.Equal("At work", ((Label)page.FindByName("_questionText")).FormattedText.ToString());
            Assert.NotNull(Ui.Find<Label>(page, l => l.Text == string.Format(SimpleStrings.SituationalJudgementQuestionNumber, 1, 2)));

            // Two taps on the fourth answer select and then submit the first action, so the label
            // moves to 2 of 2 and shows the scenario's second statement.
            Ui.Tap(Answers(page)[3]);
            Ui.Tap(Answers(page)[3]);

            Assert.NotNull(Ui.Find<Label>(page, l => l.Text == string.Format(SimpleStrings.SituationalJudgementQuestionNumber, 2, 2)));
            Assert.NotNull(Ui.Find<Label>(page, l => l.Text == "Statement 1.2"));
            // The same five-option list gives four answer buttons here, where the practice set
            // above shows five.
            Assert.Equal(4, Answers(page).Count);
        }

        [Fact]
        public void AnExampleTapRevealsTheAnswerAndItsExplanation()
        {
            var page = OpenTest(QuestionSetType.Example);
            // The overlay is the only ContentView with a gesture recognizer, and it starts visible
            // in an example set.
            var overlay = Ui.Find<ContentView>(page, c => c.GestureRecognizers.Count > 0);
            Assert.True(overlay.IsVisible);

            ((TapGestureRecognizer)overlay.GestureRecognizers[0]).Command.Execute(null);

            // Running the overlay's tap command puts the first question's explanation in
            // _questionText, highlights the first answer and shows the show-answer label.
            Assert.Equal("Because 1", ((Label)page.FindByName("_questionText")).FormattedText.ToString());
            Assert.Equal(Color.White, Answers(page)[0].TextColor);
            Assert.NotNull(Ui.Find<Label>(page, l => l.Text == SimpleStrings.ExampleTestShowAnswerText));
        }

        [Fact]
        public void SchemesListTheMatchesAndOpenTheChosenOne()
        {
            var schemes = new[] { new Scheme { Id = "s1", Name = "Graduate", Company = "Acme" }, new Scheme { Id = "s2", Name = "Trainee", Company = "Zeta" } };
            Ui.Service<ISchemeService>().On("Schemes", a => Observable.Return<IEnumerable<Scheme>>(schemes));
            var page = Ui.Open<SchemesTablePage>(typeof(SchemesTableViewModel));
            // The label is matched with the count 2 filled into MatchedSchemesLabelFormat, one for
            // each scheme in the reply.
            Assert.NotNull(Ui.Find<Label>(page, l => l.Text == string.Format(SimpleStrings.MatchedSchemesLabelFormat, 2)));

            // Setting SelectedItem alone, without a tap, is expected to open the detail view with
            // that scheme's Id as the schemeId parameter.
            Ui.Find<ListView>(page, l => true).SelectedItem = schemes[1];

            var request = Ui.Requests.Single();
            Assert.Equal(typeof(SchemeDetailViewModel), request.ViewModelType);
            Assert.Equal("s2", request.ParameterValues["schemeId"]);
        }

        [Fact]
        public void SettingsOpensARowAndLogsOut()
        {
            var page = Ui.Open<SettingsPage>(typeof(SettingsViewModel));
            var list = Ui.Find<ListView>(page, l => true);
            // The settings ItemsSource is one group of eight string rows; the cast throws if the
            // source has another shape.
            Assert.Equal(8, ((IEnumerable<IGrouping<string, string>>)list.ItemsSource).Single().Count());

            list.SelectedItem = SimpleStrings.SettingsFAQs;
            Ui.Tap(ButtonOf(page, "Log out"));

            // The request order is checked: first the FAQ from the row selection, then the welcome
            // view from the logout button.
            Assert.Equal(new[] { typeof(FAQViewModel), typeof(WelcomeRootViewModel) }, Ui.Requests.Select(r => r.ViewModelType));
        }

        [Fact]
        public void AMatchLevelRowCloses()
        {
            var page = Ui.Open<MatchLevelPage>(typeof(MatchLevelViewModel));

            Ui.Find<ListView>(page, l => true).SelectedItem = SimpleStrings.MatchLevelHigh;

            // Selecting a match level row is expected to produce exactly one close hint in
            // Ui.Hints and nothing else.
            Assert.IsType<MvxClosePresentationHint>(Ui.Hints.Single());
        }

        [Theory]
        [InlineData(typeof(AboutZenroZoPage), typeof(AboutZenroZoViewModel), "AboutZenroZoText")]
        [InlineData(typeof(FAQPage), typeof(FAQViewModel), "FaqText")]
        [InlineData(typeof(TermsConditionsPage), typeof(TermsConditionsViewModel), "TermsAndConditionsText")]
        [InlineData(typeof(HonestyStatementPage), typeof(HonestyStatementViewModel), "HonestyStatementText")]
        [InlineData(typeof(PrivacyPolicyPage), typeof(PrivacyPolicyViewModel), "PrivacyPolicyText")]
        [InlineData(typeof(DisabilityPage), typeof(DisabilityViewModel), "DisabilityText")]
        public void ContentPagesShowTheirHtmlUnderTheirTitle(Type pageType, Type viewModelType, string textMethod)
        {
            // textMethod names the IQuestionService member that each content view model reads; the
            // reply wraps that name in a paragraph so that each page's HTML differs.
            Ui.Service<IQuestionService>().On(textMethod, a => Observable.Return("<p>" + textMethod + "</p>"));
            var page = Ui.Open(pageType, viewModelType, null);

            // Also checks that MvxPresenterHelpers.CreatePage maps the view model type back to
            // this page type.
            Assert.Same(pageType, SollaRix.MvxPresenterHelpers.CreatePage(new MvxViewModelRequest(viewModelType, null, null, null)).GetType());
            Assert.Equal("<p>" + textMethod + "</p>", ((HtmlWebViewSource)Ui.Find<WebView>(page, w => true).Source).Html);
            // The page's BindingContext must derive from BaseHtmlViewModel, and a label must show
            // its Title.
            Assert.NotNull(Ui.Find<Label>(page, l => l.Text == ((BaseHtmlViewModel)page.BindingContext).Title));
        }

        [Fact]
        public void InstructionsShowTheSetsInstructionScreen()
        {
            // The set holds one pre-test screen named "instruction", whose HTML the page is
            // expected to show in its WebView.
            var set = new QuestionSet { Category = QuestionSetCategory.Verbal, Type = QuestionSetType.Full, PreTestScreens = new List<PreTestScreen> { new PreTestScreen { Screen = "instruction", Html = "<p>Read</p>" } } };
            Ui.Service<IQuestionService>().On("QuestionSet", a => Observable.Return(set));

            var page = Ui.Open<InstructionsPage>(typeof(InstructionsViewModel), new { category = QuestionSetCategory.Verbal, type = QuestionSetType.Full });

            Assert.Equal("<p>Read</p>", ((HtmlWebViewSource)Ui.Find<WebView>(page, w => true).Source).Html);
        }
    }
}
