/*
 * Gates the start of profile creation on required static question data. Init fetches the current
 * user and then awaits the data download, so the download starts only after the fetch completes.
 * While the download runs, ShowNetworkSpinner is true. A true result enables the create-profile
 * button. A false result shows an alert and then takes the same route as the skip command: it
 * records the hexagon boot state and shows the hexagon with the clear bundle. The begin command
 * pushes the school-and-college profile screen with an initial-journey flag.
 */
using System;
using System.Reactive.Linq;
using System.Reactive;
using MvvmCross.Core.ViewModels;
using Renledor.Services;

using ObsaVik.RequestTypes;
using ObsaVik.ResponseTypes;
using Newtonsoft.Json;
using DORTALIX.Commands;
using DORTALIX;
using System.Threading.Tasks;

namespace ObsaVik.ViewModels
{
    public class CreateProfilePromptViewModel : MvxViewModel
    {
        /// <summary>
        /// Written only by DownloadRequiredProfileStaticDataAsync from the cached task's result, so
        /// it stays false until Init's download has finished.
        /// </summary>
        private bool _hasRequiredData;
        IQuestionService _questionService;
        readonly IUserService _userService;
        readonly ITaskCacheService _taskCacheService;
        readonly IUserFeedbackService _userFeedbackService;

		public CreateProfilePromptViewModel (IQuestionService questionService, IUserService userService, ITaskCacheService taskCacheService, IUserFeedbackService userFeedbackService)
        {
            _questionService = questionService;
            _userService = userService;
            _taskCacheService = taskCacheService;
            _userFeedbackService = userFeedbackService;
        }

        /// <summary>
        /// The user fetch is awaited first, so an exception from it propagates out of Init before
        /// the static data download starts.
        /// </summary>
        public async Task Init()
        {
            await _userService.FetchUserAsync();
            await this.DownloadRequiredProfileStaticDataAsync();
        }
        #region Navigation
        /// <summary>
        /// The boot state is written before navigating, and the hexagon view is shown with
        /// NavigationModeClearBundle as its presentation bundle.
        /// </summary>
        private void NavigateToTestHexagonView()
        {
            UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowTestHexagon, true);
            ShowViewModel<SelectTestsHexagonViewModel>(presentationBundle: ViewModelConstants.NavigationModeClearBundle);
        }

        private void NavigateToFirstProfileScreen()
        {
            // The first profile screen starts the initial journey on top of the prompt, so its
            // back button returns to it.
            ShowViewModel<ProfileSchoolAndCollegeViewModel>(new { initialJourney = true });
        }

        #endregion
        #region Visible model properties
        #region View model command properties
        /// <summary>
        /// Created on first read and kept in the field, so every binding that reads SkipCommand
        /// gets the same command instance.
        /// </summary>
        private DelegateCommand _skipCommand;
        public DelegateCommand SkipCommand
        {
            get
            {
                if (_skipCommand == null)
                {
                    _skipCommand = new DelegateCommand(NavigateToTestHexagonView);
                }
                return _skipCommand;
            }
        }

        private DelegateCommand _beginCreateProfileCommand;
        public DelegateCommand BeginCreateProfileCommand
        {
            get
            {
                if (_beginCreateProfileCommand == null)
                {
                    _beginCreateProfileCommand = new DelegateCommand(NavigateToFirstProfileScreen);
                }
                return _beginCreateProfileCommand;
            }
        }

        private bool _createProfileButtonEnabled;
        public bool CreateProfileButtonEnabled
        {
            get { return _createProfileButtonEnabled; }
            set 
            {
                // The equality guard skips SetProperty for an unchanged value, so repeated
                // assignments of the same value raise no change notification.
                if(_createProfileButtonEnabled != value)
                {
                    base.SetProperty(ref _createProfileButtonEnabled, value);
                }
            }
        }

        private bool _showNetworkSpinner;
        public bool ShowNetworkSpinner
        {
            get { return _showNetworkSpinner; }
            set
            {
                if(_showNetworkSpinner != value)
                {
                    base.SetProperty(ref _showNetworkSpinner, value);
                }
            }
        }
        #endregion

        /// <summary>
        /// The spinner goes on before the await and off after whichever branch runs, so it stays
        /// visible while the failure alert is raised and navigation starts.
        /// </summary>
        private async Task DownloadRequiredProfileStaticDataAsync()
        {
          this.ShowNetworkSpinner = true;

          // The update method is handed to the task cache rather than called directly, with a
          // fixed key, the shared success predicate as keep predicate and forceStart false; the
          // boolean the cache returns decides both branches below.
          _hasRequiredData = await _taskCacheService.Cache<bool>(_questionService.UpdateRequiredProfileStaticDataAsync, TaskCacheServiceKeys.QuestionServiceUpdateRequiredProfileStaticData, keepPredicate: TaskCacheServiceKeys.SuccessPredicate, forceStart: false);

            if (_hasRequiredData)
            {
                CreateProfileButtonEnabled = true;
            }
            else
            {
                // Explicitly disabled on failure before the alert with a dismiss button is shown.
                this.CreateProfileButtonEnabled = false;
                _userFeedbackService.ShowAlert(new UserFeedbackDetails
                {
                    Ok = SimpleStrings.MessageAlertDismissButtonText,
                    Message = SimpleStrings.FailedToDownloadReguiredDataError
                });

                // These are the same two steps as NavigateToTestHexagonView: record the hexagon
                // boot state, then show the hexagon with the clear bundle.
                UserDefaults.SharedUserDefaults.UpdateBootState(BootState.ShowTestHexagon, true);
                this.ShowViewModel<SelectTestsHexagonViewModel>(presentationBundle: ViewModelConstants.NavigationModeClearBundle);
            }
            this.ShowNetworkSpinner = false;
        }
        #endregion
    }
}
