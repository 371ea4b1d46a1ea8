using System;
using DORTALIX;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using ObsaVik.RequestTypes;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// Finishes a password reset: the e-mail address, the reset code (or the token of the e-mailed
    /// link) and the new password typed twice. Once the server accepts it the user is told to log
    /// in and the screen closes.
    /// </summary>
    public class NewPasswordViewModel : DortalixViewModel
    {
        IUserFeedbackService _userFeedbackPlugin;
        IRestService _restService;
        DisposeBag _disposeBag = new DisposeBag();
        string _emailAddress;
        string _resetToken;
        string _password;
        string _repeatPassword;
        bool _submitButtonEnabled;
        bool _showNetworkSpinner;
        OneTimeCommand _submitCommand;

        public NewPasswordViewModel(IUserFeedbackService userFeedbackPlugin)
            : this(userFeedbackPlugin, RestService.SharedRestService)
        {
        }

        internal NewPasswordViewModel(IUserFeedbackService userFeedbackPlugin, IRestService restService)
        {
            _userFeedbackPlugin = userFeedbackPlugin;
            _restService = restService;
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

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); SubmitButtonEnabled = CanSubmit(); }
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
        bool CanSubmit()
        {
            return EmailUtility.IsValidEmailAddress(_emailAddress)
                && !string.IsNullOrWhiteSpace(_resetToken)
                && ValidationUtility.IsAcceptablePassword(_password)
                && _password == _repeatPassword;
        }

        public bool SubmitButtonEnabled
        {
            get { return _submitButtonEnabled; }
            set
            {
                if (SetProperty(ref _submitButtonEnabled, value))
                    SubmitCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ShowNetworkSpinner
        {
            get { return _showNetworkSpinner; }
            set { SetProperty(ref _showNetworkSpinner, value); }
        }

        public OneTimeCommand SubmitCommand
        {
            get
            {
                return _submitCommand ?? (_submitCommand = new OneTimeCommand(new DelegateCommand(PostNewPassword, () => SubmitButtonEnabled)));
            }
        }

        void PostNewPassword()
        {
            ShowNetworkSpinner = true;
            var data = new NewPasswordData { Email = EmailAddress, ResetToken = ResetToken.Trim(), Password = Password };

            _disposeBag.Add(_restService.PostNewPassword(data).Subscribe(
                response =>
                {
                    ShowNetworkSpinner = false;
                    if (response.Success)
                    {
                        InvokeOnMainThread(() => _userFeedbackPlugin.ShowAlert(new UserFeedbackDetails {
                            Title = SimpleStrings.NewPasswordTitle,
                            Message = SimpleStrings.NewPasswordMessage,
                            Ok = SimpleStrings.MessageAlertDismissButtonText,
                            OkAction = () => Close(this)
                        }));
                    }
                    else
                    {
                        LogService.SharedLogService.Error(response.ErrorMessage);
                        ShowError(response.ErrorMessage);
                    }
                },
                ex =>
                {
                    ShowNetworkSpinner = false;
                    LogService.SharedLogService.Error(string.Format("Post new password raised exception {0}", ex.Message));
                    ShowError(SimpleStrings.NewPasswordUnknownErrorOccurredErrorMessage);
                }));
        }

        void ShowError(string message)
        {
            InvokeOnMainThread(() =>
            {
                _userFeedbackPlugin.ShowAlert(new UserFeedbackDetails {
                    Message = message,
                    Ok = SimpleStrings.ErrorAlertDismissButtonText
                });
                SubmitCommand.Reset();
            });
        }
    }
}
