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

        protected BaseProfileUniversityViewModel(IQuestionService questionService, IUserService userService, ITaskCacheService taskCacheService, IMapper mapper)
            : base(questionService, userService, taskCacheService, mapper)
        {
        }

        /// <summary>
        /// Set by the postgraduate step when the user removes the degree; the undergraduate page
        /// clears its postgraduate flag and this one when it shows again.
        /// </summary>
        public static bool RemovePostgraduateProfile { get; set; }

        public abstract string University { get; set; }
        public abstract string DegreeType { get; set; }
        public abstract string DegreeSubject { get; set; }
        public abstract string DegreeGrade { get; set; }
        public abstract string GraduationYear { get; set; }
        public abstract UniversityType UniversityType { get; set; }
        public abstract UniversityType SelectedUniversityType { get; set; }

        public bool IsUKUniversity
        {
            get { return UniversityType == UniversityType.UK; }
        }

        /// <summary>
        /// Next needs every degree field filled in.
        /// </summary>
        protected void CalculateNextButtonState()
        {
            EnableNextButton = !(string.IsNullOrEmpty(University) || string.IsNullOrEmpty(DegreeType) || string.IsNullOrEmpty(DegreeSubject)
                || string.IsNullOrEmpty(DegreeGrade) || string.IsNullOrEmpty(GraduationYear));
        }

        public DelegateCommand<UniversityType> OnSelectUniversityType
        {
            get
            {
                return _onSelectUniversityType ?? (_onSelectUniversityType = new DelegateCommand<UniversityType>(type =>
                {
                    SelectedUniversityType = type;
                    UniversityType = type;
                }));
            }
        }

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
