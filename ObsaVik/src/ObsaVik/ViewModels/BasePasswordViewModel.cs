using System;
using DORTALIX;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using ObsaVik.ResponseTypes;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// Shared base for the two password reset screens: the e-mail address, the submit rule and
    /// command, and the request with its alerts.
    /// </summary>
    public abstract class BasePasswordViewModel : DortalixViewModel
    {
        IUserFeedbackService _userFeedbackPlugin;
        protected DisposeBag _disposeBag = new DisposeBag();
        string _emailAddress;
        bool _submitButtonEnabled;
        bool _showNetworkSpinner;
        OneTimeCommand _submitCommand;

        protected BasePasswordViewModel(IUserFeedbackService userFeedbackPlugin)
        {
            _userFeedbackPlugin = userFeedbackPlugin;
        }

        public string EmailAddress
        {
            get { return _emailAddress; }
            set { SetProperty(ref _emailAddress, value); SubmitButtonEnabled = CanSubmit(); }
        }

        protected abstract bool CanSubmit();

        protected abstract void Submit();

        public bool SubmitButtonEnabled
        {
            get { return _submitButtonEnabled; }
            set
            {
                if (SetProperty(ref _submitButtonEnabled, value))
                    Command.RaiseCanExecuteChanged();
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
        protected OneTimeCommand Command
        {
            get { return _submitCommand ?? (_submitCommand = new OneTimeCommand(new DelegateCommand(Submit, () => SubmitButtonEnabled))); }
        }

        /// <summary>
        /// Once the server accepts, the alert with title and message is shown and its OK runs
        /// okAction; otherwise the server's message, or unknownError when it cannot be reached.
        /// </summary>
        protected void Post<TResponse>(IObservable<TResponse> request, string title, string message, Action okAction,
                                       string name, string unknownError) where TResponse : BaseResponse
        {
            ShowNetworkSpinner = true;
            _disposeBag.Add(request.Subscribe(
                response =>
                {
                    ShowNetworkSpinner = false;
                    if (response.Success)
                    {
                        // As the activation code resend does: the link dialog is the one that shows a title.
                        InvokeOnMainThread(() => _userFeedbackPlugin.ShowLink(new UserFeedbackDetails {
                            Title = title,
                            Message = message,
                            Ok = SimpleStrings.MessageAlertDismissButtonText,
                            OkAction = okAction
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
                    LogService.SharedLogService.Error(string.Format("Post {0} raised exception {1}", name, ex.Message));
                    ShowError(unknownError);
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
                Command.Reset();
            });
        }
    }
}
