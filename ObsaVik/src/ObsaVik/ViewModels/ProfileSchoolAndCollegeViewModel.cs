/*
 * Edits the GCSE maths grade, GCSE English grade and UCAS points in the profile. UpdateFromUser
 * fills the three fields from a User. Each setter then recomputes EnableNextButton, and
 * CreateUpdatedUser writes the fields back onto a mapped copy. NextCommand saves the profile and
 * moves on to the undergraduate page, passing InitialJourney forward. Init awaits a cached refresh
 * of profile static data before calling BaseInit. Close behaviour and PopToRootView both depend on
 * InitialJourney.
 */
namespace ObsaVik.ViewModels
{
	using System;
	using System.Threading.Tasks;

	using AutoMapper;

	using DORTALIX.Commands;

	using Renledor.Services;

	using ObsaVik.ViewModels;

	using MvvmCross.Platform;

	public class ProfileSchoolAndCollegeViewModel : BaseProfileViewModel, INavigationConfiguration, IHasBottomBarViewModel
	{
		private string _gcseMaths;

		private string _gcseEnglish;

		private string _ucasPoints;
		
		public ProfileSchoolAndCollegeViewModel(
			IQuestionService questionService, 
			IUserService userService, 
			ITaskCacheService taskCacheService,
			IMapper mapper)
			: base(questionService, userService, taskCacheService, mapper)
		{
		}

		protected override void UpdateFromUser(User user)
		{
			this.GcseMaths = user.GcseMathsGrade;
			this.GcseEnglish = user.GcseEnglishGrade;
			// Points of zero or less show as an empty field rather than "0". For example, 0 gives
			// "" and 120 gives "120".
			this.UcasPoints = user.TotalUcasPoints > 0 ? user.TotalUcasPoints.ToString() : string.Empty;

			// Recomputed once more after all three fields are loaded, so the button matches the
			// loaded user.
			this.CalculateNextButtonState();
		}

		protected override User CreateUpdatedUser(User user)
		{
			// The returned User is built by the mapper from the given one, and then this page's
			// three fields are overwritten on it.
			User newUser = this._mapper.Map<User>(user);

			newUser.GcseMathsGrade = this.GcseMaths;
			newUser.GcseEnglishGrade = this.GcseEnglish;

			int ucasPoints;
			// The TryParse result is not checked. Empty or non-numeric text leaves ucasPoints at
			// 0, so both "" and "abc" are stored as 0.
			int.TryParse(this.UcasPoints, out ucasPoints);
			newUser.TotalUcasPoints = ucasPoints;
			
			return newUser;
		}

		private void ShowGcseMathsHelp()
		{
			// The container resolves the feedback service on each call. The alert has a dismiss
			// button, empty cancel text and a labelled link button.
			Mvx.Resolve<IUserFeedbackService>().ShowLink(
				new UserFeedbackDetails
				{
					Message = SimpleStrings.GcseMathMoreInfoText,
					Ok = SimpleStrings.MessageAlertDismissButtonText,
					Cancel = string.Empty,
					LinkLabel = SimpleStrings.MoreInfoButtonTitle,
					LinkUrlString = "http://www.ucas.com/sites/default/files/2015-international-qualifications.pdf"
				});
		}

		private void ShowGcseEnglishHelp()
		{
			Mvx.Resolve<IUserFeedbackService>().ShowLink(
				new UserFeedbackDetails
				{
					Message = SimpleStrings.GcseEnglishMoreInfoText,
					Ok = SimpleStrings.MessageAlertDismissButtonText,
					Cancel = string.Empty,
					LinkLabel = SimpleStrings.MoreInfoButtonTitle,
					LinkUrlString = "http://www.ucas.com/sites/default/files/2015-international-qualifications.pdf"
				});
		}
		
		private void ShowUcasPointsHelp()
		{
			Mvx.Resolve<IUserFeedbackService>().ShowLink(
				new UserFeedbackDetails
				{
					Message = SimpleStrings.UcasMoreInfoText,
					Ok = SimpleStrings.MessageAlertDismissButtonText,
					Cancel = string.Empty,
					LinkLabel = SimpleStrings.MoreInfoButtonTitle,
					LinkUrlString = "http://www.ucas.com/ucas/undergraduate/getting-started/entry-requirements/tariff"
				});
		}
		
