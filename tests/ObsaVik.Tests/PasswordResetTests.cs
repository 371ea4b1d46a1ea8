/*
 * Drives the password reset screens against a real HTTP listener on a free localhost port, so the
 * JSON each command posts, and the alerts and navigation that follow, can be checked end to end.
 * The constructor registers fake feedback and configuration services, starts the listener and its
 * Serve loop, then loads stored defaults with that port. Dispose closes the listener, which ends
 * Serve. Each test sets _status and _reply before running a command, calls NextAlert before
 * executing it, and reads what was posted from _posted and the navigation from the recording
 * dispatcher. The UserDefaults collection keeps these tests from running in parallel with the
 * other classes in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using ObsaVik.ViewModels;
using Renledor.Services;
using Xunit;

namespace ObsaVik.Tests
{
    /// <summary>The reset screens post through RestService.SharedRestService to a listener on localhost.</summary>
    [Collection("UserDefaults")]
    public sealed class PasswordResetTests : IDisposable
    {
        readonly RecordingDispatcher _dispatcher = RecordingDispatcher.Register();
        readonly HttpListener _listener = new HttpListener();
        /// <summary>
        /// One entry per request: the URL path and the raw body joined by a space, for example
        /// /users/resetPassword followed by its JSON.
        /// </summary>
        readonly List<string> _posted = new List<string>();
        readonly Fake<IUserFeedbackService> _feedback;
        readonly Fake<IConfigurationService> _configuration;
        /// <summary>
        /// Serve reads _status and _reply at every request, so a test changes them before executing
        /// a command to make the server reject it.
        /// </summary>
        HttpStatusCode _status = HttpStatusCode.OK;
        string _reply = "{}";

        public PasswordResetTests()
        {
            IUserFeedbackService feedback; IConfigurationService configuration;
            _feedback = Fake<IUserFeedbackService>.Create(out feedback);
            _configuration = Fake<IConfigurationService>.Create(out configuration);
            Mvx.RegisterSingleton(feedback);
            Mvx.RegisterSingleton(configuration);
            // Binding to port 0 lets the OS choose a free port. The probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _listener.Prefixes.Add("http://localhost:" + port + "/");
            _listener.Start();
            // Serve is started without awaiting and keeps running until the listener is closed.
            Serve();
            // Loads the login boot state with the chosen port, blocking until done, so requests go
            // to this listener before any test runs.
            StoredDefaults.Load(BootState.ShowLogin, port).Wait();
        }

        /// <summary>Keeps each request's path and body and answers with _status and _reply.</summary>
        async void Serve()
        {
            try
            {
                while (true)
                {
                    // GetContextAsync throws once Dispose closes the listener, and the empty catch
                    // below turns that into the end of the loop.
                    var context = await _listener.GetContextAsync();
                    // The body is read fully before answering, so the recorded entry holds the
                    // whole JSON.
                    _posted.Add(context.Request.Url.AbsolutePath + " " + await new StreamReader(context.Request.InputStream).ReadToEndAsync());
                    context.Response.StatusCode = (int)_status;
                    var body = Encoding.UTF8.GetBytes(_reply);
                    await context.Response.OutputStream.WriteAsync(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        public void Dispose() => _listener.Close();

        Task<UserFeedbackDetails> NextAlert(string method = "ShowAlert")
        {
            // RunContinuationsAsynchronously keeps the awaiting test from resuming synchronously
            // inside TrySetResult, that is, inside the view model's call to the feedback service.
            var alert = new TaskCompletionSource<UserFeedbackDetails>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The handler completes the task with the first argument of the first matching call.
            // TrySetResult ignores later calls, and returning null answers the fake call. It must
            // be registered before the command runs, or the alert would be missed.
            _feedback.On(method, a => { alert.TrySetResult((UserFeedbackDetails)a[0]); return null; });
            // Fails with a TimeoutException if the alert has not come after 20 seconds.
            return alert.Task.WaitAsync(TimeSpan.FromSeconds(20));
        }

        /// <summary>
        /// "short" has five characters and fails even when repeated exactly. "secret1" has seven
        /// and passes only when both fields match.
        /// </summary>
        [Theory]
        [InlineData("secret1", "secret1", true)]
        [InlineData("secret1", "secret2", false)]
        [InlineData("short", "short", false)]
        public void NewPasswordNeedsAnAcceptablePasswordTypedTwice(string password, string repeat, bool enabled)
        {
            var vm = Mvx.IocConstruct<NewPasswordViewModel>();
            vm.Init("tok-9", "ann@x.org");
            vm.Password = password;
            vm.RepeatPassword = repeat;

            Assert.Equal(enabled, vm.SubmitButtonEnabled);
            Assert.Equal(enabled, vm.SubmitCommand.CanExecute(null));
        }

        /// <summary>
        /// "ann@" has nothing after the at sign and keeps the button off.
        /// </summary>
        [Theory]
        [InlineData("ann@", false)]
        [InlineData("ann@x.org", true)]
        public void ResetNeedsAValidEmailAddress(string email, bool enabled)
        {
            var vm = Mvx.IocConstruct<ResetPasswordViewModel>();
            vm.EmailAddress = email;

            Assert.Equal(enabled, vm.SubmitButtonEnabled);
            Assert.Equal(enabled, vm.ResetPasswordAndRedirectCommand.CanExecute(null));
        }

        [Fact]
        public async Task NewPasswordSendsTheLinkTokenAndClosesOnceAccepted()
        {
            var vm = Mvx.IocConstruct<NewPasswordViewModel>();
            // Init gets only the token here. The address is typed afterwards and still ends up in
            // the posted body.
            vm.Init("tok-9");
            vm.EmailAddress = "ann@x.org";
            vm.Password = vm.RepeatPassword = "secret1";
            // The success alert goes through ShowLink, not ShowAlert.
            var alert = NextAlert("ShowLink");

            vm.SubmitCommand.Execute(null);

            Assert.Equal(SimpleStrings.NewPasswordTitle, (await alert).Title);
            // Exactly one request reaches the listener, carrying the typed address, the token from
            // Init and the password.
            Assert.Equal("/users/newPassword {\"email\":\"ann@x.org\",\"resetToken\":\"tok-9\",\"password\":\"secret1\"}", Assert.Single(_posted));
            (await alert).OkAction();
            Assert.Same(vm, Assert.IsType<MvxClosePresentationHint>(Assert.Single(_dispatcher.Hints)).ViewModelToClose);
        }

        [Theory]
        [InlineData(false, ",\"method\":\"code\"")]
        [InlineData(true, "")]
        public async Task ResetPostsTheAddressThenGoesToTheCodeEntryOrBackToLogin(bool useEmailLinks, string method)
        {
            // The configuration fake answers the UseEmailLinks getter, which decides both the
            // posted body and where OK leads.
            _configuration.On("get_UseEmailLinks", a => useEmailLinks);
            var vm = Mvx.IocConstruct<ResetPasswordViewModel>();
            vm.EmailAddress = "ann@x.org";
            var alert = NextAlert("ShowLink");

            vm.ResetPasswordAndRedirectCommand.Execute(null);

            Assert.Equal(SimpleStrings.ResetPasswordTitle, (await alert).Title);
            // Without email links the body adds "method":"code"; with them it holds only the
            // address.
            Assert.Equal("/users/resetPassword {\"email\":\"ann@x.org\"" + method + "}", Assert.Single(_posted));
            // No navigation happens until the alert's OK action runs.
            Assert.Empty(_dispatcher.Requests);
            (await alert).OkAction();
            if (useEmailLinks)
            {
                Assert.IsType<MvxClosePresentationHint>(Assert.Single(_dispatcher.Hints));
            }
            else
            {
                // Code entry: the new password screen opens with the address as its email
                // parameter and popOnceAndPush navigation.
                var request = Assert.Single(_dispatcher.Requests);
                Assert.Equal(typeof(NewPasswordViewModel), request.ViewModelType);
                Assert.Equal("ann@x.org", request.ParameterValues["email"]);
                Assert.Equal("popOnceAndPush", request.PresentationValues["navigationMode"]);
            }
        }

        [Fact]
        public async Task ARejectedOrFailedRequestShowsTheErrorAndAllowsAnotherTry()
        {
            // A 404 whose body has error.message makes the alert show that server text.
            _status = HttpStatusCode.NotFound;
            _reply = "{\"error\":{\"message\":\"No such user\"}}";
            var vm = Mvx.IocConstruct<ResetPasswordViewModel>();
            vm.EmailAddress = "ann@x.org";
            var alert = NextAlert();

            vm.ResetPasswordAndRedirectCommand.Execute(null);

            Assert.Equal("No such user", (await alert).Message);
            // The command becomes executable again within five seconds so the user can retry, and
            // the spinner is off by then.
            Assert.True(SpinWait.SpinUntil(() => vm.ResetPasswordAndRedirectCommand.CanExecute(null), 5000));
            Assert.False(vm.ShowNetworkSpinner);

            // Pointing the defaults at port 1, which this listener does not serve, makes the next
            // request fail in transport rather than with a status. The alert then falls back to
            // the generic reset error.
            await StoredDefaults.Load(BootState.ShowLogin, port: 1);
            alert = NextAlert();
            vm.ResetPasswordAndRedirectCommand.Execute(null);

            Assert.Equal(SimpleStrings.ResetPasswordUnknownErrorOccurredErrorMessage, (await alert).Message);
            Assert.True(SpinWait.SpinUntil(() => vm.ResetPasswordAndRedirectCommand.CanExecute(null), 5000));
            // Neither failure navigates anywhere.
            Assert.Empty(_dispatcher.Requests);
        }
    }
}
