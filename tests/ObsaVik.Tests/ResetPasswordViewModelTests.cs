using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http;
using System.Reactive.Linq;
using MvvmCross.Core.ViewModels;
using ObsaVik.RequestTypes;
using ObsaVik.ResponseTypes;
using ObsaVik.ViewModels;
using Renledor.Services;
using Xunit;

namespace ObsaVik.Tests
{
    public class ResetPasswordViewModelTests
    {
        readonly RecordingDispatcher _dispatcher = RecordingDispatcher.Register();
        readonly Fake<IRestService> _rest;
        readonly Fake<IUserFeedbackService> _feedback;
        readonly Fake<IConfigurationService> _configuration;
        readonly ResetPasswordViewModel _vm;

        public ResetPasswordViewModelTests()
        {
            IRestService rest; IUserFeedbackService feedback; IConfigurationService configuration;
            _rest = Fake<IRestService>.Create(out rest);
            _feedback = Fake<IUserFeedbackService>.Create(out feedback);
            _configuration = Fake<IConfigurationService>.Create(out configuration);
            _vm = new ResetPasswordViewModel(feedback, configuration, rest);
        }

        UserFeedbackDetails Alert() => (UserFeedbackDetails)_feedback.Calls.Single(c => c.Item1 == "ShowAlert").Item2[0];

        [Theory]
        [InlineData("ann@", false)]
        [InlineData("ann@x.org", true)]
        public void SubmitNeedsAValidEmailAddress(string email, bool enabled)
        {
            _vm.EmailAddress = email;

            Assert.Equal(enabled, _vm.SubmitButtonEnabled);
            Assert.Equal(enabled, _vm.ResetPasswordAndRedirectCommand.CanExecute(null));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void SubmitPostsTheAddressThenGoesToTheCodeEntryOrBackToLogin(bool useEmailLinks)
        {
            _configuration.On("get_UseEmailLinks", a => useEmailLinks);
            _rest.On("PostResetPassword", a => Observable.Return(new ResetPasswordResponse(new HttpResponseMessage(HttpStatusCode.OK))));
            _vm.EmailAddress = "ann@x.org";

            _vm.ResetPasswordAndRedirectCommand.Execute(null);

            Assert.Equal("ann@x.org", ((ResetPasswordData)_rest.Calls.Single().Item2[0]).Email);
            Assert.Equal(SimpleStrings.ResetPasswordTitle, Alert().Title);
            Assert.Empty(_dispatcher.Requests);
            Alert().OkAction();
            if (useEmailLinks)
            {
                Assert.IsType<MvxClosePresentationHint>(Assert.Single(_dispatcher.Hints));
            }
            else
            {
                var request = Assert.Single(_dispatcher.Requests);
                Assert.Equal(typeof(NewPasswordViewModel), request.ViewModelType);
                Assert.Equal("ann@x.org", request.ParameterValues["email"]);
                Assert.Equal("popOnceAndPush", request.PresentationValues["navigationMode"]);
            }
        }

        [Fact]
        public async Task ARejectedOrFailedRequestShowsTheErrorAndAllowsAnotherTry()
        {
            var reply = new HttpResponseMessage(HttpStatusCode.NotFound) { Content = new StringContent("{\"error\":{\"message\":\"No such user\"}}") };
            await reply.Content.LoadIntoBufferAsync();
            _rest.On("PostResetPassword", a => Observable.Return(new ResetPasswordResponse(reply)));
            _vm.EmailAddress = "ann@x.org";

            _vm.ResetPasswordAndRedirectCommand.Execute(null);

            Assert.Equal("No such user", Alert().Message);
            Assert.True(_vm.ResetPasswordAndRedirectCommand.CanExecute(null));
            Assert.False(_vm.ShowNetworkSpinner);

            _feedback.Calls.Clear();
            _rest.On("PostResetPassword", a => Observable.Throw<ResetPasswordResponse>(new HttpRequestException("down")));
            _vm.ResetPasswordAndRedirectCommand.Execute(null);

            Assert.Equal(SimpleStrings.ResetPasswordUnknownErrorOccurredErrorMessage, Alert().Message);
            Assert.True(_vm.ResetPasswordAndRedirectCommand.CanExecute(null));
            Assert.Empty(_dispatcher.Requests);
        }
    }
}
