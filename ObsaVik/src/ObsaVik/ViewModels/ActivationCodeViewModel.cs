/*
 * Collects an activation code and a user ID, either from the streams in the shared user defaults
 * or from Init parameters, and enables submitting once both are non-empty. Init only stores its
 * values, and Start applies them after subscribing to the streams, because Init runs before Start
 * in the MvvmCross view model lifecycle. Posting the code through the shared RestService stores
 * the returned access token and the new user and boot states, navigates to the create-profile
 * prompt and then refreshes profile static data through the task cache. Resending posts only the
 * user ID. Every subscription is kept in one dispose bag.
 */
using DORTALIX;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using Renledor.Services;
using ObsaVik.RequestTypes;
using ObsaVik.ResponseTypes;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using System;
using System.Threading.Tasks;

namespace ObsaVik.ViewModels {
    /// <summary>
    /// Handles logic surrounding the code that is entered
    /// after a user registers.
    /// </summary>
    public class ActivationCodeViewModel : DortalixViewModel {
        private IQuestionService _questionService;
        private ITaskCacheService _taskCacheService;
        /// <summary>
        /// Success replaces this bag with a new one after disposing it, which ends the code and
        /// user ID subscriptions made in Start.
        /// </summary>
        private DisposeBag _disposeBag = new DisposeBag();
        /// <summary>
        /// Code reads and writes through this object, so it must never be null when Code is used.
        /// </summary>
        private ActivationCode _activationCode = new ActivationCode();
        private IUserFeedbackService _userFeedbackPlugin;
        private string _userId;
        private DelegateCommand _submitCommand;
        private bool _submitButtonEnabled;
        private bool _showNetworkSpinner;
        private OneTimeCommand _resendCodeCommand;
        /// <summary>
        /// Set by Init and read only in Start.
        /// </summary>
        private string _pendingActivationCode;
        private string _pendingUserId;

        public ActivationCodeViewModel(IQuestionService questionService, ITaskCacheService taskCacheService,
            IUserFeedbackService userFeedbackPlugin) {
            _questionService = questionService;
            _taskCacheService = taskCacheService;
            _userFeedbackPlugin = userFeedbackPlugin;
        }

        #region Accessors

        /// <summary>
        /// Passes both ActivationCode and Code to SetProperty, so bindings on Code can refresh when
        /// the whole object is replaced; it does not recompute SubmitButtonEnabled.
        /// </summary>
        ActivationCode ActivationCode {
            get { return _activationCode; }
            set {
                SetProperty(ref _activationCode, value, nameof(ActivationCode), nameof(Code));
            }
        }

        /// <summary>
        /// Responsible for going to the create profile view, which
        /// is initially a prompt to create a profile.
        /// </summary>
        /// <param name="response">Response.</param>
        async Task NavigateToCreateProfileView(ActivationCodeResponse response) {
            // The token and Activated state are stored before the boot state moves on, so anything
            // that reads them after navigating sees the activated user.
            UserDefaults.SharedUserDefaults.UpdateAccessToken(response.AccessToken, false);
            UserDefaults.SharedUserDefaults.UpdateUserState(UserState.Activated, false);
            UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowCreateProfilePrompt, true);
            ShowViewModel<CreateProfilePromptViewModel>(null, ViewModelConstants.NavigationModeClearBundle);
            // The bag is swapped only after navigating, so later code or user ID pushes no longer
            // reach this instance.
            _disposeBag.Dispose();
            _disposeBag = new DisposeBag();
            await _taskCacheService.Cache(_questionService.UpdateRequiredProfileStaticDataAsync, TaskCacheServiceKeys.QuestionServiceUpdateRequiredProfileStaticData, TaskCacheServiceKeys.SuccessPredicate, false);
        }