		private async Task NavigateToUndergraduateUniversity()
		{
			// Navigation waits until the save has finished. The next page receives the current
			// initialJourney value.
			await this.PostAndSaveProfile();
			this.ShowViewModel<ProfileUniversityUndergraduateViewModel>(new { initialJourney = this.InitialJourney });
		}
		
		private void NavigateOnClose()
		{
			// During the initial journey the page simply closes. Otherwise the bottom bar's Tests
			// command runs instead.
			if (this.InitialJourney)
			{
				this.Close(this);
			}
			else
			{
				this.BottomBarViewModel.TestsCommand.Execute(null);
			}
		}

		public string GcseMaths
		{
			get
			{
				return this._gcseMaths;
			}
			set
			{
				this.SetProperty(ref this._gcseMaths, value);
				this.CalculateNextButtonState();
			}
		}

		public string GcseEnglish
		{
			get
			{
				return this._gcseEnglish;
			}
			set
			{
				this.SetProperty(ref this._gcseEnglish, value);
				this.CalculateNextButtonState();
			}
		}

		public string UcasPoints
		{
			get
			{
				return this._ucasPoints;
			}
			set
			{
				// UCAS points param is an int, but is registered as a string due to UI validity so will auto convert
				// zero to an empty string. This will convert back so that when reverting UI text to the bind text,
				// the non-converting version is used
				if (value == "0")
				{
					value = string.Empty;
				}

				this.SetProperty(ref this._ucasPoints, value);
				this.CalculateNextButtonState();
			}
		}

		private void CalculateNextButtonState()
		{
			// Next is enabled only when both GCSE grades are non-empty, so UCAS points are
			// optional. For example, Maths "B" with English "" gives false.
			this.EnableNextButton = !(string.IsNullOrEmpty(this.GcseEnglish) || string.IsNullOrEmpty(this.GcseMaths));
		}

		public bool PopToRootView
		{
			get
			{
				// Always the inverse of InitialJourney, so it is true only outside the initial
				// journey.
				return !this.InitialJourney;
			}
		}

		private DelegateCommand _GcseMathsHelpCommand;
		
		public DelegateCommand GcseMathsHelpCommand
		{
			get
			{
				if (_GcseMathsHelpCommand == null)
                    _GcseMathsHelpCommand = new DelegateCommand(ShowGcseMathsHelp);
				return _GcseMathsHelpCommand;
			}
		}
		private DelegateCommand _GcseEnglishHelpCommand;
		
		public DelegateCommand GcseEnglishHelpCommand
		{
			get
			{
				if (_GcseEnglishHelpCommand == null)
                    _GcseEnglishHelpCommand = new DelegateCommand(ShowGcseEnglishHelp);
				return _GcseEnglishHelpCommand;
			}
		}
		private DelegateCommand _UcasPointsHelpCommand;
		
		public DelegateCommand UcasPointsHelpCommand
		{
			get
			{
				if (_UcasPointsHelpCommand == null)
                    _UcasPointsHelpCommand = new DelegateCommand(ShowUcasPointsHelp);
				return _UcasPointsHelpCommand;
			}
		}
		private OneTimeCommand _nextCommand;

		public override OneTimeCommand NextCommand
		{
			get
			{
				// Built once. The AsyncDelegateCommand reads EnableNextButton as its can-execute
				// condition, and the OneTimeCommand wraps it.
				this._nextCommand = this._nextCommand
					?? new OneTimeCommand(new AsyncDelegateCommand(this.NavigateToUndergraduateUniversity, () => this.EnableNextButton));

				return this._nextCommand;
			}
		}

		private DelegateCommand _closeCommand;

		public override DelegateCommand CloseCommand
		{
			get
			{
				this._closeCommand = this._closeCommand ?? new DelegateCommand(this.NavigateOnClose);
				return this._closeCommand;
			}
		}
		public async Task Init(bool initialJourney)
		{
            // The static-data refresh runs through the task cache under a shared key and success
            // predicate. If the awaited task throws, BaseInit is not reached, so InitialJourney
            // stays unset.
            await this._taskCacheService.Cache(
                                          () => this._questionService.UpdateRequiredProfileStaticDataAsync(),
                                          TaskCacheServiceKeys.QuestionServiceUpdateRequiredProfileStaticData,
                               Renledor.Services.TaskCacheServiceKeys.SuccessPredicate,
                               false);

            this.BaseInit(initialJourney);
		}
	}
}
