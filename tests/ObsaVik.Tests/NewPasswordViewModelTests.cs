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
    public class NewPasswordViewModelTests
    {
        readonly RecordingDispatcher _dispatcher = RecordingDispatcher.Register();
        readonly Fake<IRestService> _rest;
        readonly Fake<IUserFeedbackService> _feedback;
        readonly NewPasswordViewModel _vm;

        public NewPasswordViewModelTests()
        {
            IRestService rest; IUserFeedbackService feedback;
            _rest = Fake<IRestService>.Create(out rest);
            _feedback = Fake<IUserFeedbackService>.Create(out feedback);
            _vm = new NewPasswordViewModel(feedback, rest);
        }

        [Theory]
        [InlineData("secret1", "secret1", true)]
        [InlineData("secret1", "secret2", false)]
        [InlineData("short", "short", false)]
        public void SubmitNeedsAnAcceptablePasswordTypedTwice(string password, string repeat, bool enabled)
        {
            _vm.Init("tok-9", "ann@x.org");
            _vm.Password = password;
            _vm.RepeatPassword = repeat;

            Assert.Equal(enabled, _vm.SubmitButtonEnabled);
            Assert.Equal(enabled, _vm.SubmitCommand.CanExecute(null));
        }

        [Fact]
        public void SubmitSendsTheLinkTokenAndClosesOnceAccepted()
        {
            _rest.On("PostNewPassword", a => Observable.Return(new NewPasswordResponse(new HttpResponseMessage(HttpStatusCode.OK))));
            _vm.Init("tok-9");
            _vm.EmailAddress = "ann@x.org";
            _vm.Password = _vm.RepeatPassword = "secret1";

            _vm.SubmitCommand.Execute(null);

            var sent = (NewPasswordData)_rest.Calls.Single().Item2[0];
            Assert.Equal(new[] { "ann@x.org", "tok-9", "secret1" }, new[] { sent.Email, sent.ResetToken, sent.Password });
            var alert = (UserFeedbackDetails)_feedback.Calls.Single().Item2[0];
            Assert.Equal(SimpleStrings.NewPasswordTitle, alert.Title);
            alert.OkAction();
            Assert.Same(_vm, Assert.IsType<MvxClosePresentationHint>(Assert.Single(_dispatcher.Hints)).ViewModelToClose);
        }

        [Fact]
        public async Task AWrongCodeShowsTheServersMessageAndAllowsAnotherTry()
        {
            var reply = new HttpResponseMessage(HttpStatusCode.BadRequest) { Content = new StringContent("{\"error\":{\"message\":\"Invalid reset code\"}}") };
            await reply.Content.LoadIntoBufferAsync();
            _rest.On("PostNewPassword", a => Observable.Return(new NewPasswordResponse(reply)));
            _vm.Init(null, "ann@x.org");
            _vm.ResetToken = "1234";
            _vm.Password = _vm.RepeatPassword = "secret1";

            _vm.SubmitCommand.Execute(null);

            Assert.Equal("Invalid reset code", ((UserFeedbackDetails)_feedback.Calls.Single().Item2[0]).Message);
            Assert.True(_vm.SubmitCommand.CanExecute(null));
            Assert.Empty(_dispatcher.Hints);
        }
    }
}
