/*
 * Tests of the login, sign-up and activation-code view models, built through Mvx with faked
 * feedback, question, user and task-cache services. The constructor registers these fakes again
 * for each test. The feedback fake's ShowOrHide and Details observers discard what they receive.
 * One test makes a login fail against an unreachable port and waits for the error alert.
 */
using System;
using System.Reactive;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using ObsaVik.ViewModels;
using Renledor.Services;
using Xunit;

namespace ObsaVik.Tests
{
    [Collection("UserDefaults")]
    public class LoginAndSignupTests
    {
        readonly RecordingDispatcher _dispatcher = RecordingDispatcher.Register();
        readonly Fake<IUserFeedbackService> _feedback;

        public LoginAndSignupTests()
        {
            IUserFeedbackService feedback; IQuestionService questions; IUserService users; ITaskCacheService cache;
            // The feedback fake is kept in a field so a test can add a ShowAlert handler later.
            _feedback = Fake<IUserFeedbackService>.Create(out feedback)
                .On("get_ShowOrHide", a => Observer.Create<bool>(b => { }))
                .On("get_Details", a => Observer.Create<UserFeedbackDetails>(d => { }));
            Fake<IQuestionService>.Create(out questions);
            Fake<IUserService>.Create(out users);
            Fake<ITaskCacheService>.Create(out cache);
            Mvx.RegisterSingleton(feedback);
            Mvx.RegisterSingleton(questions);
            Mvx.RegisterSingleton(users);
            Mvx.RegisterSingleton(cache);
        }

        [Theory]
        [InlineData("ann@x.org", "secret", true)]
        [InlineData("ann@x.org", "12345", false)]
        [InlineData("ann@x", "secret", false)]
        public void LoginNeedsAnEmailAddressAndAPasswordOfSixCharacters(string email, string password, bool enabled)
        {
            var vm = Mvx.IocConstruct<LoginViewModel>();
            vm.EmailAddress = email;
            vm.Password = password;

            Assert.Equal(enabled, vm.SubmitButtonEnabled);
            Assert.Equal(enabled, vm.LoginCommand.CanExecute(null));
            Assert.Equal(enabled, vm.PasswordOk(true) && vm.EmailAddressOk(true));
            // The error message is visible exactly when submitting is disabled.
            Assert.Equal(!enabled, vm.IsVisibleErrorMessage);
        }

        /// <summary>
        /// Each failing case has one bad field, and a first name of a single space counts as bad.
        /// </summary>
        [Theory]
        [InlineData(" ", "Lee", "ann@x.org", "secret", "InvalidFirstName")]
        [InlineData("Ann", "", "ann@x.org", "secret", "InvalidLastName")]
        [InlineData("Ann", "Lee", "ann@x.org", "12345", "InvalidPassword")]
        [InlineData("Ann", "Lee", "ann.x.org", "secret", "InvalidEmailAddress")]
        [InlineData("Ann", "Lee", "ann@x.org", "secret", null)]
        public void SignupNeedsEveryFieldAndNamesTheFirstBadOne(string first, string last, string email, string password, string error)
        {
            var vm = Mvx.IocConstruct<SignupViewModel>();
            vm.FirstName = first;
            vm.LastName = last;
            vm.EmailAddress = email;
            vm.Password = password;

            Assert.Equal(error == null, vm.SubmitButtonEnabled);
            Assert.Equal(error == null, vm.FirstNameOk(true) && vm.LastNameOk(true) && vm.PasswordOk(true) && vm.EmailAddressOk(true));
            Assert.Equal(error != null, vm.IsVisibleErrorMessage);
            if (error != null)
                Assert.Equal(typeof(SimpleStrings).GetField(error).GetValue(null), vm.ErrorMessage);
        }

        [Fact]
        public async Task ACodeAndUserIdHandedToTheCodeScreenAreReadyToSubmit()
        {
            await StoredDefaults.Load(BootState.ShowEnterVerficationCode);
            var vm = Mvx.IocConstruct<ActivationCodeViewModel>();

            // The code and user id passed to Init reach the view model and enable submitting
            // without further input.
            vm.Init("204633", "u9");
            vm.Start();

            Assert.Equal(("204633", "u9", true), (vm.Code, vm.UserId, vm.SubmitButtonEnabled));
        }

        [Fact]
        public async Task AnUnreachableServerShowsTheLoginErrorAndAllowsARetry()
        {
            // Port 1 on localhost is the server address, so the login request has nothing to
            // reach.
            await StoredDefaults.Load(BootState.ShowLogin, port: 1);
            // RunContinuationsAsynchronously keeps the test's continuation off the thread that
            // calls ShowAlert.
            var alert = new TaskCompletionSource<UserFeedbackDetails>(TaskCreationOptions.RunContinuationsAsynchronously);
            _feedback.On("ShowAlert", a => { alert.TrySetResult((UserFeedbackDetails)a[0]); return null; });
            var vm = Mvx.IocConstruct<LoginViewModel>();
            vm.EmailAddress = "ann@x.org";
            vm.Password = "secret";

            vm.LoginCommand.Execute(null);

            Assert.Equal(SimpleStrings.LoginUnknownErrorOccurredMessage, (await alert.Task.WaitAsync(TimeSpan.FromSeconds(20))).Message);
            // The command becomes available again once the failed login finishes; the test polls
            // for this for up to five seconds.
            Assert.True(SpinWait.SpinUntil(() => vm.LoginCommand.CanExecute(null), 5000));
            Assert.True(vm.EnableSignUp);
            // No navigation request was made after the failed login.
            Assert.Empty(_dispatcher.Requests);
        }
    }
}
