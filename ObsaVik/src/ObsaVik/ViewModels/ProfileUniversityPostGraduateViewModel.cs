/*
 * Fills the shared degree fields from the user's postgraduate values and writes them back into a
 * mapped User when saving. Next is a one-shot async command that can run only while
 * EnableNextButton is true. Removing the degree sets the shared static flag and closes this step.
 */
namespace ObsaVik.ViewModels
{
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

		public ProfileUniversityPostGraduateViewModel(
			IQuestionService questionService, 
			IUserService userService,
            ITaskCacheService taskCacheService, 
			IMapper mapper)
			: base(questionService, userService, taskCacheService, mapper)
		{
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
			// The returned User comes from the mapper; only the postgraduate fields and the UK
			// flag below are overwritten on it.
			User newUser = this._mapper.Map<User>(user);

			newUser.PostGraduateUniversity = this.University;
			newUser.PostGraduateDegreeType = this.DegreeType;
			newUser.PostGraduateSubject = this.DegreeSubject;
			newUser.PostGraduateGrade = this.DegreeGrade;
			newUser.PostGraduateGraduationYear = this.GraduationYear;
			// This is derived from UniversityType, so it is true only when the type is UK.
			newUser.IsUKPostGraduateUniversity = this.IsUKUniversity;

			return newUser;
		}

		public override OneTimeCommand NextCommand
		{
			get
			{
				// The command is one-shot, so a repeated tap cannot run NavigateToProfileCompleted
				// twice.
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
					// The flag is set before Close, so it is already in place when the previous
					// step shows again.
					RemovePostgraduateProfile = true;
					this.Close(this);
				});
				return this._removePostgraduateDegreeCommand;
			}
		}
	}
}
