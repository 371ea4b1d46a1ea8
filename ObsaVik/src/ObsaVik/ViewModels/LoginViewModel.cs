/*
 * Drives the login screen: setting the e-mail or password re-validates both and enables the submit
 * button, and the login command posts the credentials to the REST service through an observable
 * subscription held in a dispose bag. A successful response stores the access token and user id
 * and then branches on activation. Activated users get their local profile reset if the e-mail
 * differs, the static profile data refreshed and the user fetched, then go to the hexagon test
 * screen. Unactivated users go to the activation-code screen. Failures hide the spinner, re-enable
 * sign-up, show an alert and re-arm the login command.
 */
using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Renledor.Services;
using MvvmCross.Core.ViewModels;
using Newtonsoft.Json;
    using System.Reactive.Disposables;
    using DORTALIX.ViewModels;
    using DORTALIX;
    using DORTALIX.Commands;
    using ObsaVik.RequestTypes;
    using ObsaVik.ResponseTypes;

namespace ObsaVik.ViewModels
{
        public class LoginViewModel : DortalixViewModel
        {

                #region construction & destruction

                /// Default constructor
                public LoginViewModel(IQuestionService questionService, IUserFeedbackService userFeedbackPlugin, IUserService userService,
                                      ITaskCacheService taskCacheService)
                {
                        _questionService = questionService;
                        _userFeedbackPlugin = userFeedbackPlugin;
                        _userService = userService;
                        _taskCacheService = taskCacheService;

                        // Sign-up starts allowed. PostLoginCredentials turns it off while a
                        // request is in flight, both failure paths turn it back on, and
                        // NavigateToSignupView does nothing while it is off.
                        EnableSignUp = true;

                }

                public bool ForcedLogout {
                        get; 
                        set;
                }

            /// Additional initialization called by the framework
            public void Init(bool forcedLogout) {
                // Stores the flag the framework passes at navigation time.
                ForcedLogout = forcedLogout;
            }

            #endregion construction & destruction


            #region login processing

            /// <summary>
            /// Returns true at once when the stored user's e-mail equals the typed one. Otherwise
            /// it clears the stored user, writes the new e-mail and returns the save result. Any
            /// exception, including one from InitAsync, becomes false instead of propagating.
            /// </summary>
            private async Task<bool> ClearUserProfileIfNeeded() {
                try {

                    await _userService.InitAsync();

                    // String != is an ordinal, case-sensitive comparison, so an address typed with
                    // different letter case counts as a different user and triggers the clear.
                    if( EmailAddress != _userService.CurrentUser.Email ) {
                        // In case the login credentials are changed up from some other user, once
                        // authenticated, clear the local DB and throw it to the logged in user...
                        var ret = await _userService.ClearUserAsync();
                        // A profile that could not be cleared still holds the previous user's
                        // data, so the new e-mail is not saved over it.
                        if( !ret ) {
                            return false;
                        }
                        // With the new e-mail recorded, a later login with the same address takes
                        // the early true path and skips the clear.
                        _userService.CurrentUser.Email = EmailAddress;
                        return await _userService.SaveUserAsync();
                    }

                    return true; // logged in, user is intact
                } catch( Exception ) {
                    return false;
                }
            }


            /// <summary>
            /// Runs the profile check, the static-data refresh and the user fetch one after
            /// another, even when an earlier step failed. It navigates to the hexagon screen
            /// whatever they return. The returned value is true only if all three succeeded.
            /// </summary>
            async Task<bool> ProcessActivatedResponse(LoginResponse response)
            {

                var clearResponse = await ClearUserProfileIfNeeded();

             // The static-data refresh goes through the task cache service under its own key, with
             // SuccessPredicate passed alongside, instead of being called directly.
             var ret = await _taskCacheService.Cache<bool>(_questionService.UpdateRequiredProfileStaticDataAsync, TaskCacheServiceKeys.QuestionServiceUpdateRequiredProfileStaticData,
                                                TaskCacheServiceKeys.SuccessPredicate, false);

                var fetchUserResponse = await _userService.FetchUserAsync();

                // The spinner is turned off before navigation, so it is not left showing when this
                // view is left.
                ShowNetworkSpinner = false;
                NavigateToHexagonView();


                return clearResponse && ret && fetchUserResponse;
            }


