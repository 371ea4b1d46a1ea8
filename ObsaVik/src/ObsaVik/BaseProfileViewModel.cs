/*
 * Abstract base for profile screens that moves data between the user service and a subclass's
 * editable fields. BaseInit records whether the screen is part of the initial journey and then has
 * the subclass fill itself from the service's current user through UpdateFromUser.
 * PostAndSaveProfile goes the other way: the subclass builds an updated User from the current one,
 * and that user is handed to the service to post and save. EnableNextButton tells the subclass's
 * NextCommand to re-query its executability whenever the flag really changes.
 */
using System;
using DORTALIX.ViewModels;
using DORTALIX.Commands;
using DORTALIX;
using Renledor.Services;
using ObsaVik.ViewModels;
using System.Threading.Tasks;
using AutoMapper;

namespace ObsaVik
{
    public abstract class BaseProfileViewModel : DortalixViewModel
    {
        /// <summary>
        /// Instance field, so each view model owns its own bag rather than sharing one.
        /// </summary>
        internal DisposeBag _disposeBag = new DisposeBag();

        internal IUserService _userService;
        internal IQuestionService _questionService;
        internal ITaskCacheService _taskCacheService;
        internal IMapper _mapper;
        protected bool _initialJourney;

        /// <summary>
        /// Every profile screen starts with the bottom bar on the Profile page.
        /// </summary>
        private BottomBarViewModel _bottomBarViewModel = new BottomBarViewModel()
        {
            CurrentPage = BottomBarPage.Profile,
        };

        public BaseProfileViewModel(IQuestionService questionService, IUserService userService, ITaskCacheService taskCacheService, IMapper mapper)
        {
            _questionService = questionService;
            _userService = userService;
            _taskCacheService = taskCacheService;
            _mapper = mapper;
        }

        public bool InitialJourney
        {
            get
            {
                return _initialJourney;
            }
            set
            {
                SetProperty(ref _initialJourney, value);
            }
        }

        public void BaseInit(bool initialJourney)
        {
            // Writes the field directly, bypassing the InitialJourney setter, and does so before
            // UpdateFromUser so the subclass already sees the new value while filling itself.
            _initialJourney = initialJourney;

            UpdateFromUser(_userService.CurrentUser);
        }

        public BottomBarViewModel BottomBarViewModel
        {
            get
            {
                return _bottomBarViewModel;
            }
            set
            {
                SetProperty<BottomBarViewModel>(ref _bottomBarViewModel, value);
            }
        }

        protected async Task PostAndSaveProfile()
        {
            // The subclass receives the service's current user and returns the user to send;
            // whatever it returns is what gets posted and saved.
            User user = CreateUpdatedUser(_userService.CurrentUser);
            await _userService.PostAndSaveUserAsync(user);
        }

        /// <summary>
        /// Called by BaseInit with the service's current user, so subclasses copy that user's
        /// values into their own fields here.
        /// </summary>
        protected abstract void UpdateFromUser(User user);

        /// <summary>
        /// Called by PostAndSaveProfile; the result is the user that is posted, so it must carry
        /// every field the server should keep.
        /// </summary>
        protected abstract User CreateUpdatedUser(User user);

        bool _enableNextButton;
        public bool EnableNextButton
        {
            get
            {
                return _enableNextButton;
            }
            set
            {
                // RaiseCanExecuteChanged runs only when SetProperty reports a change, so the
                // NextCommand getter must already return a usable command whenever this flag
                // changes.
                if (SetProperty(ref _enableNextButton, value))
                {
                    NextCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public abstract OneTimeCommand NextCommand { get; }
    }
}
