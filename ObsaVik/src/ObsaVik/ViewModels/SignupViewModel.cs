/*
 * Collects first name, last name, email and password for a new account and posts them as signup
 * data. Each field setter silently re-runs all four validators, and SubmitButtonEnabled is true
 * only when every validator passes, which also hides the plugin's feedback. The signup command
 * posts through the shared REST service. On success it stores the user id, clears the saved
 * activation code, updates user and boot state, saves the typed email on the current user and
 * opens the activation-code screen. An error result or exception is logged and shown as an alert.
 * The terms and privacy commands first refresh content pages through the task cache.
 */
using System;
using MvvmCross.Core.ViewModels;
using Renledor.Services;
using System.Reactive.Linq;
using ObsaVik.RequestTypes;
using ObsaVik.ResponseTypes;
using DORTALIX;
using DORTALIX.ViewModels;
using DORTALIX.Commands;
using System.Threading.Tasks;
using ObsaVik.Extensions;


namespace ObsaVik.ViewModels
{
    public class SignupViewModel : DortalixViewModel
    {
		IUserFeedbackService _userFeedbackPlugin;
        readonly IUserService _userService;
        readonly ITaskCacheService _taskCacheService;
        readonly IQuestionService _questionService;

        /// <summary>
        /// Holds the signup request subscription. NavigateToActivationCode disposes the bag and
        /// replaces it with a new one, so later posts are added to a bag that has not been
        /// disposed.
        /// </summary>
        DisposeBag _disposeBag = new DisposeBag();

        public SignupViewModel(IUserFeedbackService userFeedbackPlugin, IUserService userService, ITaskCacheService taskCacheService, IQuestionService questionService)
        {
			_userFeedbackPlugin = userFeedbackPlugin;
            _userService = userService;
            _taskCacheService = taskCacheService;
            _questionService = questionService;
        }

        #region Navigation

        /// <summary>
        /// Passes false to the user-id and user-state updates and true only to the final boot-state
        /// update. The success handler has already written this same user id with true before this
        /// method runs.
        /// </summary>
        void UpdateDefaultsAndUser(string userId)
        {
            UserDefaults.SharedUserDefaults.UpdateUserId(userId, false);
            UserDefaults.SharedUserDefaults.UpdateUserState(UserState.Registering, false);
            UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowEnterVerficationCode, true);

            // Since: we give the user a chance to change the email address we need to save it
            // otherwise we pick up the email address that is changed in the ActivationCode
            _userService.CurrentUser.Email = this.EmailAddress;
            // The save is started with Forget and not awaited, so navigation to the activation
            // screen goes ahead without waiting for it.
            _userService.SaveUserAsync().Forget();
        }

        /// <summary>
        /// Runs inside the signup success callback in this order: persist state, hide the spinner,
        /// navigate, then dispose and recreate the bag.
        /// </summary>
        private void NavigateToActivationCode(SignupResponse response)
        {
            UpdateDefaultsAndUser(response.UserId);
            ShowNetworkSpinner = false;

            ShowViewModel<ActivationCodeViewModel>();
            _disposeBag.Dispose();
            _disposeBag = new DisposeBag();
        }
        #endregion

        private void PostSignupInformation()
        {
            // The spinner is turned on before subscribing. Each outcome turns it off again:
            // success through NavigateToActivationCode, and the failure, exception and completion
            // callbacks directly.
            ShowNetworkSpinner = true;

		    IRestService restService = RestService.SharedRestService;
            SignupData signupData = new SignupData() { FirstName = this.FirstName, LastName=this.LastName, EmailAddress = this.EmailAddress, Password = this.Password};
            // The subscription goes into the dispose bag, so it is disposed once the view model
            // navigates to the activation code screen.
            _disposeBag.Add (restService.PostSignupMessage (signupData).Subscribe(
                res => 
                {
                    // On success, the user id is stored and the activation code is cleared before
                    // navigation. On failure, the server's error message is logged and shown in an
                    // alert with a dismiss button and an empty Cancel text.
                    if (res.Success)
                    {
                        UserDefaults.SharedUserDefaults.UpdateUserId(res.UserId, true);

                        // We have to make sure we clear any activation code left around who'se 'submitted' state
                        // has not been set to false - causing problems next time we try to activate.
                        UserDefaults.SharedUserDefaults.ClearActivationCode(true);

                        NavigateToActivationCode(res);

                    }
                    else
                    {
                        LogService.SharedLogService.Error(res.ErrorMessage);
                        ShowNetworkSpinner = false;

                        this._userFeedbackPlugin.ShowAlert(new UserFeedbackDetails
                        {
                            Message = res.ErrorMessage,
                            Ok = SimpleStrings.MessageAlertDismissButtonText,
                            Cancel = String.Empty,
                        });
                    }
                },
                ex => 
                {
                    ShowNetworkSpinner = false;

                    // Only the log receives ex.Message. The user sees the fixed SimpleStrings
                    // signup error text.
                    LogService.SharedLogService.Error(String.Format("Post signup details raised exception {0}", ex.Message));
                    this._userFeedbackPlugin.ShowAlert(new UserFeedbackDetails
                        {
                            Message = SimpleStrings.SignupUnknownErrorOccurredMessage,
                            Ok = SimpleStrings.MessageAlertDismissButtonText,
                            Cancel = String.Empty,
                        });

                }, 
                () =>
                {
                     ShowNetworkSpinner = false;
                }
            ));
        }