            async Task ProcessLoginResponse(LoginResponse response)
            {

                // The token and user id are stored before the branch on Activated, so both the
                // activated and registering paths have them.
                UserDefaults.SharedUserDefaults.UpdateAccessToken(response.AccessToken, false);
                UserDefaults.SharedUserDefaults.UpdateUserId(response.UserId, false);

                if (response.Activated)
                {
                    UserDefaults.SharedUserDefaults.UpdateUserState(UserState.Activated, true);

                    await ProcessActivatedResponse(response);
                }
                else
                {
                    UserDefaults.SharedUserDefaults.UpdateUserState(UserState.Registering, true);
                    ShowNetworkSpinner = false;

                    // On this path a failed profile clear is not checked, and navigation to the
                    // activation-code screen goes ahead anyway.
                    await ClearUserProfileIfNeeded();
                    NavigateToActivationCodeView();

                }
            }


            /// <summary>
            /// Sign-up is disabled and the spinner shown before the request starts, so the sign-up
            /// command cannot navigate away mid-login. The subscription goes into the dispose bag,
            /// so disposing the bag on any later navigation ends it.
            /// </summary>
            private void PostLoginCredentials() {
                EnableSignUp = false;
                ShowNetworkSpinner = true;

                var credentials = new LoginCredentialsData {
                    Email = EmailAddress,
                    Password = Password };

                _disposeBag.Add(RestService.SharedRestService.PostLoginCredentials(credentials).Subscribe(
                    async response => {
                        // A response that arrives but reports failure shows the server's own error
                        // message. The exception handler below shows a generic message instead.
                        if(response.Success ) {
                            await ProcessLoginResponse(response);
                        } else {
                            ShowNetworkSpinner = false;
                            EnableSignUp = true;
                            LogService.SharedLogService.Error(response.ErrorMessage);                   
                            // InvokeOnMainThread only because of call to _loginCommand.Reset()...
                            InvokeOnMainThread( () =>  {
                                _userFeedbackPlugin.ShowAlert(new UserFeedbackDetails {
                                    Message = response.ErrorMessage,
                                    Ok = SimpleStrings.ErrorAlertDismissButtonText });
                                _loginCommand.Reset();
                            } );
                        }
                    },
                    ex => {
                        // Transport or parsing exceptions end up here. The exception text is only
                        // logged, and the user sees the generic unknown-error string.
                        ShowNetworkSpinner = false;
                        EnableSignUp = true;
                        LogService.SharedLogService.Error(string.Format("Post login credentials raised exception {0}", ex.Message));
                        InvokeOnMainThread( () =>  {
                            _userFeedbackPlugin.ShowAlert(new UserFeedbackDetails {
                                Message = SimpleStrings.LoginUnknownErrorOccurredMessage,
                                Ok = SimpleStrings.ErrorAlertDismissButtonText });
                            _loginCommand.Reset();
                        } );
                    },
                    () => { }));

            }

            #endregion login processing

        /// <summary>
        /// Validates without showing feedback. When both fields pass, it also hides any feedback
        /// still visible. When either fails, it leaves the feedback as it was and just returns
        /// false.
        /// </summary>
        bool CalcSubmitButtonStatus()
        {
            var emailOk = EmailAddressOk(false);
            var passwordOk = PasswordOk(false);

            var ret = passwordOk && emailOk;
            if (ret) {
                _userFeedbackPlugin.ShowOrHide.OnNext(false);
            }
            return ret;
        }