        /// <summary>
        /// Sends the current Code together with the UserId property, not the UserId held inside
        /// ActivationCode. The spinner is cleared on success, on rejection and on exception. A
        /// rejection shows the server's message on the main thread through a service resolved from
        /// Mvx, while an exception shows a generic activation message through the injected service.
        /// </summary>
        void PostActivationCode() {
            ShowNetworkSpinner = true;
            var activationCodeDetails = new ActivationCodeData() { ActivationCode = _activationCode.Code, UserId = UserId };
            _disposeBag.Add(RestService.SharedRestService.PostActivationCode(activationCodeDetails)
                .Subscribe(async (ActivationCodeResponse res) => {
                    ShowNetworkSpinner = false;
                    if (res.Success) {
                        await NavigateToCreateProfileView(res);
                    } else {
                        LogService.SharedLogService.Error(res.ErrorMessage);
                        InvokeOnMainThread(() => {
                            Mvx.Resolve<IUserFeedbackService>().ShowAlert(new UserFeedbackDetails {
                                Message = res.ErrorMessage,
                                Ok = SimpleStrings.MessageAlertDismissButtonText,
                                Cancel = string.Empty,
                                LinkLabel = string.Empty,
                                LinkUrlString = string.Empty
                            });
                        });
                    }
                }, (Exception ex) => {
                    ShowNetworkSpinner = false;
                    LogService.SharedLogService.Error(string.Format("Post activation code raised exception {0}", ex.Message));
                    _userFeedbackPlugin.ShowAlert(new UserFeedbackDetails {
                        Message = SimpleStrings.ActivationUnknownErrorOccurredMessage,
                        Ok = SimpleStrings.ErrorAlertDismissButtonText
                    });
                }, () => {

                }));
        }

        /// <summary>
        /// Every outcome attaches okAction to its feedback, so the one-time resend command stays
        /// used up until that feedback's OK action resets it.
        /// </summary>
        void PostResendActivationCode() {
            ShowNetworkSpinner = true;
            var resendActivationCode = new ResendActivationCodeData {
                UserId = UserId
            };

            Action okAction = () => {
                ResendCodeCommand.Reset();
            };

            _disposeBag.Add(RestService.SharedRestService.PostResendActivationCode(resendActivationCode)
                .Subscribe((ResendActivationCodeResponse res) => {
                ShowNetworkSpinner = false;
                    if (res.Success) {
                        InvokeOnMainThread(() => {
                            Mvx.Resolve<IUserFeedbackService>().ShowLink(new UserFeedbackDetails {
                                Title = SimpleStrings.ActivationCodeResendTitle,
                                Message = SimpleStrings.ActivationCodeResendMessage,
                                Ok = SimpleStrings.MessageAlertDismissButtonText,
                                OkAction = okAction,
                            });
                        });

                    } else {
                        LogService.SharedLogService.Error(res.ErrorMessage);
                        _userFeedbackPlugin.ShowAlert(new UserFeedbackDetails {
                            Message = res.ErrorMessage,
                            Ok = SimpleStrings.ErrorAlertDismissButtonText,
                            OkAction = okAction
                        });
                    }
                }, (Exception ex) => {
                ShowNetworkSpinner = false;
                    LogService.SharedLogService.Error(string.Format("Post resend activation code raised exception {0}", ex.Message));
                    _userFeedbackPlugin.ShowAlert(new UserFeedbackDetails {
                        Message = SimpleStrings.ResendActivationCodeUnknownOccurredErrorMessage,
                        Ok = SimpleStrings.ErrorAlertDismissButtonText,
                        OkAction = okAction
                    });
                }, () => {

                }));
        }

        /// <summary>
        /// Example: Code "1234" with UserId null gives false, and once a non-empty UserId arrives
        /// its setter recomputes this to true. The null test comes first so that Code is never read
        /// through a null object.
        /// </summary>
        bool CalcSubmitButtonStatus() {
            bool isCodeValid = _activationCode != null && !String.IsNullOrEmpty(Code);
            bool isUserIdValid = !String.IsNullOrEmpty(UserId);
            return isCodeValid && isUserIdValid;
        }

