using DORTALIX;
using DORTALIX.Commands;
using ObsaVik.RequestTypes;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// Asks the server to send a password reset to the e-mail address given, then goes on to
    /// where the reset is finished: the new password screen when the reset comes as a code, back
    /// to login when it comes as a link in the e-mail.
    /// </summary>
    public class ResetPasswordViewModel : BasePasswordViewModel
    {
        IConfigurationService _configurationService;

        public ResetPasswordViewModel(IUserFeedbackService userFeedbackPlugin, IConfigurationService configurationService)
            : base(userFeedbackPlugin)
        {
            _configurationService = configurationService;
        }

        protected override bool CanSubmit()
        {
            return EmailUtility.IsValidEmailAddress(EmailAddress);
        }

        public OneTimeCommand ResetPasswordAndRedirectCommand
        {
            get { return Command; }
        }

        protected override void Submit()
        {
            var email = EmailAddress;
            Post(RestService.SharedRestService.PostResetPassword(new ResetPasswordData { Email = email }), SimpleStrings.ResetPasswordTitle,
                 SimpleStrings.ResetPasswordMessage, () => Redirect(email), "reset password", SimpleStrings.ResetPasswordUnknownErrorOccurredErrorMessage);
        }

        void Redirect(string email)
        {
            if (_configurationService.UseEmailLinks)
            {
                Close(this);
            }
            else
            {
                // The code entry replaces this screen, so back leads to login.
                ShowViewModel<NewPasswordViewModel>(new { email }, ViewModelConstants.NavigationModePopOnceAndPushBundle);
            }

            _disposeBag.Dispose();
            _disposeBag = new DisposeBag();
        }
    }
}
