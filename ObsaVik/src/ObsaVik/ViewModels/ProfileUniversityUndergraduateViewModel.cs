/*
 * Edits the undergraduate degree part of the profile. UpdateFromUser loads the fields, and every
 * degree setter recomputes the inherited Next button state. CreateUpdatedUser copies the fields
 * onto a mapped User, along with IsUKUniversity. The PostGraduate flag decides where Next goes
 * after saving: the postgraduate page if set, the profile completed step if not. The same flag
 * also drives the Next button's label. AddPostgraduateDegreeCommand sets the flag itself before
 * saving and going to the postgraduate page.
 */
namespace ObsaVik.ViewModels
{
	using System;
	using System.Threading.Tasks;

	using AutoMapper;

	using DORTALIX.Commands;

	using Renledor.Services;

	using ObsaVik.ViewModels;

	public class ProfileUniversityUndergraduateViewModel : BaseProfileUniversityViewModel
	{
		private bool _postGraduate;
		private OneTimeCommand _nextCommand;
		private OneTimeCommand _addPostgraduateDegreeCommand;

        private string _university;
        private string _degreeType;
        private string _degreeSubject;
        private string _degreeGrade;
        private string _graduationYear;
        private UniversityType _universityType;
        private UniversityType _selectedUniversityType;

		public ProfileUniversityUndergraduateViewModel(
			IQuestionService questionService, 
			IUserService userService,
            ITaskCacheService taskCacheService, 
			IMapper mapper)
			: base(questionService, userService, taskCacheService, mapper)
		{
		}

		protected override void UpdateFromUser(User user)
		{
			// Each setter below recomputes the button state as it runs, and one final call follows
			// once all fields are set.
			this.PostGraduate = user.PostGraduateDegree;
			this.University = user.UndergraduateUniversity;
			this.DegreeType = user.UndergraduateDegreeType;
			this.DegreeSubject = user.UndergraduateSubject;
			this.DegreeGrade = user.UndergraduateGrade;
			this.GraduationYear = user.UndergraduateGraduationYear;
			this.CalculateNextButtonState();
		}

		protected override User CreateUpdatedUser(User user)
		{
			User newUser = this._mapper.Map<User>(user);

			newUser.PostGraduateDegree = this.PostGraduate;
			newUser.UndergraduateUniversity = this.University;
			newUser.UndergraduateDegreeType = this.DegreeType;
			newUser.UndergraduateSubject = this.DegreeSubject;
			newUser.UndergraduateGrade = this.DegreeGrade;
			newUser.UndergraduateGraduationYear = this.GraduationYear;
			// IsUKUniversity is inherited. The UniversityType setter also raises its change
			// notification.
			newUser.IsUKUndergraduateUniversity = this.IsUKUniversity;

			return newUser;
		}

		private async Task NavigateToPostgraduateUniversity()
		{
			// The save completes before navigation. The postgraduate page receives the current
			// initialJourney value.
			await this.PostAndSaveProfile();
			this.ShowViewModel<ProfileUniversityPostGraduateViewModel>(new {
				initialJourney = this.InitialJourney
			});
		}

		public bool PostGraduate
		{
			get
			{
				return this._postGraduate;
			}
			set
			{
				// Raises changes for both PostGraduate and NextButtonText, because the label is
				// computed from this flag.
				this.SetProperty(ref this._postGraduate, value, "PostGraduate", "NextButtonText");
			}
		}

		public override OneTimeCommand NextCommand
		{
			get
			{
				this._nextCommand = this._nextCommand ?? new OneTimeCommand(new AsyncDelegateCommand(async () =>
				{
					// Reads the field directly. If it is set, the command saves and opens the
					// postgraduate page; otherwise it runs the inherited
					// NavigateToProfileCompleted.
					if (this._postGraduate)
					{
						await NavigateToPostgraduateUniversity();
					}
					else
					{
						await NavigateToProfileCompleted();
					}
				}, () => this.EnableNextButton));
				return this._nextCommand;
			}
		}

		public string NextButtonText
		{
			get
			{
				// For example, PostGraduate true shows the Next text, while false shows Save,
				// because Next then ends at the profile completed step.
				return this._postGraduate 
					? SimpleStrings.NextButtonText : SimpleStrings.SaveButtonText;
			}
		}

		public OneTimeCommand AddPostgraduateDegreeCommand
		{
			get
			{
				this._addPostgraduateDegreeCommand = this._addPostgraduateDegreeCommand ?? new OneTimeCommand(new AsyncDelegateCommand(async () => 
				{
					// Setting the flag first also switches NextButtonText to Next before the save
					// and navigation start. Like NextCommand, this command can run only while
					// EnableNextButton is true.
					this.PostGraduate = true;
					await NavigateToPostgraduateUniversity();
				}, () => this.EnableNextButton));
				return this._addPostgraduateDegreeCommand;
			}
		}

        #region World data

        public override string University
        {
            get
            {
                return this._university;
            }
            set
            {
                // The value is stored before the inherited CalculateNextButtonState runs, so the
                // button sees the new value.
                this.SetProperty(ref this._university, value);
                this.CalculateNextButtonState();
            }
        }

        public override string DegreeType
        {
            get
            {
                return this._degreeType;
            }
            set
            {
                this.SetProperty(ref this._degreeType, value);
                this.CalculateNextButtonState();
            }
        }

        public override string DegreeSubject
        {
            get
            {
                return this._degreeSubject;
            }
            set
            {
                this.SetProperty(ref this._degreeSubject, value);
                this.CalculateNextButtonState();
            }
        }

        public override string DegreeGrade
        {
            get
            {
                return this._degreeGrade;
            }
            set
            {
                this.SetProperty(ref this._degreeGrade, value);
                this.CalculateNextButtonState();
            }
        }

        public override string GraduationYear
        {
            get
            {
                return this._graduationYear;
            }
            set
            {
                this.SetProperty(ref this._graduationYear, value);
                this.CalculateNextButtonState();
            }
        }

        public override UniversityType UniversityType
        {
            get
            {
                return this._universityType;
            }
            set
            {
                // Also notifies IsUKUniversity, so bindings on it refresh whenever the type
                // changes.
                this.SetProperty(ref this._universityType, value, "UniversityType", "IsUKUniversity");
            }
        }

        public override UniversityType SelectedUniversityType
        {
            get
            {
                return this._selectedUniversityType;
            }
            set
            {
                // Unlike UniversityType, this setter raises only its own change and leaves the
                // Next button state alone.
                this.SetProperty(ref this._selectedUniversityType, value);
            }
        }

		#endregion
	}
}
