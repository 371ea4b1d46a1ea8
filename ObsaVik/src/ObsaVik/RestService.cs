/*
 * Sends the app's REST calls and image downloads, each one wrapped as an observable built by
 * Observable.FromAsync, so every subscription makes its own request. The public methods build a
 * relative path and an optional JSON body, then pass them to Call, which links cancellation tokens
 * and turns the buffered reply into the caller's response type. The image methods go through
 * DownloadAsync instead. Every request ends in the private SendAsync that takes an
 * HttpRequestMessage. It waits on the resume gate and links the suspend token, so Suspend and
 * Resume govern all requests made by the shared instance. The base address and access token are
 * read from UserDefaults when a request is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reactive.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ObsaVik.ModelTypes;
using ObsaVik.RequestTypes;
using ObsaVik.ResponseTypes;

namespace ObsaVik
{
    /// <summary>
    /// The HTTP side of IRestService against UserDefaults Scheme://Host:Port. The server stand-in
    /// (stubs/Server) follows the routes below.
    /// </summary>
    /// <remarks>
    /// Routes (bodies are each request type's JsonContent as JSON).
    /// Auth yes = header "Authorization: Bearer {accessToken}" (UserDefaults.AccessToken()).
    /// {userId} = UserDefaults.UserId() unless the request data names it.
    ///
    ///  verb   path                                  auth  body                          reply
    ///  POST   /users/signup                         no    SignupData                    {"id"}; error.details.messages.email
    ///  POST   /users/activate                       no    ActivationCodeData            {"message":{"id","userId"}}
    ///  POST   /users/{userId}/resendActivationCode  no    ResendActivationCodeData      (body not read); {userId} = data.UserId
    ///  POST   /users/login                          no    LoginCredentialsData          {"id","userId","user":{...}}
    ///  POST   /users/guest                          no    GuestUserData                 {"accessToken","id","email","userType"}
    ///  POST   /users/resetPassword                  no    ResetPasswordData             (body not read)
    ///  POST   /users/newPassword                    no    NewPasswordData               (body not read)
    ///  GET    /lists/{slug}                         yes   -                             [{"slug","data":[...]}]; slug = UKUniversitiesList,
    ///                                                                                   degreeGrouping, expectedGrades, graduationYear, gender,
    ///                                                                                   ethnicity, sexualOrientation, religion, dob
    ///  GET    /questionSets                         yes   -                             [{"id","scores","questionSets":[...]}] (scores of this user)
    ///  GET    /questionSets/{setId}/questions       yes   -                             [question...]; {setId} = QuestionsData.QuestionSetId
    ///  GET    /scenarios                            yes   -                             [{"id","slug","label","text"}]
    ///  GET    /content?filter={json}                no    ContentData as ?filter=       [{"id","slug","html","type","label","lastUpdated"}]
    ///  GET    /users/{userId}/profile               yes   -                             UserDto keys
    ///  POST   /users/{userId}/profile               yes   IUserProfile.UserProfilePostProperties (partial, merged)  (body not read)
    ///  POST   /schemes/match                        yes   -                             [scheme...] matched for the token's user
    ///  GET    /schemes/applied                      yes   -                             [scheme...] applied to by the token's user
    ///  POST   /schemes/{schemeId}/apply             yes   -                             (body not read)
    ///  POST   /tests                                yes   TestData                      {"scores":[...],"dateCompleted"} (stored for the token's user)
    ///  GET    {heroImageUrl | option imageUrl | logoImageUrl}  no  -                      image bytes with Content-Type (absolute URLs from the replies)
    /// Errors: non-2xx with {"error":{"message":"..."}} (signup: {"error":{"message","details":{"messages":{"email":["..."]}}}}).
    /// </remarks>
    public class RestService : IRestService
    {
        /// <summary>
        /// Used whenever no handler is passed. A caller-supplied handler gets a new client for that
        /// request instead.
        /// </summary>
        private static readonly HttpClient s_httpClient = new HttpClient();

        /// <summary>
        /// Guards _suspendSource and _resumed. Suspend and Resume swap both fields, and SendAsync
        /// reads them.
        /// </summary>
        private readonly object _suspendLock = new object();
        /// <summary>
        /// Suspend cancels this source. Resume replaces it once it is cancelled, because a
        /// cancelled source cannot be reset.
        /// </summary>
        private CancellationTokenSource _suspendSource = new CancellationTokenSource();
        /// <summary>
        /// Starts out completed, so requests pass straight through until the first Suspend.
        /// </summary>
        private TaskCompletionSource<bool> _resumed = Resumed();

        /// <summary>
        /// Not public, so App's CreatableTypes().EndingWith("Service") does not register a second
        /// instance.
        /// </summary>
        private RestService()
        {
        }

        /// <summary>
        /// The single instance. All callers share its suspend state and its default HttpClient.
        /// </summary>
        public static IRestService SharedRestService { get; } = new RestService();

        /// <summary>
        /// Each call comes in two forms. One takes a handler; the other passes null, which means
        /// the shared client. Signup is sent without an Authorization header.
        /// </summary>
        public IObservable<SignupResponse> PostSignupMessage(SignupData signupData, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Post, "users/signup", signupData.JsonContent, false, messageHandler, r => new SignupResponse(r));
        public IObservable<SignupResponse> PostSignupMessage(SignupData signupData) => PostSignupMessage(signupData, null);

        public IObservable<ActivationCodeResponse> PostActivationCode(ActivationCodeData activationCodeData, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Post, "users/activate", activationCodeData.JsonContent, false, messageHandler, r => new ActivationCodeResponse(r));
        public IObservable<ActivationCodeResponse> PostActivationCode(ActivationCodeData activationCodeData) => PostActivationCode(activationCodeData, null);

        /// <summary>
        /// The user id comes from the request data rather than UserDefaults. A null id becomes
        /// empty, giving the path "users//resendActivationCode".
        /// </summary>
        public IObservable<ResendActivationCodeResponse> PostResendActivationCode(ResendActivationCodeData resendActivationCodeData, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Post, "users/" + Uri.EscapeDataString(resendActivationCodeData.UserId ?? "") + "/resendActivationCode",
                 resendActivationCodeData.JsonContent, false, messageHandler, r => new ResendActivationCodeResponse(r));
        public IObservable<ResendActivationCodeResponse> PostResendActivationCode(ResendActivationCodeData resendActivationCodeData) => PostResendActivationCode(resendActivationCodeData, null);

        public IObservable<LoginResponse> PostLoginCredentials(LoginCredentialsData loginCredentialsData, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Post, "users/login", loginCredentialsData.JsonContent, false, messageHandler, r => new LoginResponse(r));
        public IObservable<LoginResponse> PostLoginCredentials(LoginCredentialsData loginCredentialsData) => PostLoginCredentials(loginCredentialsData, null);

        public IObservable<ResetPasswordResponse> PostResetPassword(ResetPasswordData resetPasswordData, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Post, "users/resetPassword", resetPasswordData.JsonContent, false, messageHandler, r => new ResetPasswordResponse(r));
        public IObservable<ResetPasswordResponse> PostResetPassword(ResetPasswordData resetPasswordData) => PostResetPassword(resetPasswordData, null);

        public IObservable<GuestUserResponse> PostGuestUser(GuestUserData guestUserData, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Post, "users/guest", guestUserData.JsonContent, false, messageHandler, r => new GuestUserResponse(r));
        public IObservable<GuestUserResponse> PostGuestUser(GuestUserData guestUserData) => PostGuestUser(guestUserData, null);

        public IObservable<NewPasswordResponse> PostNewPassword(NewPasswordData newPasswordData, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Post, "users/newPassword", newPasswordData.JsonContent, false, messageHandler, r => new NewPasswordResponse(r));
        public IObservable<NewPasswordResponse> PostNewPassword(NewPasswordData newPasswordData) => PostNewPassword(newPasswordData, null);

        /// <summary>
        /// All the list lookups share GetList, an authenticated GET of lists/{slug}. Only the slug
        /// and the response type differ.
        /// </summary>
        public IObservable<UniversitiesResponse> GetUniversities(HttpMessageHandler messageHandler) => GetList("UKUniversitiesList", messageHandler, r => new UniversitiesResponse(r));
        public IObservable<UniversitiesResponse> GetUniversities() => GetUniversities(null);

        public IObservable<GenderResponse> GetGender(HttpMessageHandler messageHandler) => GetList("gender", messageHandler, r => new GenderResponse(r));
        public IObservable<GenderResponse> GetGender() => GetGender(null);

        public IObservable<EthnicityResponse> GetEthnicity(HttpMessageHandler messageHandler) => GetList("ethnicity", messageHandler, r => new EthnicityResponse(r));
        public IObservable<EthnicityResponse> GetEthnicity() => GetEthnicity(null);

        public IObservable<SexualOrientationResponse> GetSexualOrientation(HttpMessageHandler messageHandler) => GetList("sexualOrientation", messageHandler, r => new SexualOrientationResponse(r));
        public IObservable<SexualOrientationResponse> GetSexualOrientation() => GetSexualOrientation(null);

        public IObservable<ReligionResponse> GetReligion(HttpMessageHandler messageHandler) => GetList("religion", messageHandler, r => new ReligionResponse(r));
        public IObservable<ReligionResponse> GetReligion() => GetReligion(null);

        public IObservable<BornYearResponse> GetBornYear(HttpMessageHandler messageHandler) => GetList("dob", messageHandler, r => new BornYearResponse(r));
        public IObservable<BornYearResponse> GetBornYear() => GetBornYear(null);

        public IObservable<GraduationYearResponse> GetGraduationYear(HttpMessageHandler messageHandler) => GetList("graduationYear", messageHandler, r => new GraduationYearResponse(r));
        public IObservable<GraduationYearResponse> GetGraduationYear() => GetGraduationYear(null);

        public IObservable<DegreeTypesResponse> GetDegreeTypes(HttpMessageHandler messageHandler) => GetList("degreeGrouping", messageHandler, r => new DegreeTypesResponse(r));
        public IObservable<DegreeTypesResponse> GetDegreeTypes() => GetDegreeTypes(null);

        public IObservable<DegreeGradesResponse> GetDegreeGrades(HttpMessageHandler messageHandler) => GetList("expectedGrades", messageHandler, r => new DegreeGradesResponse(r));
        public IObservable<DegreeGradesResponse> GetDegreeGrades() => GetDegreeGrades(null);

        /// <summary>
        /// Authenticated: SendAsync adds the Bearer header from UserDefaults when the request is
        /// sent.
        /// </summary>
        public IObservable<QuestionSetsResponse> GetQuestionSets(HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Get, "questionSets", null, true, messageHandler, r => new QuestionSetsResponse(r));
        public IObservable<QuestionSetsResponse> GetQuestionSets() => GetQuestionSets(null);

        /// <summary>
        /// QuestionSetId must not be null. Uri.EscapeDataString throws on null, and the path is
        /// built when this method is called, before any subscription.
        /// </summary>
        public IObservable<QuestionsResponse> GetQuestions(QuestionsData questionsData, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Get, "questionSets/" + Uri.EscapeDataString(questionsData.QuestionSetId) + "/questions", null, true, messageHandler, r => new QuestionsResponse(r));
        public IObservable<QuestionsResponse> GetQuestions(QuestionsData questionsData) => GetQuestions(questionsData, null);

        public IObservable<ScenariosResponse> GetScenarios(HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Get, "scenarios", null, true, messageHandler, r => new ScenariosResponse(r));
        public IObservable<ScenariosResponse> GetScenarios() => GetScenarios(null);

        /// <summary>
        /// A GET carries no body, so the filter goes in the query as JSON.
        /// </summary>
        public IObservable<ContentResponse> GetContent(ContentData contentData, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Get, "content?filter=" + Uri.EscapeDataString(JsonConvert.SerializeObject(contentData.JsonContent)), null, false, messageHandler, r => new ContentResponse(r));
        /// <summary>
        /// With no handler, the shared client sends it. The JSON filter is escaped as a whole: a
        /// filter that serialises to {"slug":"a b"} goes out as %7B%22slug%22%3A%22a%20b%22%7D.
        /// </summary>
        public IObservable<ContentResponse> GetContent(ContentData contentData) => GetContent(contentData, null);

        /// <summary>
        /// Fills the passed profile from the reply body before the response is emitted.
        /// </summary>
        public IObservable<UserProfileResponse> GetUserProfile(IUserProfile userProfile, HttpMessageHandler messageHandler)
        {
            // The path, and with it the user id, is built inside the lambda. Each subscription
            // therefore reads the current UserId from UserDefaults.
            return Observable.FromAsync(async cancel =>
            {
                var response = await SendAsync(HttpMethod.Get, UserPath("profile"), null, true, messageHandler, cancel);
                // Only a successful reply updates the profile. On failure the profile is left as
                // it was, but a UserProfileResponse is still built and emitted.
                if (response.IsSuccessStatusCode)
                {
                    // SendAsync buffered the body, so reading it here still leaves it readable for
                    // UserProfileResponse.
                    await userProfile.UpdateFromJsonAsync(await response.Content.ReadAsStringAsync());
                }
                return new UserProfileResponse(response);
            });
        }
        public IObservable<UserProfileResponse> GetUserProfile(IUserProfile userProfile) => GetUserProfile(userProfile, null);

        /// <summary>
        /// Unlike GetUserProfile, UserPath runs when this method is called. A subscription made
        /// later still posts to the user id read at that moment.
        /// </summary>
        public IObservable<UpdateUserProfileResponse> PostUserProfile(IUserProfile profile, HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Post, UserPath("profile"), profile.UserProfilePostProperties, true, messageHandler, r => new UpdateUserProfileResponse(r));
        public IObservable<UpdateUserProfileResponse> PostUserProfile(IUserProfile profile) => PostUserProfile(profile, null);

        public IObservable<SchemesAppliedResponse> GetSchemesApplied(HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Get, "schemes/applied", null, true, messageHandler, r => new SchemesAppliedResponse(r));
        public IObservable<SchemesAppliedResponse> GetSchemesApplied() => GetSchemesApplied(null);

        /// <summary>
        /// A POST with no body; the server matches schemes for the user named by the bearer token.
        /// </summary>
        public IObservable<MatchSchemesResponse> PostMatchSchemes(HttpMessageHandler messageHandler) =>
            Call(HttpMethod.Post, "schemes/match", null, true, messageHandler, r => new MatchSchemesResponse(r));
        public IObservable<MatchSchemesResponse> PostMatchSchemes() => PostMatchSchemes(null);

        /// <summary>
        /// Has no handler overload, so it always uses the shared client. A null schemeId throws
        /// from Uri.EscapeDataString when the method is called.
        /// </summary>
        public IObservable<ApplySchemeResponse> PostSchemeIdApply(string schemeId) =>
            Call(HttpMethod.Post, "schemes/" + Uri.EscapeDataString(schemeId) + "/apply", null, true, null, r => new ApplySchemeResponse(r));

        /// <summary>
        /// The only call that takes a caller token. Call links it with the subscription's own
        /// token, so either one cancels the post.
        /// </summary>
        public IObservable<TestResponse> PostTest(TestData testData, CancellationToken token) => PostTest(testData, null, token);
        public IObservable<TestResponse> PostTest(TestData testData, HttpMessageHandler messageHandler, CancellationToken token) =>
            Call(HttpMethod.Post, "tests", testData.JsonContent, true, messageHandler, r => new TestResponse(r), token);

        /// <summary>
        /// Not a server call: downloads each question's hero image and option images. A question
        /// with no image URL is returned as without images, one whose download failed as failed.
        /// </summary>
        public IObservable<QuestionImagesResponse> GetQuestionImages(QuestionImagesData questionImagesData, HttpMessageHandler messageHandler)
        {
            // The questions are handled one at a time, and each download is awaited before the
            // next starts. Each question ends up in exactly one of the three lists.
            return Observable.FromAsync(async cancel =>
            {
                var without = new List<Question>();
                var withImages = new List<Question>();
                var failed = new List<Question>();
                foreach (var question in questionImagesData.Questions)
                {
                    // Reports the number of questions finished so far before each one starts. For
                    // 5 questions this gives 0/5 up to 4/5, and the final report after the loop
                    // gives 5/5.
                    ImagesService.SharedImagesService.ReportImageDownloads(without.Count + withImages.Count + failed.Count, questionImagesData.Questions.Count);
                    // Only options flagged HasImage are downloaded; the others keep whatever image
                    // data they already had.
                    var options = question.Options.Where(o => o.HasImage).ToList();
                    // A question with neither a hero image nor option images is listed as without,
                    // and nothing is downloaded for it.
                    if (!question.HasImage && options.Count == 0)
                    {
                        without.Add(question);
                        continue;
                    }
                    // One failed download, hero or option, moves the whole question to failed.
                    // Images assigned before the failure stay set. For example, if the hero
                    // succeeds and the second option fails, the question is failed but its
                    // ImageData is filled.
                    try
                    {
                        if (question.HasImage)
                        {
                            var image = await DownloadAsync(question.HeroImageUrl, messageHandler, cancel);
                            question.ImageData = image.Item1;
                            question.ImageMediaType = image.Item2;
                        }
                        foreach (var option in options)
                        {
                            var image = await DownloadAsync(option.ImageUrl, messageHandler, cancel);
                            option.ImageData = image.Item1;
                            option.ImageMediaType = image.Item2;
                        }
                        withImages.Add(question);
                    }
                    catch (HttpRequestException ex)
                    {
                        // Only HttpRequestException is caught, which covers non-success statuses
                        // from EnsureSuccessStatusCode. Cancellation is not caught: it ends the
                        // whole batch and reaches the subscriber's OnError.
                        LogService.SharedLogService.Error(string.Format("Download of images for question {0} failed {1}", question.Id, ex));
                        failed.Add(question);
                    }
                }
                // The final report is always max/max, even when the last question failed. An empty
                // list reports 0/0.
                ImagesService.SharedImagesService.ReportImageDownloads(questionImagesData.Questions.Count, questionImagesData.Questions.Count);
                // Any failed question makes the response carry the download error key with an
                // empty message. All three lists are returned either way.
                return failed.Count == 0
                    ? new QuestionImagesResponse(without, withImages, failed, null, null)
                    : new QuestionImagesResponse(without, withImages, failed, string.Empty, ErrorKeys.DownloadQuestionsUnknownErrorKey);
            });
        }
        public IObservable<QuestionImagesResponse> GetQuestionImages(QuestionImagesData questionImagesData) => GetQuestionImages(questionImagesData, null);

        /// <summary>
        /// Not a server call: sets the logo on each passed scheme that has a logo URL; a scheme
        /// whose download fails keeps no logo.
        /// </summary>
        public IObservable<SchemeImagesResponse> GetSchemeImages(SchemeImagesData schemeImagesData, HttpMessageHandler messageHandler)
        {
            // Downloads run one after another. The result lists only the schemes whose logo was
            // set during this call.
            return Observable.FromAsync(async cancel =>
            {
                var withImages = new List<Scheme>();
                // Schemes without a logo URL are skipped and do not appear in the result.
                foreach (var scheme in schemeImagesData.Schemes.Where(s => s.HasLogo))
                {
                    try
                    {
                        var image = await DownloadAsync(scheme.SchemeLogoUrl, messageHandler, cancel);
                        scheme.SchemeLogoData = image.Item1;
                        scheme.SchemeLogoMediaType = image.Item2;
                        // Added only after the logo data is stored. A failed download is logged
                        // below and the scheme is left out. Cancellation is not caught and goes to
                        // OnError.
                        withImages.Add(scheme);
                    }
                    catch (HttpRequestException ex)
                    {
                        LogService.SharedLogService.Error(string.Format("Download of logo for scheme {0} failed {1}", scheme.Id, ex));
                    }
                }
                return new SchemeImagesResponse(withImages);
            });
        }
        public IObservable<SchemeImagesResponse> GetSchemeImages(SchemeImagesData schemeImagesData) => GetSchemeImages(schemeImagesData, null);

        /// <summary>
        /// Cancels the requests in flight; new requests wait until Resume.
        /// </summary>
        public void Suspend()
        {
            // Cancelling the current source aborts every in-flight request linked to it through
            // SendAsync.
            lock (_suspendLock)
            {
                _suspendSource.Cancel();
                // The gate is replaced only if it is open. A second Suspend keeps the same pending
                // gate that waiting requests already hold, so one Resume releases them all.
                if (_resumed.Task.IsCompleted)
                {
                    // Continuations run asynchronously, so the requests released by Resume do not
                    // resume inline on the thread that holds the lock.
                    _resumed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                }
            }
        }

        public void Resume()
        {
            lock (_suspendLock)
            {
                // A new source is made only after a Suspend. Calling Resume without a prior
                // Suspend keeps the live source and the requests using it.
                if (_suspendSource.IsCancellationRequested)
                {
                    _suspendSource = new CancellationTokenSource();
                }
                // TrySetResult, because the gate may already be open when Resume is called twice
                // or without a prior Suspend.
                _resumed.TrySetResult(true);
            }
        }

        public CancellationToken SuspendToken
        {
            // Read under the lock because Resume may be swapping the source at the same time.
            get { lock (_suspendLock) { return _suspendSource.Token; } }
        }

        public bool HasAccessToken
        {
            // Blocks the calling thread until UserDefaults' AccessToken observable yields its
            // first value. A null or empty token gives false.
            get { return !string.IsNullOrEmpty(UserDefaults.SharedUserDefaults.AccessToken().FirstAsync().Wait()); }
        }

        /// <summary>
        /// Builds the gate the field starts with, already completed, so the first requests do not
        /// wait.
        /// </summary>
        private static TaskCompletionSource<bool> Resumed()
        {
            var resumed = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            resumed.SetResult(true);
            return resumed;
        }

        /// <summary>
        /// Blocks until UserId yields its first value, and escapes it. User id "a/b" gives
        /// "users/a%2Fb/profile"; a null id gives "users//profile".
        /// </summary>
        private static string UserPath(string rest)
        {
            return "users/" + Uri.EscapeDataString(UserDefaults.SharedUserDefaults.UserId().FirstAsync().Wait() ?? "") + "/" + rest;
        }

        /// <summary>
        /// Shared by all list lookups: an authenticated GET with no body.
        /// </summary>
        private IObservable<TResponse> GetList<TResponse>(string slug, HttpMessageHandler messageHandler, Func<HttpResponseMessage, TResponse> create) =>
            Call(HttpMethod.Get, "lists/" + slug, null, true, messageHandler, create);

        /// <summary>
        /// One request per subscription: emits the response built from the buffered reply and
        /// completes; a failure to reach the server goes to OnError.
        /// </summary>
        private IObservable<TResponse> Call<TResponse>(HttpMethod method, string path, IDictionary<string, object> body, bool authenticated,
                                                       HttpMessageHandler messageHandler, Func<HttpResponseMessage, TResponse> create,
                                                       CancellationToken token = default(CancellationToken))
        {
            // cancel is FromAsync's token, triggered when the subscription is disposed. token is
            // the caller's. The linked source stops the request on either one.
            return Observable.FromAsync(async cancel =>
            {
                using (var source = CancellationTokenSource.CreateLinkedTokenSource(cancel, token))
                {
                    // create receives the reply after SendAsync has buffered its content, whatever
                    // the status code. Only failures to send reach OnError.
                    return create(await SendAsync(method, path, body, authenticated, messageHandler, source.Token));
                }
            });
        }

        private Task<HttpResponseMessage> SendAsync(HttpMethod method, string path, IDictionary<string, object> body, bool authenticated,
                                                    HttpMessageHandler messageHandler, CancellationToken token)
        {
            var defaults = UserDefaults.SharedUserDefaults;
            var request = new HttpRequestMessage(method, new Uri(new UriBuilder(defaults.Scheme, defaults.Host, defaults.Port).Uri, path));
            if (body != null)
            {
                // Only calls that pass a body get content. GETs and the body-less POSTs send none.
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            }
            if (authenticated)
            {
                // The token is read when the request is sent, blocking until AccessToken yields
                // its first value.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", defaults.AccessToken().FirstAsync().Wait());
            }
            return SendAsync(request, messageHandler, token);
        }

        /// <summary>
        /// Takes an absolute URL from the replies rather than a path under the configured host. The
        /// media type is null when the reply has no Content-Type.
        /// </summary>
        private async Task<Tuple<byte[], string>> DownloadAsync(string url, HttpMessageHandler messageHandler, CancellationToken token)
        {
            var response = await SendAsync(new HttpRequestMessage(HttpMethod.Get, url), messageHandler, token);
            // Turns a non-success status into an HttpRequestException, which the image loops catch
            // to mark a question as failed or to skip a logo.
            response.EnsureSuccessStatusCode();
            return Tuple.Create(await response.Content.ReadAsByteArrayAsync(), response.Content.Headers.ContentType?.MediaType);
        }

        /// <summary>
        /// Waits while suspended, and is cancelled by Suspend. The reply is buffered so the
        /// response types' async parsers have finished when the response is built.
        /// </summary>
        private async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, HttpMessageHandler messageHandler, CancellationToken token)
        {
            Task resumed;
            lock (_suspendLock)
            {
                // The gate is captured under the lock but awaited outside it, so Suspend and
                // Resume are never blocked by waiting requests.
                resumed = _resumed.Task;
            }
            // SuspendToken is read only after the gate opens. A Suspend that lands in between
            // therefore cancels the request at once instead of letting it through.
            await resumed;
            // The request, and the content it owns, is disposed once the send finishes or fails.
            using (request)
            using (var source = CancellationTokenSource.CreateLinkedTokenSource(token, SuspendToken))
            {
                // disposeHandler is false, so the caller's handler stays usable after this client
                // is done with it.
                var client = messageHandler == null ? s_httpClient : new HttpClient(messageHandler, false);
                var response = await client.SendAsync(request, source.Token);
                await response.Content.LoadIntoBufferAsync();
                return response;
            }
        }
    }
}
