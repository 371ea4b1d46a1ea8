/*
 * Drives tab navigation for the bottom bar and keeps a back history in a static list shared by
 * every instance. Each navigate method returns early when the current page or the guard flag rules
 * it out. Otherwise it clears the guard flag and records its page at the end of the history, or
 * clears the history for a guest's profile tap. It then shows the tab's view model with the shared
 * clear-stack bundle. GoBack pops the last page and calls the navigate method for the page that is
 * now last. The constructor reads the user state in the background to decide whether the profile
 * button is enabled and whether it leads to the welcome screen.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Renledor.Services;
using DORTALIX.ViewModels;
using DORTALIX.Commands;
using ObsaVik.Extensions;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Newtonsoft.Json;

namespace ObsaVik.ViewModels
{
    public enum BottomBarPage
    {
        None,
        Profile,
        Tests,
        Schemes,
        Settings
    }

    public class BottomBarViewModel : DortalixViewModel
    {
        IQuestionService _questionService;
        ITaskCacheService _taskCacheService;
        bool _redirectProfileToLogin;

        /// <summary>
        /// Static, so every instance reads and changes the same history; it starts with Tests as
        /// the root entry.
        /// </summary>
        static List<BottomBarPage> s_history = new List<BottomBarPage>() { BottomBarPage.Tests };
        /// <summary>
        /// Every tab navigation passes this same bundle, which maps the navigation mode key to the
        /// clear-stack value.
        /// </summary>
        static MvxBundle s_navigationBundle = new MvxBundle(new Dictionary<string, string> { { ViewModelConstants.NavigationModeKey, ViewModelConstants.NavigationModeClearStack } });

        public BottomBarViewModel()
        {
            _questionService = Mvx.Resolve<IQuestionService>();
            _taskCacheService = Mvx.Resolve<ITaskCacheService>();

            // Runs off the calling thread, so the profile button starts disabled and may be
            // enabled later; only the first value of each observable is used.
            Task.Run(async () =>
            {
                var state = await UserDefaults.SharedUserDefaults.UserState().Take(1).ToTask();

                // Guests get an enabled profile button that leads to the welcome screen instead of
                // the profile.
                if(state == UserState.Guest)
                {
                    ProfileButtonEnabled = true;
                    _redirectProfileToLogin = true;
                    return;
                }

                var hasProfile = await _questionService.HasRequiredUserProfileStatic().Take(1).ToTask();

                // Without a required profile the button stays disabled and the redirect flag keeps
                // its default of false.
                if (hasProfile)
                {
                    ProfileButtonEnabled = true;
                    _redirectProfileToLogin = false;
                }
            });
        }

        #region System Bar Navigation

        static void AddToHistory(BottomBarPage page)
        {
            // Removing earlier copies keeps each page in the list at most once, moved to the end;
            // e.g. [Tests, Schemes, Profile] plus Schemes becomes [Tests, Profile, Schemes].
            s_history.RemoveAll(x => x == page);
            s_history.Add(page);
        }

        static void ClearHistory()
        {
            s_history.Clear();
        }

        /// <summary>
        /// Implements the back command. Goes back to previous page in history.
        /// </summary>
        /// <returns>True if the page could be changed. False if it is at the root page.</returns>
        public bool GoBack()
        {
            // 0 is an invalid state, because there must always be a single root page if there is a navigation bar
            if (s_history.Count == 0)
                return false;

            // The last entry is the page being left; the entry before it becomes the target.
            BottomBarPage currentPage = s_history.Last();
            s_history.Remove(currentPage);

            // Only the root was left, so it is put back and false is returned.
            if (s_history.Count == 0)
            {
                s_history.Add(currentPage);
                return false;
            }

            // For [Tests, Schemes] this removes Schemes and navigates to Tests, whose method adds
            // Tests back at the end; if the target's guard returns early, the popped entry stays
            // removed and true is still returned.
            switch (s_history.Last())
            {
                case BottomBarPage.Profile:
                    NavigateToProfile();
                    break;
                case BottomBarPage.Schemes:
                    NavigateToSchemes();
                    break;
                case BottomBarPage.Settings:
                    // Not awaited, so GoBack returns before the settings content update finishes.
                    NavigateToSettings().Forget();
                    break;
                case BottomBarPage.Tests:
                    NavigateToTests();
                    break;
            }

            return true;
        }

        /// <summary>
        /// Each navigate method sets this false before showing a page, so later commands on this
        /// instance return without navigating while it stays false.
        /// </summary>
        bool _canNavigate = true;

        #endregion

        #region Properties

        BottomBarPage _currentPage;
        public BottomBarPage CurrentPage
        {
            get{ return _currentPage; }
            set{ SetProperty(ref _currentPage, value);} 
        }

        bool _profileButtonEnabled;
        public bool ProfileButtonEnabled
        {
            get{ return _profileButtonEnabled; }
            set{ SetProperty(ref _profileButtonEnabled, value); }
        }

        #endregion

        #region Commands

        DelegateCommand _profileCommand;
        public DelegateCommand ProfileCommand
        {
            get
            {
                // Created on first access and then reused, so every binding gets the same command
                // instance; the other commands follow the same pattern.
                _profileCommand = _profileCommand ?? new DelegateCommand(NavigateToProfile);
                return _profileCommand;
            }
        }

        DelegateCommand _testsCommand;
        public DelegateCommand TestsCommand
        {
            get
            {
                _testsCommand = _testsCommand ?? new DelegateCommand(NavigateToTests);
                return _testsCommand;
            }
        }

        DelegateCommand _schemesCommand;
        public DelegateCommand SchemesCommand
        {
            get
            {
                _schemesCommand = _schemesCommand ?? new DelegateCommand(NavigateToSchemes);
                return _schemesCommand;
            }
        }

        AsyncDelegateCommand _settingsCommand;
        public AsyncDelegateCommand SettingsCommand
        {
            get
            {
                _settingsCommand = _settingsCommand ?? new AsyncDelegateCommand(NavigateToSettings);
                return _settingsCommand;
            }
        }

        void NavigateToProfile()
        {
            // Unlike the other tabs, this checks for None rather than its own page, so it does
            // nothing until CurrentPage is set and can re-show the profile while already on it.
            if (_currentPage == BottomBarPage.None || !_canNavigate)
                return;

            _canNavigate = false;

            if (_redirectProfileToLogin)
            {
                // Going to the welcome screen drops all history, so GoBack returns false until a
                // tab is recorded again.
                ClearHistory();
                ShowViewModel<WelcomeRootViewModel>(null, s_navigationBundle);
            }
            else
            {
                AddToHistory(BottomBarPage.Profile);
                ShowViewModel<ProfileSchoolAndCollegeViewModel>(new { IsRequestingHelp = false }, s_navigationBundle);
            }
        }

        void NavigateToTests()
        {
            if (_currentPage == BottomBarPage.Tests || !_canNavigate)
                return;

            _canNavigate = false;

            AddToHistory(BottomBarPage.Tests);
            ShowViewModel<SelectTestsHexagonViewModel>(null, s_navigationBundle);
        }

        void NavigateToSchemes()
        {
            if (_currentPage == BottomBarPage.Schemes || !_canNavigate)
                return;

            _canNavigate = false;

            AddToHistory(BottomBarPage.Schemes);
            ShowViewModel<SchemesTableViewModel>(null, s_navigationBundle);
        }

        async Task NavigateToSettings()
        {
            if (_currentPage == BottomBarPage.Settings || !_canNavigate)
                return;

            _canNavigate = false;

            // The content-page update finishes before history changes; if it throws, Settings is
            // neither recorded nor shown and _canNavigate stays false.
            await _taskCacheService.Cache(_questionService.UpdateContentPagesAsync, TaskCacheServiceKeys.QuestionServiceUpdateContentPages, TaskCacheServiceKeys.SuccessPredicate);

            AddToHistory(BottomBarPage.Settings);
            ShowViewModel<SettingsViewModel>(null, s_navigationBundle);
        }

        #endregion
    }
}
