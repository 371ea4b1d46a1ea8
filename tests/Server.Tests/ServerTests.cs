using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using MvvmCross.Platform;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.RequestTypes;
using ObsaVik.ResponseTypes;
using ObsaVik.ViewModels;
using Renledor.Services;
using Xunit;

namespace Server.Tests
{
    using User = Renledor.Services.User;

    /// <summary>The server (stubs/Server) on a free port with a fresh state folder, as the app's endpoint.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly string State = Path.Combine(Path.GetTempPath(), "server-tests-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;
        readonly WebApplication _app;

        class Storage : IUserDefaultsStorageService
        {
            public int Port;
            public Task<bool> Persist(UserDefaultProperties userDefaults) => Task.FromResult(true);
            public Task<UserDefaultProperties> Get() => Task.FromResult(new UserDefaultProperties { Scheme = "http", Host = "localhost", Port = Port });
        }

        class Config : IConfigurationService
        {
            public string EndpointFileName => "Endpoint-Production";
            public bool UseEmailLinks => false;
        }

        class Log : ILogService
        {
            public void Error(string msg) { }
            public void Warning(string msg) { }
            public void Info(string msg) { }
        }

        public ServerFixture()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _app = Program.Build(new[] { "--port", Port.ToString(), "--state", State, "--Logging:LogLevel:Default=Warning" });
            _app.StartAsync().Wait();
            new App().Initialize();
            Mvx.RegisterSingleton<ILogService>(new Log());
            Mvx.RegisterSingleton<IConfigurationService>(new Config());
            Mvx.RegisterSingleton<IUserDefaultsStorageService>(new Storage { Port = Port });
            UserDefaults.SharedUserDefaults.UpdateFromFactory().Wait();
        }

        public void Dispose()
        {
            _app.StopAsync().Wait();
            Directory.Delete(State, true);
        }
    }

    /// <summary>The client's RestService (and the profile facade) against the running server.</summary>
    public class ServerTests : IClassFixture<ServerFixture>
    {
        readonly ServerFixture _server;
        readonly IRestService _rest = RestService.SharedRestService;

        public ServerTests(ServerFixture server)
        {
            _server = server;
        }

        /// <summary>The last code mailed to the address (the server's outbox file).</summary>
        string Mailed(string email) =>
            Regex.Matches(File.ReadAllText(Path.Combine(_server.State, "outbox.txt")), $@"To: {Regex.Escape(email)}\n[^-]*? code is (\d+)").Last().Groups[1].Value;

        async Task SignIn(string email)
        {
            var signup = await _rest.PostSignupMessage(new SignupData { FirstName = "Ann", LastName = "Lee", EmailAddress = email, Password = "secret1" }).ToTask();
            var activation = await _rest.PostActivationCode(new ActivationCodeData { ActivationCode = Mailed(email), UserId = signup.UserId }).ToTask();
            UserDefaults.SharedUserDefaults.UpdateUserId(signup.UserId, persist: false);
            UserDefaults.SharedUserDefaults.UpdateAccessToken(activation.AccessToken, persist: false);
        }

        /// <summary>Answers the first n questions of the category's Full set with the option chosen, as FullResultsViewModel posts them.</summary>
        async Task<TestResponse> TakeFullTest(string category, int n, Func<Question, int, int> choose)
        {
            var set = (await _rest.GetQuestionSets().ToTask()).QuestionSets[category].Single(s => s.Type == QuestionSetType.Full);
            var questions = (await _rest.GetQuestions(new QuestionsData { QuestionSetId = set.Id }).ToTask()).Questions.Take(n).ToList();
            questions.ForEach(q => q.SelectedOption = choose(q, questions.IndexOf(q)));
            var test = new TestData { Id = set.TestId, Answers = questions.Select(q => new TestData.Answer { Id = q.Id, Index = q.SelectedOptionIndex() }) };
            return await _rest.PostTest(test, default).ToTask();
        }

        static int Keyed(Question q, bool right) => right ? q.CorrectOption() : (q.CorrectOption() + 1) % q.Options.Count;

        [Fact]
        public async Task AccountFlowFromSignupToNewPassword()
        {
            const string email = "ann@grad.example";
            var signup = new SignupData { FirstName = "Ann", LastName = "Lee", EmailAddress = email, Password = "secret1" };
            var created = await _rest.PostSignupMessage(signup).ToTask();
            Assert.True(created.Success);
            var taken = await _rest.PostSignupMessage(signup).ToTask();
            Assert.Equal("Email already exists", taken.ErrorMessage);

            var firstCode = Mailed(email);
            Assert.True((await _rest.PostResendActivationCode(new ResendActivationCodeData { UserId = created.UserId }).ToTask()).Success);
            var stale = await _rest.PostActivationCode(new ActivationCodeData { ActivationCode = firstCode, UserId = created.UserId }).ToTask();
            Assert.Equal("That activation code is not right. Check the e-mail we sent you.", stale.ErrorMessage);

            var notActivated = await _rest.PostLoginCredentials(new LoginCredentialsData { Email = email, Password = "secret1" }).ToTask();
            Assert.True(notActivated.Success);
            Assert.False(notActivated.Activated);
            var activated = await _rest.PostActivationCode(new ActivationCodeData { ActivationCode = Mailed(email), UserId = created.UserId }).ToTask();
            Assert.True(activated.Success);
            Assert.NotEmpty(activated.AccessToken);

            Assert.True((await _rest.PostResetPassword(new ResetPasswordData { Email = email }).ToTask()).Success);
            var wrongCode = await _rest.PostNewPassword(new NewPasswordData { Email = email, ResetToken = "wrong", Password = "better2" }).ToTask();
            Assert.Equal("That reset code is not right. Ask for a new one.", wrongCode.ErrorMessage);
            Assert.True((await _rest.PostNewPassword(new NewPasswordData { Email = email, ResetToken = Mailed(email), Password = "better2" }).ToTask()).Success);

            var oldPassword = await _rest.PostLoginCredentials(new LoginCredentialsData { Email = email, Password = "secret1" }).ToTask();
            Assert.Equal("The e-mail address or password is not right.", oldPassword.ErrorMessage);
            var login = await _rest.PostLoginCredentials(new LoginCredentialsData { Email = email, Password = "better2" }).ToTask();
            Assert.True(login.Activated);
            Assert.Equal(created.UserId, login.UserId);

            var guest = await _rest.PostGuestUser(new GuestUserData { Email = "x7k2p9q4w1z8@guest.example", Password = "a1b2c3" }).ToTask();
            Assert.Equal("guest", guest.UserType);
            Assert.NotEmpty(guest.AccessToken);
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task AuthenticatedRoutesCheckTheToken(bool guestToken)
        {
            var guest = await _rest.PostGuestUser(new GuestUserData { Email = Guid.NewGuid().ToString("N").Substring(0, 12) + "@guest.example", Password = "a1b2c3" }).ToTask();
            UserDefaults.SharedUserDefaults.UpdateAccessToken(guestToken ? guest.AccessToken : "forged", persist: false);

            Assert.Equal(guestToken, (await _rest.GetScenarios().ToTask()).Success);
        }

        [Fact]
        public async Task PartialProfileUpdateKeepsTheRest()
        {
            await SignIn("bo@grad.example");
            var users = Mvx.Resolve<IUserRestService>();

            Assert.True(await users.PostUserAsync(new User { FirstName = "Bo", LastName = "Ng", Email = "bo@grad.example", TotalUcasPoints = 320, UndergraduateGrade = "2:1", Gender = "Male" }));
            Assert.True(await users.PostInterruptionCountAsync(1));
            var user = await users.FetchUserAsync();

            Assert.Equal(new object[] { "Bo", 320, "2:1", "Male", 1, 1.0 },
                new object[] { user.FirstName, user.TotalUcasPoints, user.UndergraduateGrade, user.Gender, user.InterruptionCount, user.DisabilityMultiplier });
        }

        [Fact]
        public async Task FullTestIsScoredAndItsScoresComeBackWithTheQuestionSets()
        {
            await SignIn("cy@grad.example");

            // Questions of difficulty 0.3 … 1.6, four right: Rasch ability 1.64 against the norm group N(0, 1).
            var scored = await TakeFullTest("Numerical", 6, (q, i) => Keyed(q, i != 2 && i != 3));

            var score = Assert.Single(scored.Scores);
            Assert.Equal(new object[] { 4.0, 1.64, 66.4, 9.0, 94 },
                new object[] { score.RawScore, Math.Round(score.ZScore, 2), Math.Round(score.TScore, 1), score.StenScore, score.Percentile });
            Assert.Equal("Your score is above that of most of the comparison group.", score.ParagraphText);
            var sets = (await _rest.GetQuestionSets().ToTask()).QuestionSets;
            Assert.Equal(94, Assert.Single(sets["Numerical"].Single(s => s.Type == QuestionSetType.Full).Scores).Percentile);
            Assert.Empty(sets["Verbal"].Single(s => s.Type == QuestionSetType.Full).Scores);
        }

        [Fact]
        public async Task PersonalityIsScoredPerConstructWithReverseKeyedItems()
        {
            await SignIn("di@grad.example");

            var scored = await TakeFullTest("Personality", 12, (q, i) => q.Options.Count - 1);

            // "Strongly agree" throughout: 5 on Drive; one reverse-keyed item in each other construct gives (5+1+5)/3.
            Assert.Equal(new[] { "Drive 5 10", "Teamwork 3.67 6", "Resilience 3.67 6", "Curiosity 3.67 6" },
                scored.Scores.Select(s => $"{s.ConstructType} {Math.Round(s.RawScore, 2)} {s.StenScore}"));
        }

        [Fact]
        public async Task AnswerThatIsNoOptionIsRefused()
        {
            await SignIn("ed@grad.example");
            var test = new TestData { Id = "numerical-test", Answers = new[] { new TestData.Answer { Id = "num-f1", Index = 7 } } };

            Assert.False((await _rest.PostTest(test, default).ToTask()).Success);
        }

        [Fact]
        public async Task SchemesAreMatchedFromProfileAndScoresAndApplied()
        {
            await SignIn("fay@grad.example");
            await Mvx.Resolve<IUserRestService>().PostUserAsync(new User { FirstName = "Fay", Email = "fay@grad.example", TotalUcasPoints = 290, UndergraduateGrade = "2:1" });
            await TakeFullTest("Numerical", 6, (q, i) => Keyed(q, i != 2 && i != 3));

            // Scheme 1 asks 300 UCAS points, 5 is withdrawn; 2 weighs Numerical 0.3 (percentile 94.9), 3 and 4 weigh untaken tests.
            var matched = (await _rest.PostMatchSchemes().ToTask()).Schemes;
            Assert.Equal(new[] { "2 0.285", "3 0", "4 0" }, matched.Select(s => $"{s.Id} {Math.Round(s.WeightingScore, 3)}"));

            Assert.True((await _rest.PostSchemeIdApply("3").ToTask()).Success);
            Assert.True((await _rest.PostSchemeIdApply("2").ToTask()).Success);
            Assert.False((await _rest.PostSchemeIdApply("99").ToTask()).Success);
            Assert.Equal(new[] { "2", "3" }, (await _rest.GetSchemesApplied().ToTask()).Schemes.Select(s => s.Id).OrderBy(x => x));
            // Scheme 3 is applied to by e-mail: the application is mailed to the employer.
            Assert.Contains("To: recruitment@civicresearch.example\nSubject: Application: Policy Trainee", File.ReadAllText(Path.Combine(_server.State, "outbox.txt")));
            Assert.Equal(3, (await _rest.GetSchemeImages(new SchemeImagesData { Schemes = matched }).ToTask()).SchemesWithImages.Count());
        }

        [Fact]
        public async Task DataCoversListsContentScenariosAndImages()
        {
            await SignIn("gus@grad.example");

            var lists = new[] { (await _rest.GetUniversities().ToTask()).UKUniversities.Count, (await _rest.GetDegreeTypes().ToTask()).DegreeTypes.Count };
            Assert.All(lists, n => Assert.True(n > 0));
            var slugs = new[] { "aboutUs", "TnCs", "privacyPolicy", "honestyStatement", "faq", "disability" };
            Assert.Equal(slugs, (await _rest.GetContent(new ContentData(slugs.ToList())).ToTask()).Pages.Select(p => p.Slug));
            Assert.True((await _rest.GetScenarios().ToTask()).Scenarios.Count >= 2);
            var inductive = (await _rest.GetQuestionSets().ToTask()).QuestionSets["Inductive Reasoning"].Single(s => s.Type == QuestionSetType.Practice);
            var questions = (await _rest.GetQuestions(new QuestionsData { QuestionSetId = inductive.Id }).ToTask()).Questions;
            var images = await _rest.GetQuestionImages(new QuestionImagesData { Questions = questions }).ToTask();
            Assert.Equal(5, images.QuestionsWithImages.Count);
            Assert.Equal("image/png", questions[0].Options[0].ImageMediaType);
        }
    }
}