		/// <summary>
		/// Controls whether the inline error text is shown. DisplayUserFeedback sets it together
		/// with ErrorMessage.
		/// </summary>
		public bool IsVisibleErrorMessage
		{
			get { return this._isVisibleErrorMessage; } 
            set 
			{
                SetProperty(ref this._isVisibleErrorMessage, value);
			}
		}
		private bool _isVisibleErrorMessage = false;


        private string _errorMessage = String.Empty;
        public string ErrorMessage
        {
            get { return this._errorMessage; }
            set
            {
                SetProperty(ref this._errorMessage, value);
            }
        }

		/// <summary>
		/// Pushes feedback into two places. It sends details and a show/hide flag to the plugin's
		/// Details and ShowOrHide subjects, and it mirrors them in ErrorMessage and
		/// IsVisibleErrorMessage. The inline text is looked up by key in the SimpleStrings resource
		/// manager, for example "InvalidPassword".
		/// </summary>
		private void DisplayUserFeedback(bool showOrHide, string messageKey)
		{
            _userFeedbackPlugin.Details.OnNext(new UserFeedbackDetails { Message = String.Empty, DefaultMessageKey = messageKey});
            _userFeedbackPlugin.ShowOrHide.OnNext(showOrHide);

			this.ErrorMessage = SimpleStrings.ResourceManager.GetString(messageKey);
			this.IsVisibleErrorMessage = showOrHide;
		}