        /// <summary>
        /// Can-execute check for the login command. It applies the same silent validation as
        /// CalcSubmitButtonStatus but without touching the feedback.
        /// </summary>
        bool CanLogin()
        {
            return PasswordOk(false) && EmailAddressOk(false);
        }


        private string _emailAddress;
        private string _password;
        /// <summary>
        /// These one-time command wrappers are re-armed with Reset after an attempt that did not
        /// leave the screen: the login failure paths and the blocked sign-up.
        /// </summary>
        private OneTimeCommand _loginCommand;
        private OneTimeCommand _forgotPassword;
        private OneTimeCommand _signupCommand;
        private bool _submitButtonEnabled;

        /// <summary>
        /// When asked to display, it passes !ret. An invalid password therefore shows the
        /// "InvalidPassword" message, and a valid one hides whatever feedback is visible.
        /// </summary>
        public bool PasswordOk(bool displayErrorMessage)
        {
            var ret = ValidationUtility.IsAcceptablePassword(Password);

            if (displayErrorMessage)
                DisplayUserFeedback(!ret, "InvalidPassword");

            return ret;
        }

        /// <summary>
        /// Same pattern as PasswordOk, using the "InvalidEmailAddress" message key.
        /// </summary>
        public bool EmailAddressOk(bool displayErrorMessage)
        {
            var ret = EmailUtility.IsValidEmailAddress(EmailAddress);

            if( displayErrorMessage )
                DisplayUserFeedback(!ret, "InvalidEmailAddress");

            return ret;
        }

        private IUserFeedbackService _userFeedbackPlugin;
        private IUserService _userService;
        private ITaskCacheService _taskCacheService;
        private IQuestionService _questionService;

        private bool _isVisibleErrorMessage;
        private string _errorMessage = string.Empty;

            public bool IsVisibleErrorMessage {
                get { return _isVisibleErrorMessage; }
                set {
                    SetProperty(ref _isVisibleErrorMessage, value);
                }
            }

            public string ErrorMessage {
                get { return _errorMessage; }
                set {
                    SetProperty<string>(ref _errorMessage, value);
                }
            }

            /// <summary>
            /// Holds the login request subscription. Each navigation method disposes it and puts a
            /// fresh bag in its place.
            /// </summary>
            DisposeBag _disposeBag = new DisposeBag();

        /// <summary>
        /// Pushes the feedback details and then the show/hide flag to the feedback service. It then
        /// mirrors the same state into ErrorMessage and IsVisibleErrorMessage, looking up the
        /// message text by key from the string resources.
        /// </summary>
        void DisplayUserFeedback(bool showOrHide, string messageKey)
        {

            _userFeedbackPlugin.Details.OnNext(new UserFeedbackDetails
            {
                Message = string.Empty,
                DefaultMessageKey = messageKey
            });

            _userFeedbackPlugin.ShowOrHide.OnNext(showOrHide);

            // Update UI elements prior to property-change notifications, since the system 
            // may send notification asynchronously
            ErrorMessage = SimpleStrings.ResourceManager.GetString(messageKey);

            IsVisibleErrorMessage = showOrHide;

        }

        /// <summary>
        /// Marks the user activated and the boot state as ShowTestHexagon, then navigates with the
        /// clear-stack bundle. Disposing the bag afterwards ends the login subscription that led
        /// here.
        /// </summary>
        void NavigateToHexagonView() {
            UserDefaults.SharedUserDefaults.UpdateUserState(UserState.Activated, false);
            UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowTestHexagon, true);
            ShowViewModel<SelectTestsHexagonViewModel>(null, ViewModelConstants.NavigationModeClearBundle);

            // dispose & replace: it's no longer used... ==
            _disposeBag.Dispose();
            _disposeBag = new DisposeBag();

        }

        /// <summary>
        /// Marks the user as registering and the boot state as waiting for the verification code
        /// before showing the activation-code view.
        /// </summary>
        void NavigateToActivationCodeView() {
            UserDefaults.SharedUserDefaults.UpdateUserState(UserState.Registering, false);
            UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowEnterVerficationCode, true);
            ShowViewModel<ActivationCodeViewModel>();

