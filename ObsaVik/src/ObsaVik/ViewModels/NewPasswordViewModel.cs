using DORTALIX;
using DORTALIX.Commands;
using ObsaVik.RequestTypes;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// Finishes a password reset: the e-mail address, the reset code (or the token of the e-mailed
    /// link) and the new password typed twice. Once the server accepts it the user is told to log
    /// in and the screen closes.
    /// </summary>
    public class NewPasswordViewModel : BasePasswordViewModel
    {
        string _resetToken;
        string _password;
        string _repeatPassword;

        public NewPasswordViewModel(IUserFeedbackService userFeedbackPlugin)
            : base(userFeedbackPlugin)
        {
        }

        /// <summary>
        /// token comes from the reset link; the reset password screen passes the e-mail address
        /// instead, and the user types the code.
        /// </summary>
        public void Init(string token, string email = null)
        {
            ResetToken = token;
            EmailAddress = email;
        }

        public string ResetToken
        {
            get { return _resetToken; }
            set { SetProperty(ref _resetToken, value); SubmitButtonEnabled = CanSubmit(); }
        }

        public string Password
        {
            get { return _password; }
            set { SetProperty(ref _password, value); SubmitButtonEnabled = CanSubmit(); }
        }

        public string RepeatPassword
        {
            get { return _repeatPassword; }
            set { SetProperty(ref _repeatPassword, value); SubmitButtonEnabled = CanSubmit(); }
        }

        /// <summary>
        /// A valid address, a code, an acceptable password and the same password again.
        /// </summary>
        protected override bool CanSubmit()
        {
            return EmailUtility.IsValidEmailAddress(EmailAddress)
                && !string.IsNullOrWhiteSpace(_resetToken)
                && ValidationUtility.IsAcceptablePassword(_password)
                && _password == _repeatPassword;
        }

        public OneTimeCommand SubmitCommand
        {
            get { return Command; }
        }

        protected override void Submit()
        {
            var data = new NewPasswordData { Email = EmailAddress, ResetToken = ResetToken.Trim(), Password = Password };
            Post(RestService.SharedRestService.PostNewPassword(data), SimpleStrings.NewPasswordTitle, SimpleStrings.NewPasswordMessage,
                 () => Close(this), "new password", SimpleStrings.NewPasswordUnknownErrorOccurredErrorMessage);
        }
    }
}
