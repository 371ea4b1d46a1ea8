using System;
using DORTALIX;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using ObsaVik.RequestTypes;
using Renledor.Services;

// The tests hand the view models a fake IRestService through their internal constructors.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("ObsaVik.Tests")]

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// Asks the server to send a password reset to the e-mail address given, then goes on to
    /// where the reset is finished: the new password screen when the reset comes as a code, back
    /// to login when it comes as a link in the e-mail.
    /// </summary>
    public class ResetPasswordViewModel : DortalixViewModel
    {
        IUserFeedbackService _userFeedbackPlugin;
        IConfigurationService _configurationService;
        IRestService _restService;
        DisposeBag _disposeBag = new DisposeBag();
        string _emailAddress;
        bool _submitButtonEnabled;
        bool _showNetworkSpinner;
        OneTimeCommand _resetPasswordAndRedirectCommand;

        public ResetPasswordViewModel(IUserFeedbackService userFeedbackPlugin, IConfigurationService configurationService)
            : this(userFeedbackPlugin, configurationService, RestService.SharedRestService)
        {
        }

        internal ResetPasswordViewModel(IUserFeedbackService userFeedbackPlugin, IConfigurationService configurationService, IRestService restService)
        {
            _userFeedbackPlugin = userFeedbackPlugin;
            _configurationService = configurationService;
            _restService = restService;
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set
            {
                SetProperty(ref _emailAddress, value);
                SubmitButtonEnabled = EmailUtility.IsValidEmailAddress(value);
            }
        }

        public bool SubmitButtonEnabled
        {
            get { return _submitButtonEnabled; }
            set
            {
                if (SetProperty(ref _submitButtonEnabled, value))
                    ResetPasswordAndRedirectCommand.RaiseCanExecuteChanged();
            }
        }

        public bool ShowNetworkSpinner
        {
            get { return _showNetworkSpinner; }
            set { SetProperty(ref _showNetworkSpinner, value); }
        }

        /// <summary>
        /// One-shot while the request runs; a failure rearms it so the user can try again.
        /// </summary>
        public OneTimeCommand ResetPasswordAndRedirectCommand
        {
            get
            {
                return _resetPasswordAndRedirectCommand ?? (_resetPasswordAndRedirectCommand = new OneTimeCommand(
                    new DelegateCommand(PostResetPassword, () => SubmitButtonEnabled)));
            }
        }

        void PostResetPassword()
        {
            ShowNetworkSpinner = true;
            var email = EmailAddress;

            _disposeBag.Add(_restService.PostResetPassword(new ResetPasswordData { Email = email }).Subscribe(
                response =>
                {
                    ShowNetworkSpinner = false;
                    if (response.Success)
                    {
                        InvokeOnMainThread(() => _userFeedbackPlugin.ShowAlert(new UserFeedbackDetails {
                            Title = SimpleStrings.ResetPasswordTitle,
                            Message = SimpleStrings.ResetPasswordMessage,
                            Ok = SimpleStrings.MessageAlertDismissButtonText,
                            OkAction = () => Redirect(email)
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
                    LogService.SharedLogService.Error(string.Format("Post reset password raised exception {0}", ex.Message));
                    ShowError(SimpleStrings.ResetPasswordUnknownErrorOccurredErrorMessage);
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
                ResetPasswordAndRedirectCommand.Reset();
            });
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
