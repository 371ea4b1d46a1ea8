/*
 * Drives a VelriLio database through QuestionService and SchemeService and checks opening, failure
 * handling, downloads and the queries over what is stored. REST calls go through a DispatchProxy
 * over IRestService that forwards to RestService.SharedRestService. Where an overload takes an
 * HttpMessageHandler, the proxy hands it a Server, which answers from a fixed table of JSON keyed
 * by path, builds pick lists from the path and echoes image paths back. The static constructor
 * sets the storage folder and registers services once for the class; tests then open with
 * OpenAsync and read queries with First, which times out rather than hangs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Platform;
using ObsaVik;
using ObsaVik.ModelTypes;
using Xunit;

namespace VelriLio.Tests
{
    /// <summary>
    /// VelriLio through QuestionService and SchemeService, with RestService answered by a handler
    /// that gives the reply shapes of the server; each test has its own database.
    /// </summary>
    public class VelriLioTests
    {
        /// <summary>Calls each IRestService member through its handler overload where it has one.</summary>
        public class HandlerRestService : DispatchProxy
        {
            /// <summary>
            /// Looks up an IRestService method with the same name and the same parameter types plus
            /// a trailing HttpMessageHandler. GetMethod returns null when no such overload exists,
            /// and the call then goes through unchanged. For a call taking (string) it looks for
            /// (string, HttpMessageHandler) and, if that exists, passes a new Server as the last
            /// argument.
            /// </summary>
            protected override object Invoke(MethodInfo method, object[] args)
            {
                var withHandler = typeof(IRestService).GetMethod(method.Name, method.GetParameters().Select(p => p.ParameterType).Append(typeof(HttpMessageHandler)).ToArray());
                return withHandler == null
                    ? method.Invoke(RestService.SharedRestService, args)
                    : withHandler.Invoke(RestService.SharedRestService, args.Append(new Server()).ToArray());
            }
        }

        class Server : HttpMessageHandler
        {
            /// <summary>
            /// Static, so it applies to every Server; a test that sets it resets it in finally.
            /// </summary>
            public static bool Unreachable;

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, System.Threading.CancellationToken token)
            {
                // Fails the request with HttpRequestException, the type HttpClient callers see for
                // transport errors, before any path is read.
                if (Unreachable)
                    throw new HttpRequestException("Network is unreachable");
                var path = request.RequestUri.AbsolutePath;
                if (path.StartsWith("/img/"))
                {
                    // An image request is answered with its own path as the body and an image/png
                    // type, which lets tests decode stored ImageData back to the path.
                    return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(path, null, "image/png") });
                }
                // Paths under /lists/ build a one-entry list reply from the slug after the
                // 7-character prefix: /lists/gender gives slug gender with data "gender A" and
                // "gender B". Any other path must be a key of Replies.
                var json = path.StartsWith("/lists/") ? $$"""[{"slug":"{{path.Substring(7)}}","data":["{{path.Substring(7)}} A","{{path.Substring(7)}} B"]}]""" : Replies[path];
                return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(json) });
            }
        }

        class Storage : IUserDefaultsStorageService
        {
            public Task<bool> Persist(UserDefaultProperties userDefaults) => Task.FromResult(true);
            /// <summary>
            /// Persist does nothing, and Get gives http, localhost and port 5080, the same host and
            /// port as the image URLs in the replies.
            /// </summary>
            public Task<UserDefaultProperties> Get() => Task.FromResult(new UserDefaultProperties { Scheme = "http", Host = "localhost", Port = 5080 });
        }

        class Log : ILogService
        {
            public void Error(string msg) { }
            public void Warning(string msg) { }
            public void Info(string msg) { }
        }

        /// <summary>
        /// Every intro screen flag is true; the grouping test expects ShowDoneScreen to read back
        /// true from the done flag.
        /// </summary>
        const string Intro = """{"environment":true,"interruptions":true,"instructions":true,"done":true}""";
        /// <summary>
        /// Two options, the second with index -1; stored questions keep the labels a and b in that
        /// order.
        /// </summary>
        const string Options = """[{"label":"a","index":0},{"label":"b","index":-1}]""";
        /// <summary>
        /// Replies are keyed by the request's absolute path. The numerical questions carry
        /// difficulties 0.8, -0.3, none and 1, and the situational judgement questions carry
        /// scenario ids and an order. Scenario 3 has no question, scheme 18 is in both the match
        /// and applied lists, and the content has slugs aboutUs and TnCs but none for the FAQ.
        /// </summary>
        static readonly Dictionary<string, string> Replies = new Dictionary<string, string>
        {
            ["/questionSets"] = $$"""
                [{"id":"numerical-test","scores":[],"questionSets":[
                   {"id":"num-full","category":"Numerical","type":"Full","introScreens":{{Intro}},"algorithm":"adaptive","normGroupMean":0.0,"noOfQuestions":3},
                   {"id":"num-practice","category":"Numerical","type":"Practice","introScreens":{{Intro}}}]},
                 {"id":"sj-test","scores":[],"questionSets":[{"id":"sj-full","category":"Situational Judgement","type":"Full","introScreens":{{Intro}}}]},
                 {"id":"ir-test","scores":[],"questionSets":[{"id":"ir-full","category":"Inductive Reasoning","type":"Full","introScreens":{{Intro}}}]}]
                """,
            ["/questionSets/num-full/questions"] = $$"""
                [{"id":"1.1","questionSetId":"num-full","heroText":"Q1","difficulty":0.8,"options":{{Options}}},
                 {"id":"1.2","questionSetId":"num-full","heroText":"Q2","difficulty":-0.3,"options":{{Options}}},
                 {"id":"1.3","questionSetId":"num-full","heroText":"Q3","options":{{Options}}},
                 {"id":"1.4","questionSetId":"num-full","heroText":"Q4","difficulty":1,"options":{{Options}}}]
                """,
            ["/questionSets/sj-full/questions"] = $$"""
                [{"id":"s.1","questionSetId":"sj-full","scenarioTypeId":1,"order":2,"options":{{Options}}},
                 {"id":"s.2","questionSetId":"sj-full","scenarioTypeId":2,"order":1,"options":{{Options}}},
                 {"id":"s.3","questionSetId":"sj-full","scenarioTypeId":1,"order":1,"options":{{Options}}}]
                """,
            ["/questionSets/ir-full/questions"] = $$"""
                [{"id":"i.1","questionSetId":"ir-full","heroImageUrl":"http://localhost:5080/img/i1.png","options":[{"label":"a","index":0},{"label":"b","index":-1,"imageUrl":"http://localhost:5080/img/i1b.png"}]},
                 {"id":"i.2","questionSetId":"ir-full","difficulty":0.5,"options":[{"label":"a","index":0,"imageUrl":"http://localhost:5080/img/i2a.png"},{"label":"b","index":-1}]}]
                """,
            ["/scenarios"] = """[{"id":1,"slug":"s1","label":"One","text":"First"},{"id":2,"slug":"s2","label":"Two","text":"Second"},{"id":3,"slug":"s3","label":"Three","text":"Unused"}]""",
            ["/content"] = """[{"id":"1","slug":"aboutUs","html":"<p>About</p>","type":"page","label":"About","lastUpdated":"today"},{"id":"2","slug":"TnCs","html":"<p>Terms</p>","type":"page","label":"Terms","lastUpdated":"today"}]""",
            ["/schemes/match"] = """[{"id":"17","schemeName":"Analyst","totalWeightingScore":0.5,"howToApply":"EMAIL"},{"id":"18","schemeName":"Engineer","totalWeightingScore":0.9,"howToApply":"EMAIL"}]""",
            ["/schemes/applied"] = """[{"id":"18","schemeName":"Engineer","totalWeightingScore":0.9,"howToApply":"EMAIL"},{"id":"19","schemeName":"Buyer","totalWeightingScore":0.2,"howToApply":"link"}]""",
        };

        /// <summary>
        /// One proxy serves all tests, and each call it forwards with a handler gets a new Server.
        /// </summary>
        static readonly IRestService Rest = DispatchProxy.Create<IRestService, HandlerRestService>();
        /// <summary>
        /// xUnit makes a new instance for each test, so each test names its own database, and
        /// calling OpenAsync twice in one test reopens that same store.
        /// </summary>
        readonly string _name = "velrilio" + Guid.NewGuid().ToString("N");

        static VelriLioTests()
        {
            // Runs once for the class. It points storage at a fresh temporary folder, registers
            // the log and defaults services with Mvx, then blocks on UserDefaults until it has
            // loaded.
            PCLStorage.FileSystem.LocalStoragePath = Path.Combine(Path.GetTempPath(), "VelriLio.Tests", Guid.NewGuid().ToString("N"));
            Mvx.RegisterSingleton<ILogService>(new Log());
            Mvx.RegisterSingleton<IUserDefaultsStorageService>(new Storage());
            UserDefaults.SharedUserDefaults.UpdateFromFactory().Wait();
        }

        /// <summary>
        /// Takes the first value as a Task; Timeout raises TimeoutException if nothing arrives
        /// within 10 seconds, so a query that never emits fails the test instead of hanging it.
        /// </summary>
        static Task<T> First<T>(IObservable<T> source) => source.FirstAsync().Timeout(TimeSpan.FromSeconds(10)).ToTask();

        /// <summary>A VelriLio as Setup makes it (its own scheduler) with its two services, opened; a second call is a restart.</summary>
        async Task<(QuestionService, SchemeService)> OpenAsync()
        {
            // Each call uses a new EventLoopScheduler, so each open, a reopen included, runs on
            // its own thread.
            var database = new VelriLio(_name, Rest, new EventLoopScheduler());
            var questions = new QuestionService(database);
            // OpenAsync must report true, and both services share the one database.
            Assert.True(await questions.OpenAsync());
            return (questions, new SchemeService(database));
        }

        async Task<QuestionSet> SetAsync(QuestionService questions, QuestionSetCategory category, QuestionSetType type)
        {
            Assert.True(await questions.UpdateQuestionSetsAsync());
            // The live query pushes the stored sets after the commit; QuestionSet() reads what is there.
            await First(questions.QuestionSets());
            return await First(questions.QuestionSet(category, type));
        }

        [Fact]
        public async Task OpenDownloadsAndReadsBackTheNinePickLists()
        {
            var (questions, _) = await OpenAsync();

            Assert.True(await questions.UpdateRequiredProfileStaticDataAsync());
            Assert.True(await questions.UpdateRequiredDiversityDataAsync());

            var lists = new Dictionary<string, IObservable<IEnumerable<string>>>
            {
                ["UKUniversitiesList"] = questions.UKUniversities(), ["degreeGrouping"] = questions.DegreeTypes(),
                ["expectedGrades"] = questions.DegreeGrades(), ["graduationYear"] = questions.GraduationYearData(),
                ["gender"] = questions.GenderData(), ["ethnicity"] = questions.EthnicityData(),
                ["sexualOrientation"] = questions.SexualOrientationData(), ["religion"] = questions.ReligionData(), ["dob"] = questions.BornYearData()
            };
            foreach (var list in lists)
            {
                // Server derives the values from the request path, so each match shows that the
                // query read its own slug, for example ["gender A", "gender B"] for gender.
                Assert.Equal(new[] { list.Key + " A", list.Key + " B" }, await First(list.Value));
            }
            // After both downloads, the store holds the profile lists that this check needs.
            Assert.True(await First(questions.HasRequiredUserProfileStatic()));
        }

        [Fact]
        public async Task OpenAnswersFalseWhenTheDatabaseCannotBeMade()
        {
            var folder = PCLStorage.FileSystem.LocalStoragePath;
            var file = Path.GetTempFileName();
            // Pointing storage at an existing file instead of a folder leaves no place to make the
            // database, so OpenAsync must answer false within 10 seconds. The finally restores the
            // folder for later tests and removes the file.
            PCLStorage.FileSystem.LocalStoragePath = file;
            try
            {
                Assert.False(await new QuestionService(new VelriLio(_name, Rest, new EventLoopScheduler())).OpenAsync().WaitAsync(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                PCLStorage.FileSystem.LocalStoragePath = folder;
                File.Delete(file);
            }
        }

        [Fact]
        public async Task AReopenSetsUpAgainAndRunsTheWritesQueuedWhileClosed()
        {
            // A stored list document without its list makes the first open fail part way.
            var folder = Path.Combine(PCLStorage.FileSystem.LocalStoragePath, _name + ".cblite");
            Directory.CreateDirectory(folder);
            // The document has an id and a revision but no list content.
            File.WriteAllText(Path.Combine(folder, "knownUniversities.json"), """{"_id":"knownUniversities","_rev":"1-a"}""");
            var questions = new QuestionService(new VelriLio(_name, Rest, new EventLoopScheduler()));
            Assert.False(await questions.OpenAsync());
            // Deleting the document through Couchbase.Lite's shared manager lets the second open
            // finish, after which the about text reads its default "<html></html>".
            Couchbase.Lite.Manager.SharedInstance.GetDatabase(_name).GetDocument("knownUniversities").Delete();
            Assert.True(await questions.OpenAsync());
            Assert.Equal("<html></html>", await First(questions.AboutZenroZoText()));

            Assert.True(await questions.CloseAsync());
            var update = questions.UpdateQuestionSetsAsync();
            // While the database is closed, the update does not finish within a second: WhenAny
            // returns the delay, not the update.
            Assert.NotSame(update, await Task.WhenAny(update, Task.Delay(1000)));
            Assert.True(await questions.OpenAsync());
            // Reopening runs the queued update, which then answers true.
            Assert.True(await update.WaitAsync(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public async Task AFailedWriteAnswersFalse()
        {
            var (questions, _) = await OpenAsync();
            // With its folder gone, the database's next commit cannot write its files.
            Directory.Delete(Path.Combine(PCLStorage.FileSystem.LocalStoragePath, _name + ".cblite"), true);

            // The update must answer false rather than throw or hang; WaitAsync fails the test
            // after 10 seconds.
            Assert.False(await questions.UpdateQuestionSetsAsync().WaitAsync(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public async Task QuestionSetsAreGroupedByCategory()
        {
            var (questions, _) = await OpenAsync();
            // Before any download, there are no sets.
            Assert.False(await First(questions.HasQuestionSets()));

            Assert.True(await questions.UpdateQuestionSetsAsync());

            var sets = await First(questions.QuestionSets());
            // The three groups are keyed by the category strings in the reply, spaces included;
            // the keys are sorted here, so the dictionary's own order is not checked.
            Assert.Equal(new[] { "Inductive Reasoning", "Numerical", "Situational Judgement" }, sets.Keys.OrderBy(k => k));
            Assert.Equal(new[] { "num-full", "num-practice" }, sets["Numerical"].Select(s => s.Id).OrderBy(id => id));
            var practice = await First(questions.QuestionSet(QuestionSetCategory.Numerical, QuestionSetType.Practice));
            // The practice set takes its TestId from the enclosing test numerical-test and its
            // ShowDoneScreen from the Intro flags.
            Assert.Equal(new object[] { "num-practice", "numerical-test", true }, new object[] { practice.Id, practice.TestId, practice.ShowDoneScreen });
            // The reply has no Verbal set, so reading that category throws
            // DocumentNotFoundException instead of giving an empty list.
            await Assert.ThrowsAsync<DocumentNotFoundException>(() => First(questions.QuestionSets(QuestionSetCategory.Verbal)));
        }

        [Fact]
        public async Task QuestionsOfASetComeInDifficultyOrder()
        {
            var (questions, _) = await OpenAsync();
            var set = await SetAsync(questions, QuestionSetCategory.Numerical, QuestionSetType.Full);
            // A set with no stored questions has no images to fetch, and says so.
            Assert.False(await questions.UpdateQuestionImagesAsync(set).WaitAsync(TimeSpan.FromSeconds(10)));

            // Both sets' questions are downloaded, so that reading num-full must return only its
            // own four.
            Assert.True(await questions.UpdateQuestionsAsync(set));
            Assert.True(await questions.UpdateQuestionsAsync(await First(questions.QuestionSet(QuestionSetCategory.SituationalJudgement, QuestionSetType.Full))));

            var stored = (await First(questions.Questions(set))).ToList();
            // The order is ascending difficulty, with the question that has none first: 1.3
            // (none), 1.2 (-0.3), 1.1 (0.8), 1.4 (1).
            Assert.Equal(new[] { "1.3", "1.2", "1.1", "1.4" }, stored.Select(q => q.Id));
            Assert.Equal(new[] { "a", "b" }, stored[0].Options.Select(o => o.Label));
        }

        [Fact]
        public async Task QuestionImagesAreStoredWithTheirQuestions()
        {
            var (questions, _) = await OpenAsync();
            var set = await SetAsync(questions, QuestionSetCategory.InductiveReasoning, QuestionSetType.Full);
            Assert.True(await questions.UpdateQuestionsAsync(set));

            Assert.True(await questions.UpdateQuestionImagesAsync(set));

            var stored = (await First(questions.Questions(set))).ToDictionary(q => q.Id);
            // The hero image of i.1 is stored with the response's media type, and its bytes are
            // the echoed path.
            Assert.Equal(("image/png", "/img/i1.png"), (stored["i.1"].ImageMediaType, System.Text.Encoding.UTF8.GetString(stored["i.1"].ImageData)));
            Assert.Equal("/img/i1b.png", System.Text.Encoding.UTF8.GetString(stored["i.1"].Options[1].ImageData));
            // i.2 has no hero image URL, so it has no cached image, though its first option's
            // image is stored.
            Assert.False(stored["i.2"].HasCachedImage);
            Assert.Equal("/img/i2a.png", System.Text.Encoding.UTF8.GetString(stored["i.2"].Options[0].ImageData));
        }

        [Fact]
        public async Task ScenariosAreLinkedToASituationalJudgementSet()
        {
            var (questions, _) = await OpenAsync();
            var set = await SetAsync(questions, QuestionSetCategory.SituationalJudgement, QuestionSetType.Full);
            Assert.True(await questions.UpdateQuestionsAsync(set));
            Assert.True(await questions.UpdateScenariosAsync());

            var scenarios = (await First(questions.Scenarios(set))).ToList();

            // Only scenarios 1 and 2 have questions in this set, so scenario 3 is left out.
            Assert.Equal(new[] { 1, 2 }, scenarios.Select(s => s.Id));
            // Scenario 1's questions follow their order field: s.3 (order 1) comes before s.1
            // (order 2).
            Assert.Equal(new[] { "s.3", "s.1" }, scenarios[0].Questions.Select(q => q.Id));
            Assert.Equal("Second", scenarios[1].Text);
            var other = await SetAsync(questions, QuestionSetCategory.Numerical, QuestionSetType.Full);
            // ToList waits for the sequence to complete, so for a set with no scenarios the
            // observable must complete empty within 10 seconds.
            Assert.Empty(await questions.Scenarios(other).ToList().Timeout(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public async Task SchemesAreSortedByWeightingWithTheAppliedFlag()
        {
            var (_, schemes) = await OpenAsync();

            Assert.True(await schemes.UpdateSchemesAsync());

            // Where skips any empty list that is pushed before the stored schemes appear.
            var stored = (await First(schemes.Schemes().Where(s => s.Any()))).ToList();
            // The match and applied lists merge on id and sort by weighting, highest first: 18
            // (0.9), 17 (0.5), 19 (0.2). Schemes 18 and 19 come from the applied list and are
            // flagged as applied.
            Assert.Equal(new[] { "18", "17", "19" }, stored.Select(s => s.Id));
            Assert.Equal(new[] { true, false, true }, stored.Select(s => s.UserApplied));
            Assert.Equal("Analyst", (await schemes.Scheme("17")).Name);
            // An unknown id gives null, not an exception.
            Assert.Null(await schemes.Scheme("99"));
        }

        [Fact]
        public async Task ContentPagesAreReadBySlug()
        {
            var (questions, _) = await OpenAsync();
            // Before any download, the about text is the default "<html></html>".
            Assert.Equal("<html></html>", await First(questions.AboutZenroZoText()));

            Assert.True(await questions.UpdateContentPagesAsync());

            Assert.Equal("<p>About</p>", await First(questions.AboutZenroZoText()));
            Assert.Equal("<p>Terms</p>", await First(questions.TermsAndConditionsText()));
            // The reply has no FAQ slug, so the FAQ keeps the default.
            Assert.Equal("<html></html>", await First(questions.FaqText()));
        }

        [Fact]
        public async Task ContentStaysAsStoredWhenTheServerCannotBeReached()
        {
            var (questions, _) = await OpenAsync();
            Server.Unreachable = true;
            try
            {
                // The thrown HttpRequestException becomes false, and the finally resets the static
                // flag for later tests.
                Assert.False(await questions.UpdateContentPagesAsync());
            }
            finally
            {
                Server.Unreachable = false;
            }
            // The failed update leaves the stored content as it was.
            Assert.Equal("<html></html>", await First(questions.AboutZenroZoText()));
        }

        [Fact]
        public async Task LogoutClearsTheUsersData()
        {
            var (questions, schemes) = await OpenAsync();
            Assert.True(await questions.UpdateRequiredProfileStaticDataAsync());
            Assert.True(await questions.UpdateQuestionSetsAsync());
            Assert.True(await schemes.UpdateSchemesAsync());

            // Both clear calls run before CloseAsync, and the next OpenAsync reopens the same
            // named store.
            questions.ClearQuestionDataForLogout();
            questions.ClearUserDataForLogout();
            Assert.True(await questions.CloseAsync());
            (questions, schemes) = await OpenAsync();

            Assert.Empty(await First(questions.UKUniversities()));
            Assert.False(await First(questions.HasQuestionSets()));
            Assert.Empty(await First(schemes.Schemes()));
            // The access token in the shared UserDefaults is expected to be cleared as well.
            Assert.Null(await First(UserDefaults.SharedUserDefaults.AccessToken()));
        }
    }
}
