/*
 * Backs the settings screen: a single grouped list of rows, a bottom bar set to the Settings page,
 * and a logout command. Init refreshes the required diversity data through the task cache.
 * Selecting a row passes its text to RowSelectedCommand, which matches it against the same string
 * constants that fill the list and opens the matching page.
 */
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using Renledor.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace ObsaVik.ViewModels
{
    public class SettingsViewModel : DortalixViewModel, IHasBottomBarViewModel
    {
        IQuestionService _questionService;
        IUserService _userService;
        ITaskCacheService _taskCacheService;

        private BottomBarViewModel _bottomBarViewModel;

        public SettingsViewModel(IQuestionService questionService, IUserService userService, ITaskCacheService taskCacheService)
        {
            // The bottom bar is created here, marked as the Settings page, so it is ready before
            // Init runs.
            _bottomBarViewModel = new BottomBarViewModel { CurrentPage = BottomBarPage.Settings };
            _questionService = questionService;
            _userService = userService;
            _taskCacheService = taskCacheService;
        }

        public async Task Init()
        {
            // The call runs through the task cache under a fixed key, with SuccessPredicate
            // judging its result.
            await _taskCacheService.Cache(_questionService.UpdateRequiredDiversityDataAsync, TaskCacheServiceKeys.QuestionServiceUpdateRequiredDiversityData, TaskCacheServiceKeys.SuccessPredicate);
        }

        public BottomBarViewModel BottomBarViewModel
        {
            get
            {
                return _bottomBarViewModel;
            }
            set
            {
                // SetProperty runs only for a different instance, so assigning the same bottom bar
                // raises no change.
                if (_bottomBarViewModel != value)
                {
                    SetProperty(ref _bottomBarViewModel, value);
                }
            }
        }

        AsyncDelegateCommand _logoutCommand;
        public AsyncDelegateCommand LogoutCommand
        {
            get
            {
                if (_logoutCommand == null)
                {
                    _logoutCommand = new AsyncDelegateCommand(async () =>
                    {
                        // The shared REST service is suspended for the whole teardown and resumed
                        // only after both question and user data are cleared.
                        RestService.SharedRestService.Suspend();
                        // Emptying the task cache means later cached calls, such as the Init
                        // fetches, run again instead of returning this session's results.
                        _taskCacheService.Clear();
                        await _userService.ClearAndSaveUserAsync();
                        _questionService.ClearQuestionDataForLogout();
                        _questionService.ClearUserDataForLogout();
                        RestService.SharedRestService.Resume();
                        // Navigates to the welcome root with the clear navigation bundle once all
                        // data has been cleared.
                        ShowViewModel<WelcomeRootViewModel>(null, ViewModelConstants.NavigationModeClearBundle);
                    });
                }
                return _logoutCommand;
            }
        }

        DelegateCommand<string> _rowSelectedCommand;
        public DelegateCommand<string> RowSelectedCommand
        {
            get
            {
                if (_rowSelectedCommand == null)
                {
                    // Each check is separate and compares string values, so a row text that
                    // matches none of the constants does nothing.
                    _rowSelectedCommand = new DelegateCommand<string>((typedItem) =>
                    {
                        if (typedItem == ObsaVik.SimpleStrings.SettingsAboutZenroZo)
                        {
                            ShowViewModel<AboutZenroZoViewModel>();
                        }

                        if (typedItem == ObsaVik.SimpleStrings.SettingsNotifications)
                        {
                            ShowViewModel<NotificationsAndCommunicationsViewModel>();
                        }

                        if (typedItem == ObsaVik.SimpleStrings.SettingsFAQs)
                        {
                            ShowViewModel<FAQViewModel>();
                        }

                        if (typedItem == ObsaVik.SimpleStrings.SettingsTnCs)
                        {
                            ShowViewModel<TermsConditionsViewModel>();
                        }

                        if (typedItem == ObsaVik.SimpleStrings.SettingsHonestyStatement)
                        {
                            ShowViewModel<HonestyStatementViewModel>();
                        }

                        if (typedItem == ObsaVik.SimpleStrings.SettingsPrivatePolicy)
                        {
                            ShowViewModel<PrivacyPolicyViewModel>();
                        }

                        if (typedItem == ObsaVik.SimpleStrings.SettingsDisability)
                        {
                            ShowViewModel<DisabilityViewModel>();
                        }

                        if (typedItem == ObsaVik.SimpleStrings.SettingsDiversity)
                        {
                            ShowViewModel<DiversityViewModel>();
                        }
                    });
                }
                return _rowSelectedCommand;
            }
        }

        /// <summary>
        /// One section, "Section1", holds eight rows; their order here is their order in the list,
        /// and each text equals a constant checked in RowSelectedCommand.
        /// </summary>
        readonly Dictionary<string, List<string>> _items = new Dictionary<string, List<string>>
        {
            {
                "Section1",
                new List<string>
                {
                    ObsaVik.SimpleStrings.SettingsAboutZenroZo,
                    ObsaVik.SimpleStrings.SettingsTnCs,
                    ObsaVik.SimpleStrings.SettingsPrivatePolicy,
                    ObsaVik.SimpleStrings.SettingsHonestyStatement,
                    ObsaVik.SimpleStrings.SettingsFAQs,
                    ObsaVik.SimpleStrings.SettingsNotifications,
                    ObsaVik.SimpleStrings.SettingsDiversity,
                    ObsaVik.SimpleStrings.SettingsDisability,
                }
            },
        };

        public IEnumerable<IGrouping<string, string>> Items
        {
            get
            {
                // Flattening and then grouping by key yields one group per section; GroupBy keeps
                // first-seen order, so this returns one "Section1" group with the eight rows in
                // the order listed.
                return FlattenedItems().GroupBy(x => x.Key, x => x.Value);
            }
        }

        private IEnumerable<KeyValuePair<string, string>> FlattenedItems()
        {
            // Lazily pairs each row with its section key, one pair per row.
            foreach (var key in _items.Keys)
            {
                foreach (var item in _items[key])
                {
                    yield return new KeyValuePair<string, string>(key, item);
                }
            }
        }
    }
}