            // dispose & replace, no longer needed... ==
            _disposeBag.Dispose();
            _disposeBag = new DisposeBag();
        }

            /// <summary>
            /// Uses the pop-once-and-push bundle, so the login screen is replaced rather than kept
            /// beneath the sign-up screen.
            /// </summary>
            private void NavigateToSignupView() {   
                if (EnableSignUp == false)
                {
                    // Nothing was done, so the one-time command is re-armed.
                    _signupCommand.Reset();
                    return;
                }

                UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowSignUp, true);

                ShowViewModel<SignupViewModel>(null, ViewModelConstants.NavigationModePopOnceAndPushBundle);

            // dispose and replace -- no longer used... ==
                _disposeBag.Dispose();
                _disposeBag = new DisposeBag();

            }

        /// <summary>
        /// Unlike the other navigations, this one leaves the boot state and user state unchanged.
        /// </summary>
        void NavigateToForgotPasswordView()
        {
            ShowViewModel<ResetPasswordViewModel>();

            // dispose, replace -- no longer used... ==
            _disposeBag.Dispose();
            _disposeBag = new DisposeBag();
        }

        public string EmailAddress {
            get { return _emailAddress; }
            set { 
                SetProperty<string>(ref _emailAddress, value);
                // Every edit re-runs validation. Typing into either field therefore updates the
                // button and hides the feedback once both values are valid.
                SubmitButtonEnabled = CalcSubmitButtonStatus();
            }
        }

        public string Password {
            get { return _password; }
            set { 
                SetProperty<string>(ref _password, value);
                SubmitButtonEnabled = CalcSubmitButtonStatus();
            }
        }

        /// <summary>
        /// Created on first access and kept afterwards. CanLogin decides whether the wrapped
        /// command may execute.
        /// </summary>
        public OneTimeCommand LoginCommand {
            get {
                if (_loginCommand == null) {
                    _loginCommand = new OneTimeCommand(
                        new DelegateCommand(PostLoginCredentials, CanLogin));
                }
                return _loginCommand;
            }
        }
        public OneTimeCommand ForgotPasswordCommand {
            get {
                _forgotPassword = _forgotPassword ?? new OneTimeCommand(
                            new DelegateCommand(NavigateToForgotPasswordView));
                return _forgotPassword;
            }
        }
        public OneTimeCommand SignupCommand {
            get {
                _signupCommand = _signupCommand ?? new OneTimeCommand(
                            new DelegateCommand(NavigateToSignupView));
                return _signupCommand;
            }
        }

        public bool SubmitButtonEnabled {
            get { return _submitButtonEnabled; }
            set {
                // An unchanged value returns before SetProperty is called.
                if( _submitButtonEnabled == value )
                    return;

                SetProperty(ref _submitButtonEnabled, value);
            }
        }

        private bool _showNetworkSpinner;

        public bool ShowNetworkSpinner {
            get { return _showNetworkSpinner; }
            set {
                if( _showNetworkSpinner == value )
                {
                    return;
                }
                SetProperty(ref _showNetworkSpinner, value);
            }
        }

        /// <summary>
        /// A plain auto-property, so changing it raises no property-change notification.
        /// </summary>
        public bool EnableSignUp {
            get; 
            set;
        }

        private DelegateCommand _closeErrorMessageCommand;

        /// <summary>
        /// Hides the feedback by reusing DisplayUserFeedback with show set to false.
        /// </summary>
        public DelegateCommand CloseErrorMessageCommand {
            get {
                if(_closeErrorMessageCommand == null) {
                    _closeErrorMessageCommand = new DelegateCommand( ()  =>  {
                        DisplayUserFeedback(false, string.Empty);
                    } );
                }
                return _closeErrorMessageCommand;
            }
        }
    }

}
