/*
 * Tests the shared REST service by passing a recording HttpMessageHandler into each call, so
 * requests are captured and replies scripted without a network. The constructor registers a no-op
 * logger if none exists, plus a storage service whose defaults point at localhost port 5080 over
 * http. It then reloads the shared user defaults from that storage so the URLs in the assertions
 * use that endpoint. Each test checks the method, URL, headers or body sent, and whether the reply
 * becomes result fields, a failed result or an error on the observable. The UserDefaults
 * collection keeps these tests serial with the other class that changes the shared defaults.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.RequestTypes;
using Xunit;

namespace ObsaVik.Tests
{
    /// <summary>RestService against a recording handler; the endpoint comes in through UserDefaults.UpdateFromFactory.</summary>
    [Collection("UserDefaults")]
    public class RestServiceTests
    {
        /// <summary>
        /// Records each request with its body as a string, or null when it has no content, then
        /// returns whatever the reply function builds. An exception thrown by that function escapes
        /// SendAsync as a failed send.
        /// </summary>
        class Handler : HttpMessageHandler
        {
            readonly Func<HttpRequestMessage, HttpResponseMessage> _reply;
            public readonly List<Tuple<HttpRequestMessage, string>> Requests = new List<Tuple<HttpRequestMessage, string>>();
            public Handler(Func<HttpRequestMessage, HttpResponseMessage> reply) { _reply = reply; }
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken token)
            {
                Requests.Add(Tuple.Create(request, request.Content == null ? null : await request.Content.ReadAsStringAsync()));
                return _reply(request);
            }
        }

        class Storage : IUserDefaultsStorageService
        {
            public Task<bool> Persist(UserDefaultProperties userDefaults) => Task.FromResult(true);
            /// <summary>
            /// Returns the fixed endpoint but copies the current boot and user states from the
            /// shared defaults, blocking on the first value of each, so reloading keeps them.
            /// </summary>
            public Task<UserDefaultProperties> Get() => Task.FromResult(new UserDefaultProperties
            {
                Scheme = "http", Host = "localhost", Port = 5080,
                BootState = UserDefaults.SharedUserDefaults.BootState().FirstAsync().Wait(),
                UserState = UserDefaults.SharedUserDefaults.UserState().FirstAsync().Wait()
            });
        }

        class Log : ILogService
        {
            public void Error(string msg) { }
            public void Warning(string msg) { }
            public void Info(string msg) { }
        }

        static HttpResponseMessage Json(HttpStatusCode code, string json) =>
            new HttpResponseMessage(code) { Content = new StringContent(json) };

        /// <summary>
        /// The singleton is shared by every test, so state such as the access token carries over
        /// between them.
        /// </summary>
        readonly IRestService _rest = RestService.SharedRestService;

        public RestServiceTests()
        {
            // Keeps a logger registered by an earlier test instead of replacing it.
            if (!Mvx.CanResolve(typeof(ILogService))) Mvx.RegisterSingleton<ILogService>(new Log());
            Mvx.RegisterSingleton<IUserDefaultsStorageService>(new Storage());
            // Blocks until the shared defaults have reloaded from Storage, so the endpoint is in
            // place before the test runs.
            UserDefaults.SharedUserDefaults.UpdateFromFactory().Wait();
        }

        [Fact]
        public async Task LoginPostsCredentialsAndParsesTheReply()
        {
            var handler = new Handler(r => Json(HttpStatusCode.OK,
                "{\"id\":\"tok1\",\"userId\":\"u1\",\"user\":{\"firstName\":\"Ann\",\"lastName\":\"Lee\",\"email\":\"ann@x.org\",\"activated\":true}}"));

            var res = await _rest.PostLoginCredentials(new LoginCredentialsData { Email = "ann@x.org", Password = "secret1" }, handler).ToTask();

            var sent = Assert.Single(handler.Requests);
            Assert.Equal(HttpMethod.Post, sent.Item1.Method);
            // Login posts to /users/login with no Authorization header.
            Assert.Equal("http://localhost:5080/users/login", sent.Item1.RequestUri.ToString());
            Assert.Null(sent.Item1.Headers.Authorization);
            // The body carries the credentials plus a fixed ttl field.
            Assert.Equal("{\"email\":\"ann@x.org\",\"password\":\"secret1\",\"ttl\":31536000}", sent.Item2);
            Assert.True(res.Success);
            // The reply's id becomes AccessToken, userId becomes UserId, and user.email becomes
            // EmailAddress.
            Assert.Equal(new[] { "tok1", "u1", "ann@x.org" }, new[] { res.AccessToken, res.UserId, res.EmailAddress });
            Assert.True(res.Activated);
        }

        [Fact]
        public async Task AuthenticatedCallCarriesTokenAndSetIdInUrl()
        {
            // Stores the token in memory only, without persisting it.
            UserDefaults.SharedUserDefaults.UpdateAccessToken("tok2", persist: false);
            var handler = new Handler(r => Json(HttpStatusCode.OK,
                "[{\"id\":\"1.1\",\"questionSetId\":\"num-full\",\"options\":[{\"label\":\"12\",\"index\":0},{\"label\":\"15\",\"index\":-1}]}]"));

            var res = await _rest.GetQuestions(new QuestionsData { QuestionSetId = "num-full" }, handler).ToTask();

            var sent = Assert.Single(handler.Requests).Item1;
            // The question set id goes into the path, and the token is sent as a Bearer header.
            Assert.Equal("http://localhost:5080/questionSets/num-full/questions", sent.RequestUri.ToString());
            Assert.Equal("Bearer tok2", sent.Headers.Authorization.ToString());
            Assert.True(_rest.HasAccessToken);
            Assert.True(res.Success);
            Assert.Equal(2, Assert.Single(res.Questions).Options.Count);
            // Clears the token again so later tests on the shared service start without one.
            UserDefaults.SharedUserDefaults.UpdateAccessToken(string.Empty, persist: false);
        }

        [Fact]
        public async Task ErrorStatusGivesFailureWithServerMessage()
        {
            var handler = new Handler(r => Json(HttpStatusCode.Unauthorized, "{\"error\":{\"message\":\"Wrong email or password\"}}"));

            var res = await _rest.PostLoginCredentials(new LoginCredentialsData { Email = "a@x.org", Password = "nope12" }, handler).ToTask();

            Assert.False(res.Success);
            // An error status still produces a result rather than an error on the observable,
            // carrying the status and the server's error.message.
            Assert.Equal(HttpStatusCode.Unauthorized, res.StatusCode);
            Assert.Equal("Wrong email or password", res.ErrorMessage);
        }

        [Fact]
        public async Task TransportFailureGoesToOnError()
        {
            var handler = new Handler(r => throw new HttpRequestException("connection refused"));

            // A handler exception is not turned into a result. It reaches OnError, so the task
            // throws it.
            await Assert.ThrowsAsync<HttpRequestException>(() => _rest.GetScenarios(handler).ToTask());
        }

        [Fact]
        public async Task SuccessfulRepliesWithoutTheirKeysFailOrReachOnError()
        {
            // A 200 reply lacking the expected keys gives a result with Success false for
            // activation.
            var activation = await _rest.PostActivationCode(new ActivationCodeData { ActivationCode = "123456", UserId = "u1" },
                new Handler(r => Json(HttpStatusCode.OK, "{}"))).ToTask();
            Assert.False(activation.Success);

            // For the applied schemes list, an element without its keys instead surfaces as a
            // KeyNotFoundException on the observable.
            await Assert.ThrowsAsync<KeyNotFoundException>(() => _rest.GetSchemesApplied(new Handler(r => Json(HttpStatusCode.OK, "[{}]"))).ToTask());
        }

        [Fact]
        public async Task QuestionImagesAreDownloadedAndFailuresKept()
        {
            // Every image URL answers 200 with three PNG bytes, except /images/missing.png, which
            // answers 404.
            var handler = new Handler(r => r.RequestUri.AbsolutePath == "/images/missing.png"
                ? new HttpResponseMessage(HttpStatusCode.NotFound)
                : new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(new byte[] { 1, 2, 3 }) { Headers = { { "Content-Type", "image/png" } } } });
            Func<string, string, Question> question = (hero, option) => new Question
            {
                HeroImageUrl = hero,
                Options = new List<Question.Option> { new Question.Option { ImageUrl = option }, new Question.Option() }
            };
            // plain has no URLs and makes no requests. good and broken have two URLs each, giving
            // the four requests counted below. The second option of each has no URL and is
            // skipped.
            var plain = question(null, null);
            var good = question("http://localhost:5080/images/q1.png", "http://localhost:5080/images/o1.png");
            var broken = question("http://localhost:5080/images/q2.png", "http://localhost:5080/images/missing.png");

            var res = await _rest.GetQuestionImages(new QuestionImagesData { Questions = new List<Question> { plain, good, broken } }, handler).ToTask();

            Assert.Equal(4, handler.Requests.Count);
            // Each question lands in one list: without images, with images, or with a failed
            // download. The failed download makes Success false.
            Assert.Same(plain, Assert.Single(res.QuestionsWithoutImages));
            Assert.Same(good, Assert.Single(res.QuestionsWithImages));
            Assert.Same(broken, Assert.Single(res.QuestionsWithFailedDownloads));
            Assert.False(res.Success);
            // Downloaded bytes are stored on the option object itself, and the response's
            // Content-Type on the question's ImageMediaType.
            Assert.Equal(new byte[] { 1, 2, 3 }, good.Options[0].ImageData);
            Assert.Equal("image/png", good.ImageMediaType);
        }

        [Fact]
        public async Task SchemeLogosAreSetOnThePassedSchemes()
        {
            var handler = new Handler(r => new HttpResponseMessage(HttpStatusCode.OK) { Content = new ByteArrayContent(new byte[] { 7 }) { Headers = { { "Content-Type", "image/jpeg" } } } });
            var withLogo = new Scheme { SchemeLogoUrl = "http://localhost:5080/images/logo17.png" };

            var res = await _rest.GetSchemeImages(new SchemeImagesData { Schemes = new[] { withLogo, new Scheme() } }, handler).ToTask();

            // Only the scheme with a logo URL is fetched, and the bytes and media type are written
            // onto that same passed object.
            Assert.Single(handler.Requests);
            Assert.Same(withLogo, Assert.Single(res.SchemesWithImages));
            Assert.Equal(new byte[] { 7 }, withLogo.SchemeLogoData);
            Assert.Equal("image/jpeg", withLogo.SchemeLogoMediaType);
        }
    }
}