        /// <summary>
        /// The ID of the user that is sent along with the activation code.
        /// </summary>
        /// <value>The user identifier.</value>
		public string UserId {
            get { return _userId; }
            set {
                // Recomputes the button only when SetProperty reports an actual change.
                if (SetProperty(ref _userId, value)) {
                    SubmitButtonEnabled = CalcSubmitButtonStatus();
                }
            }
        }

        /// <summary>
        /// The code that will be sent to the server
        /// </summary>
        public string Code {
            get { return _activationCode.Code; }
            set {
                // Writes into the field of the current ActivationCode object, so replacing that
                // object changes what this property returns.
                if (SetProperty(ref _activationCode.Code, value)) {
                    SubmitButtonEnabled = CalcSubmitButtonStatus();
                }
            }
        }

        /// <summary>
        /// Submits the activation code via a post
        /// </summary>
        public DelegateCommand SubmitCommand {
            get {
                if (_submitCommand == null) {
                    // Created on first access and reused afterwards; it posts whatever Code and
                    // UserId hold at the moment it runs.
                    _submitCommand = new DelegateCommand(PostActivationCode);
                }
                return _submitCommand;                
            }
        }

        public OneTimeCommand ResendCodeCommand {
            get {
                // Reset is called from okAction in PostResendActivationCode, which makes the
                // command usable again.
                _resendCodeCommand = _resendCodeCommand ?? new OneTimeCommand(new DelegateCommand(PostResendActivationCode));
                return _resendCodeCommand;
            }
        }

        /// <summary>
        /// Disables or enables the submit button.
        /// </summary>
        public bool SubmitButtonEnabled {
            get { return _submitButtonEnabled; }
            set {
                // Only a real change reaches SetProperty, so repeated assignments of the same
                // value raise no notification.
                if (_submitButtonEnabled != value) {
                    SetProperty(ref _submitButtonEnabled, value);
                }
            }
        }

        public bool ShowNetworkSpinner {
            get { return _showNetworkSpinner; }
            set {
                if (_showNetworkSpinner != value) {
                    SetProperty(ref _showNetworkSpinner, value);
                }
            }
        }

        public void Init(string activationCode, string userId) {
            _pendingActivationCode = activationCode;
            _pendingUserId = userId;
        }

        #endregion
        #region Lifecycle

        public override void Start() {
            base.Start();

            // Each code pushed from the defaults replaces ActivationCode and is posted at once
            // when UserId is already set. If UserId is still empty at that point, nothing is
            // posted, and a UserId that arrives later only enables the button.
            _disposeBag.Add(UserDefaults.SharedUserDefaults.ActivationCode()
                .Subscribe((ActivationCode code) => {
                    ActivationCode = code;
                    LogService.SharedLogService.Info(string.Format("Received code {0}", code.Code));

                    if (CalcSubmitButtonStatus()) {
                        PostActivationCode();
                        // Set after posting because replacing ActivationCode does not recompute
                        // the button by itself.
                        SubmitButtonEnabled = true;
                    }
                }));
            _disposeBag.Add(UserDefaults.SharedUserDefaults.UserId()
                .Subscribe((string userId) => {
                    UserId = userId;
                }));

            if (!string.IsNullOrEmpty(_pendingActivationCode)) {
                // Assigning directly does not submit, unlike the subscription above. A deep-linked
                // user ID replaces the stored one, as the post uses the UserId property, and the
                // submit button follows both.
                ActivationCode = new ActivationCode() { Code = _pendingActivationCode, UserId = _pendingUserId };
                if (!string.IsNullOrEmpty(_pendingUserId)) {
                    UserId = _pendingUserId;
                }
                // Example: Init("1234", null) keeps whatever UserId the stream supplied, so the
                // button is enabled only if that value is non-empty.
                SubmitButtonEnabled = CalcSubmitButtonStatus();
            }
        }


        #endregion
    }
}
