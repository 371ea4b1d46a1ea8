namespace ObsaVik.ViewModels
{
	using System.Threading.Tasks;

	using AutoMapper;

	using DORTALIX.Commands;

	using Renledor.Services;

	/// <summary>
	/// Postgraduate degree step, reached from the undergraduate step; Save finishes the profile.
	/// </summary>
	public class ProfileUniversityPostGraduateViewModel : BaseProfileUniversityViewModel
	{
		private OneTimeCommand _nextCommand;
		private DelegateCommand _removePostgraduateDegreeCommand;

        private string _university;
        private string _degreeType;
        private string _degreeSubject;
        private string _degreeGrade;
        private string _graduationYear;
        private UniversityType _universityType;
        private UniversityType _selectedUniversityType;

		public ProfileUniversityPostGraduateViewModel(
			IQuestionService questionService, 
			IUserService userService,
            ITaskCacheService taskCacheService, 
			IMapper mapper)
			: base(questionService, userService, taskCacheService, mapper)
		{
		}

        public async Task Init(bool initialJourney)
        {
            await this._taskCacheService.Cache(
                                          () => this._questionService.UpdateRequiredProfileStaticDataAsync(),
                                          "b",
                               Renledor.Services.TaskCacheServiceKeys.SuccessPredicate,
                               false);

            this.BaseInit(initialJourney);
        }

		protected override void UpdateFromUser(User user)
		{
			this.University = user.PostGraduateUniversity;
			this.DegreeType = user.PostGraduateDegreeType;
			this.DegreeSubject = user.PostGraduateSubject;
			this.DegreeGrade = user.PostGraduateGrade;
			this.GraduationYear = user.PostGraduateGraduationYear;
			this.CalculateNextButtonState();
		}

		protected override User CreateUpdatedUser(User user)
		{
			User newUser = this._mapper.Map<User>(user);

			newUser.PostGraduateUniversity = this.University;
			newUser.PostGraduateDegreeType = this.DegreeType;
			newUser.PostGraduateSubject = this.DegreeSubject;
			newUser.PostGraduateGrade = this.DegreeGrade;
			newUser.PostGraduateGraduationYear = this.GraduationYear;
			newUser.IsUKPostGraduateUniversity = this.IsUKUniversity;

			return newUser;
		}

		/// <summary>
		/// The last step: a first-run user sees the completion screen, later edits go to the tests
		/// tab.
		/// </summary>
		private async Task NavigateToProfileCompleted()
		{
			await this.PostAndSaveProfile();
			if (this.InitialJourney)
			{
				this.ShowViewModel<ProfileCompletedViewModel>(new { initialJourney = this.InitialJourney });
			}
			else
			{
				this.BottomBarViewModel.TestsCommand.Execute(null);
			}
		}

		public override OneTimeCommand NextCommand
		{
			get
			{
				this._nextCommand = this._nextCommand ?? new OneTimeCommand(new AsyncDelegateCommand(this.NavigateToProfileCompleted, () => this.EnableNextButton));
				return this._nextCommand;
			}
		}

		/// <summary>
		/// Goes back to the undergraduate step, which drops its postgraduate flag when it shows.
		/// </summary>
		public DelegateCommand RemovePostgraduateDegreeCommand
		{
			get
			{
				this._removePostgraduateDegreeCommand = this._removePostgraduateDegreeCommand ?? new DelegateCommand(() =>
				{
					RemovePostgraduateProfile = true;
					this.Close(this);
				});
				return this._removePostgraduateDegreeCommand;
			}
		}

        #region World data

        public override string University
        {
            get { return this._university; }
            set
            {
                this.SetProperty(ref this._university, value);
                this.CalculateNextButtonState();
            }
        }

        public override string DegreeType
        {
            get { return this._degreeType; }
            set
            {
                this.SetProperty(ref this._degreeType, value);
                this.CalculateNextButtonState();
            }
        }

        public override string DegreeSubject
        {
            get { return this._degreeSubject; }
            set
            {
                this.SetProperty(ref this._degreeSubject, value);
                this.CalculateNextButtonState();
            }
        }

        public override string DegreeGrade
        {
            get { return this._degreeGrade; }
            set
            {
                this.SetProperty(ref this._degreeGrade, value);
                this.CalculateNextButtonState();
            }
        }

        public override string GraduationYear
        {
            get { return this._graduationYear; }
            set
            {
                this.SetProperty(ref this._graduationYear, value);
                this.CalculateNextButtonState();
            }
        }

        public override UniversityType UniversityType
        {
            get { return this._universityType; }
            set { this.SetProperty(ref this._universityType, value, "UniversityType", "IsUKUniversity"); }
        }

        public override UniversityType SelectedUniversityType
        {
            get { return this._selectedUniversityType; }
            set { this.SetProperty(ref this._selectedUniversityType, value); }
        }

		#endregion
	}
}
