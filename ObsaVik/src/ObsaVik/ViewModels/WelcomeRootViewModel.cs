/*
 * Entry screen that offers login, signup or guest use. Init clears the question service's user
 * data for logout. Login and signup record their boot state and navigate. Guest use builds random
 * credentials and posts them as a guest user. On success it stores the access token, user id and
 * Guest state, then shows the test hexagon with the clear bundle. Each navigation disposes the
 * dispose bag and replaces it, and each command is a OneTimeCommand created on first read.
 */
using System;
using System.Reactive.Linq;
using System.Reactive;
using Renledor.Services;
using ObsaVik.RequestTypes;
using ObsaVik.ResponseTypes;
using DORTALIX;
using DORTALIX.Commands;
using MvvmCross.Core.ViewModels;

namespace ObsaVik.ViewModels
{
    public class WelcomeRootViewModel : MvxViewModel
    {
        private OneTimeCommand _loginCommand;
        private OneTimeCommand _signupCommand;
        private OneTimeCommand _useAsGuestCommand;

        private IQuestionService _questionService;
        private IUserFeedbackService _userFeedbackService;

        /// <summary>
        /// Holds the guest-user request subscription. Each navigation method disposes it and
        /// replaces it with a new bag.
        /// </summary>
        DisposeBag _disposeBag = new DisposeBag();
        
        public WelcomeRootViewModel(IQuestionService questionService, IUserFeedbackService userFeedbackService)
        {
            _questionService = questionService;
            _userFeedbackService = userFeedbackService;
        }

        public void Init()
        {
            _questionService.ClearUserDataForLogout();
        }
        #region Navigation
        private void NavigateToLogin()
        {
            UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowLogin, true);
            ShowViewModel<LoginViewModel>();

            // Subscriptions started on this screen are disposed once it navigates away. The new
            // bag keeps later Add calls working on an undisposed bag.
            _disposeBag.Dispose();
            _disposeBag = new DisposeBag(); 
        }

        private void NavigateToSignup()
        {
            UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowSignUp, true);
            ShowViewModel<SignupViewModel>();

            _disposeBag.Dispose();
            _disposeBag = new DisposeBag(); 
        }

        private void NavigateToShowHexagon()
        {
            // Guest state is written again here with false, after UseAsGuest has already stored it
            // with true.
            UserDefaults.SharedUserDefaults.UpdateUserState(UserState.Guest, false);
            UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowTestHexagon, true);
            ShowViewModel<SelectTestsHexagonViewModel>(presentationBundle: ViewModelConstants.NavigationModeClearBundle);

            _disposeBag.Dispose();
            _disposeBag = new DisposeBag(); 
        }

        #endregion

        #region Visible model properties

        private bool _showNetworkSpinner;
        public bool ShowNetworkSpinner
        {
            get { return _showNetworkSpinner; }
            set
            {
                if (_showNetworkSpinner != value)
                {
                    // The property name is passed explicitly, and the equality guard above skips
                    // notification when the value is unchanged.
                    base.SetProperty(ref _showNetworkSpinner, value, "ShowNetworkSpinner");
                }
            }
        }

        private void UseAsGuest()
        {
            // The email's local part comes from GetUniqueKey(12) and the password from
            // GetUniqueKey(6), so each guest attempt posts new credentials.
            string email = String.Format("{0}@guest.example", ValidationUtility.GetUniqueKey(12));
            string password = ValidationUtility.GetUniqueKey(6);
            GuestUserData guestUserData = new GuestUserData() { Email = email, Password = password };

            this.ShowNetworkSpinner = true;
            _disposeBag.Add(
                RestService.SharedRestService.PostGuestUser(guestUserData).Subscribe(
                    res =>
                    {
                        // Both the result callback and the error callback clear the spinner first;
                        // the completion callback does nothing.
                        this.ShowNetworkSpinner = false;

                        if (res.Success)
                        {
                            // save the information we're given
                            UserDefaults.SharedUserDefaults.UpdateAccessToken(res.AccessToken, false);
                            UserDefaults.SharedUserDefaults.UpdateUserId(res.UserId, false);

                            // Only this last update passes true, after the access token and user
                            // id have been written with false.
                            UserDefaults.SharedUserDefaults.UpdateUserState(UserState.Guest, true);
                            NavigateToShowHexagon();
                        }
                        else
                        {
                            // A failed result is logged and its server message is shown in an
                            // alert; the user stays on this screen.
                            LogService.SharedLogService.Error(res.ErrorMessage);

                            _userFeedbackService.ShowAlert(new UserFeedbackDetails
                            {
                                Ok = SimpleStrings.MessageAlertDismissButtonText,
                                Message = res.ErrorMessage
                            });
                        }
                    },
                    ex =>
                    {
                        this.ShowNetworkSpinner = false;
                        LogService.SharedLogService.Error(String.Format("Post guest user raised exception {0}", ex.Message));

                        // The exception message only goes to the log. The alert shows the fixed
                        // SimpleStrings guest error text.
                        _userFeedbackService.ShowAlert(new UserFeedbackDetails
                        {
                            Ok = SimpleStrings.MessageAlertDismissButtonText,
                            Message = SimpleStrings.UseAsGuestUnknownErrorKey
                        });
                    },
                    () =>
                    {
                    }
            ));
        }
        #endregion

        #region View model command properties
        public OneTimeCommand UseAsGuestCommand
        {
            get { return _useAsGuestCommand = _useAsGuestCommand ?? new OneTimeCommand(new DelegateCommand(UseAsGuest)); }
        }

        public OneTimeCommand LoginCommand
        {
            get { return _loginCommand = _loginCommand ?? new OneTimeCommand(new DelegateCommand(NavigateToLogin)); }
        }

        public OneTimeCommand SignupCommand
        {
            get { return _signupCommand = _signupCommand ?? new OneTimeCommand(new DelegateCommand(NavigateToSignup)); }
        }
        #endregion
    }
}
