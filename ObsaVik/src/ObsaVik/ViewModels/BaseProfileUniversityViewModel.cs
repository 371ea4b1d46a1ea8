/*
 * Holds the shared state and rules for a degree step; each subclass maps the five fields to and
 * from the user. Init awaits the static profile data refresh through the task cache and only then
 * calls BaseInit. Every field setter stores its value and recomputes EnableNextButton. Choosing a
 * university type sets both the selected and the current type, and the current type also notifies
 * IsUKUniversity. NavigateToProfileCompleted posts and saves the profile before it moves on.
 */
using System.Threading.Tasks;
using AutoMapper;
using DORTALIX.Commands;
using MvvmCross.Platform;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// Shared base for the undergraduate and postgraduate degree steps: the five degree fields,
    /// the UK or international choice, the help alerts and the Next rule.
    /// </summary>
    public abstract class BaseProfileUniversityViewModel : BaseProfileViewModel
    {
        DelegateCommand<UniversityType> _onSelectUniversityType;
        DelegateCommand _degreeSubjectHelpCommand;
        DelegateCommand _degreeGradeHelpCommand;
        string _university;
        string _degreeType;
        string _degreeSubject;
        string _degreeGrade;
        string _graduationYear;
        UniversityType _universityType;
        /// <summary>
        /// It has a separate backing field from _universityType; the select command writes the same
        /// value to both.
        /// </summary>
        UniversityType _selectedUniversityType;

        protected BaseProfileUniversityViewModel(IQuestionService questionService, IUserService userService, ITaskCacheService taskCacheService, IMapper mapper)
            : base(questionService, userService, taskCacheService, mapper)
        {
        }

        /// <summary>
        /// Set by the postgraduate step when the user removes the degree; the undergraduate page
        /// clears its postgraduate flag and this one when it shows again.
        /// </summary>
        public static bool RemovePostgraduateProfile { get; set; }

        public async Task Init(bool initialJourney)
        {
            // The refresh is awaited before BaseInit, so the static data is loaded before the step
            // reads the user. The false sits in the position that SchemesTableViewModel fills from
            // its forceRefresh argument.
            await _taskCacheService.Cache(() => _questionService.UpdateRequiredProfileStaticDataAsync(), TaskCacheServiceKeys.QuestionServiceUpdateRequiredProfileStaticData,
                                          TaskCacheServiceKeys.SuccessPredicate, false);

            BaseInit(initialJourney);
        }

        protected async Task NavigateToProfileCompleted()
        {
            // If the post throws, the await passes the exception on and no navigation happens.
            await PostAndSaveProfile();
            // On the first journey the user sees the completion page; otherwise the bottom bar's
            // tests command moves straight to the tests tab.
            if (InitialJourney)
            {
                ShowViewModel<ProfileCompletedViewModel>(new { initialJourney = InitialJourney });
            }
            else
            {
                BottomBarViewModel.TestsCommand.Execute(null);
            }
        }

        /// <summary>
        /// Each field's change recomputes the Next rule; the undergraduate step overrides these
        /// with its own fields.
        /// </summary>
        public virtual string University
        {
            get { return _university; }
            // The new value is stored first, so the recomputation reads it.
            set { SetProperty(ref _university, value); CalculateNextButtonState(); }
        }

        public virtual string DegreeType
        {
            get { return _degreeType; }
            set { SetProperty(ref _degreeType, value); CalculateNextButtonState(); }
        }

        public virtual string DegreeSubject
        {
            get { return _degreeSubject; }
            set { SetProperty(ref _degreeSubject, value); CalculateNextButtonState(); }
        }

        public virtual string DegreeGrade
        {
            get { return _degreeGrade; }
            set { SetProperty(ref _degreeGrade, value); CalculateNextButtonState(); }
        }

        public virtual string GraduationYear
        {
            get { return _graduationYear; }
            set { SetProperty(ref _graduationYear, value); CalculateNextButtonState(); }
        }

        public virtual UniversityType UniversityType
        {
            get { return _universityType; }
            // IsUKUniversity has no field of its own and is derived from this value, so both names
            // are notified together.
            set { SetProperty(ref _universityType, value, "UniversityType", "IsUKUniversity"); }
        }

        public virtual UniversityType SelectedUniversityType
        {
            get { return _selectedUniversityType; }
            set { SetProperty(ref _selectedUniversityType, value); }
        }

        public bool IsUKUniversity
        {
            get { return UniversityType == UniversityType.UK; }
        }

        /// <summary>
        /// Next needs every degree field filled in.
        /// </summary>
        protected void CalculateNextButtonState()
        {
            // This uses IsNullOrEmpty, so a field holding only a space counts as filled. For
            // example, University "X" with GraduationYear "" gives false.
            EnableNextButton = !(string.IsNullOrEmpty(University) || string.IsNullOrEmpty(DegreeType) || string.IsNullOrEmpty(DegreeSubject)
                || string.IsNullOrEmpty(DegreeGrade) || string.IsNullOrEmpty(GraduationYear));
        }

        public DelegateCommand<UniversityType> OnSelectUniversityType
        {
            get
            {
                return _onSelectUniversityType ?? (_onSelectUniversityType = new DelegateCommand<UniversityType>(type =>
                {
                    // Both properties are set, so the selection display and the IsUKUniversity
                    // rule stay in step.
                    SelectedUniversityType = type;
                    UniversityType = type;
                }));
            }
        }

        /// <summary>
        /// This and DegreeGradeHelpCommand both run ShowDegreeHelp, so the subject and grade help
        /// show the same alert.
        /// </summary>
        public DelegateCommand DegreeSubjectHelpCommand
        {
            get { return _degreeSubjectHelpCommand ?? (_degreeSubjectHelpCommand = new DelegateCommand(ShowDegreeHelp)); }
        }

        public DelegateCommand DegreeGradeHelpCommand
        {
            get { return _degreeGradeHelpCommand ?? (_degreeGradeHelpCommand = new DelegateCommand(ShowDegreeHelp)); }
        }

        void ShowDegreeHelp()
        {
            Mvx.Resolve<IUserFeedbackService>().ShowLink(
                new UserFeedbackDetails
                {
                    Message = SimpleStrings.InternationalText,
                    Ok = SimpleStrings.MessageAlertDismissButtonText,
                    Cancel = string.Empty,
                    LinkLabel = SimpleStrings.MoreInfoButtonTitle,
                    LinkUrlString = "http://" + SimpleStrings.InternationalAnchor
                });
        }
    }
}