        /// <summary>
        /// Records the login boot state first, then shows login with the pop-once-and-push
        /// presentation bundle.
        /// </summary>
        private void NavigateToLoginView()
        {
            UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowLogin, true);
            ShowViewModel<LoginViewModel>(presentationBundle: ViewModelConstants.NavigationModePopOnceAndPushBundle);
        }

        #region Visible model properties

        private string _password;
        public string Password
        {
            get { return _password; }
            set 
            { 
                SetProperty(ref _password, value); 

                // After storing the value, this setter recomputes SubmitButtonEnabled, as the
                // other three field setters do, so the button follows all four validations as the
                // user types.
                this.SubmitButtonEnabled = this.CalcSubmitButtonStatus(); 
            }
        }

        private string _firstName;
        public string FirstName
        {
            get { return _firstName; }
            set 
            { 
                SetProperty(ref _firstName, value); 

                this.SubmitButtonEnabled = this.CalcSubmitButtonStatus(); 
            }
        }

        private string _lastName;
        public string LastName
        {
            get { return _lastName; }
            set 
            { 
                SetProperty(ref _lastName, value); 

                this.SubmitButtonEnabled = this.CalcSubmitButtonStatus(); 
            }
        }

        private string _emailAddress;
        public string EmailAddress
        {
            get { return _emailAddress; }
            set 
            { 
                
                SetProperty(ref _emailAddress, value); 

                this.SubmitButtonEnabled = this.CalcSubmitButtonStatus(); 
            }
        }

        #endregion

        #region View model command properties
        private OneTimeCommand _loginCommand;
        public OneTimeCommand LoginCommand
        {
            // Builds the OneTimeCommand wrapper around the navigation command on first read and
            // stores it in the field for later reads.
            get { return _loginCommand = _loginCommand ?? new OneTimeCommand(new DelegateCommand(NavigateToLoginView)); }
        }

        private DelegateCommand _signupCommand;
        public DelegateCommand SignupCommand
        {
            get 
            { 
                if (this._signupCommand == null)
                {
                    // Unlike the login, terms and privacy commands, signup is a plain
                    // DelegateCommand without a OneTimeCommand wrapper.
                    _signupCommand = new DelegateCommand(() => PostSignupInformation()); 
                }
                return this._signupCommand;
            }
        }

		private OneTimeCommand _termsAndConditionsCommand;
		public OneTimeCommand TermsAndConditionsCommand
		{
			get { return this._termsAndConditionsCommand = this._termsAndConditionsCommand ?? new OneTimeCommand(new AsyncDelegateCommand(ShowTermsAndConditions)); }
		}

		private OneTimeCommand _privacyPolicyCommand;
		public OneTimeCommand PrivacyPolicyCommand
		{
			get { return this._privacyPolicyCommand = this._privacyPolicyCommand ?? new OneTimeCommand(new AsyncDelegateCommand(ShowPrivacyPolicy)); }
		}

        /// <summary>
        /// Awaits the content-page update through the task cache under its fixed key, so the terms
        /// view is shown only after that task completes. ShowPrivacyPolicy follows the same steps.
        /// </summary>
        private async Task ShowTermsAndConditions()
        {
            await _taskCacheService.Cache(_questionService.UpdateContentPagesAsync, TaskCacheServiceKeys.QuestionServiceUpdateContentPages, TaskCacheServiceKeys.SuccessPredicate, forceStart: false);
			ShowViewModel<TermsConditionsViewModel>();
		}

		private async Task ShowPrivacyPolicy()
        {
            await _taskCacheService.Cache(_questionService.UpdateContentPagesAsync, TaskCacheServiceKeys.QuestionServiceUpdateContentPages, TaskCacheServiceKeys.SuccessPredicate, forceStart: false);
			ShowViewModel<PrivacyPolicyViewModel>();
		}

        /// <summary>
        /// Has no side effects when displayErrorMessage is false. When it is true, showOrHide is
        /// !isValid, so an invalid value shows feedback and a valid one hides it. A null, empty or
        /// whitespace-only name counts as invalid.
        /// </summary>
        public bool FirstNameOk(bool displayErrorMessage)
        {
            var isValid = !String.IsNullOrWhiteSpace(this.FirstName);

            if (displayErrorMessage)
            {
					this.DisplayUserFeedback(showOrHide: !isValid, messageKey: "InvalidFirstName");
            }

            return isValid;
        }

        public bool LastNameOk(bool displayErrorMessage)
        {
            var isValid = !String.IsNullOrWhiteSpace(this.LastName);

            if (displayErrorMessage)
            {
                    this.DisplayUserFeedback(showOrHide: !isValid, messageKey: "InvalidLastName");
            }

            return isValid;
        }

		public bool PasswordOk(bool displayErrorMessage)
		{
			// ValidationUtility decides what counts as acceptable; this method only adds the
			// optional feedback, in the same pattern as the name checks.
			var isValid = ValidationUtility.IsAcceptablePassword(this.Password);

			if (displayErrorMessage)
			{
					this.DisplayUserFeedback(showOrHide: !isValid, messageKey: "InvalidPassword");
			}

			return isValid;
		}

        public bool EmailAddressOk(bool displayErrorMessage)
        {
            var isValid =  EmailUtility.IsValidEmailAddress(this.EmailAddress);

            if (displayErrorMessage)
            {
					this.DisplayUserFeedback(showOrHide: !isValid, messageKey: "InvalidEmailAddress");
            }

            return isValid;
        }

        private bool _submitButtonEnabled;
        public bool SubmitButtonEnabled
        {
            get { return _submitButtonEnabled; }
            set 
            { 
                SetProperty(ref _submitButtonEnabled, value); 
            }
        }

        /// <summary>
        /// The checks short-circuit in the order first name, last name, password, email, so a blank
        /// first name stops before the password and email checks run. Every call passes false, so
        /// typing never raises an error message. When all checks pass, this hides the plugin's
        /// feedback but leaves ErrorMessage and IsVisibleErrorMessage unchanged.
        /// </summary>
        private bool CalcSubmitButtonStatus()
        {
            bool enabled = this.FirstNameOk(displayErrorMessage: false)
                && this.LastNameOk(displayErrorMessage: false)
                && this.PasswordOk(displayErrorMessage: false)
                && this.EmailAddressOk(displayErrorMessage: false);

            if (enabled)
            {
                _userFeedbackPlugin.ShowOrHide.OnNext(false);
            }

            return enabled;
        }

        private bool _showNetworkSpinner;
        public bool ShowNetworkSpinner
        {
            get { return this._showNetworkSpinner; }
            set
            {
                SetProperty(ref this._showNetworkSpinner, value);
            }
        }

	    /// <summary>
	    /// Starts true, so the password begins masked; ToggleHidePasswordCommand inverts it on each
	    /// execution.
	    /// </summary>
	    private bool _hidePassword = true;
		public bool HidePassword
		{
			get { return this._hidePassword; }

			set
			{
                SetProperty(ref this._hidePassword, value);
			}
		}

		private DelegateCommand _toggleHidePasswordCommand;
        public DelegateCommand ToggleHidePasswordCommand
		{
			get
			{
				if (this._toggleHidePasswordCommand == null)
				{
					this._toggleHidePasswordCommand = new DelegateCommand(() => this.HidePassword = !this.HidePassword);
				}

				return this._toggleHidePasswordCommand;
			}
		}

		private DelegateCommand _closeErrorMessageCommand;
        public DelegateCommand CloseErrorMessageCommand
		{
			get
			{
				if (this._closeErrorMessageCommand == null)
				{
					// Hides the feedback by calling DisplayUserFeedback with false and an empty
					// key; that call also sets ErrorMessage to the resource lookup for the empty
					// key.
					this._closeErrorMessageCommand = new DelegateCommand(() => this.DisplayUserFeedback(false, String.Empty));
				}

				return this._closeErrorMessageCommand;
			}
		}

        #endregion
    }
}
