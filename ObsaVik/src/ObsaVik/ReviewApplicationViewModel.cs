/*
 * Gathers what an e-mail application will carry and flips one flag when it is all in place. Init
 * awaits the scheme lookup, copies the current user's profile into plain auto-properties, then
 * builds the test score list, and only after that sets IsApplicationReady. IsApplicationReady goes
 * through SetProperty; the other properties here are plain auto-properties. The page can therefore
 * read every field once it sees that flag turn true. The terms command refreshes the content pages
 * through the task cache before it opens the terms screen.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;
using ObsaVik.ViewModels;
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik
{
    /// <summary>
    /// What an e-mail application will send: the scheme, the user's profile and the user's test
    /// results. The page builds its text once IsApplicationReady turns true.
    /// </summary>
    public class ReviewApplicationViewModel : DortalixViewModel
    {
        /// <summary>
        /// The order of SimpleStrings.YourTestResultsText.
        /// </summary>
        static readonly QuestionSetCategory[] s_resultsOrder = {
            QuestionSetCategory.Numerical, QuestionSetCategory.Verbal, QuestionSetCategory.InductiveReasoning,
            QuestionSetCategory.CriticalThinking, QuestionSetCategory.SituationalJudgement, QuestionSetCategory.Personality
        };

        /// <summary>
        /// Built once and shared by every instance; it asks the navigation to open the target
        /// screen in modal mode.
        /// </summary>
        static MvxBundle s_modalBundle = new MvxBundle(new Dictionary<string, string> {
            { ViewModelConstants.NavigationModeKey, ViewModelConstants.NavigationModeModal }
        });

        /// <summary>
        /// These are set only by the constructor and are used for the scheme lookup, the current
        /// user, the finished tests and the cached content page refresh.
        /// </summary>
        ISchemeService _schemeService;
        IUserService _userService;
        IQuestionService _questionService;
        ITaskCacheService _taskCacheService;
        bool _isApplicationReady;
        AsyncDelegateCommand _termsAndConditionsCommand;

        public ReviewApplicationViewModel(ISchemeService schemeService, IUserService userService, IQuestionService questionService, ITaskCacheService taskCacheService)
        {
            _schemeService = schemeService;
            _userService = userService;
            _questionService = questionService;
            _taskCacheService = taskCacheService;
        }

        public async Task Init(string schemeId)
        {
            // Awaited first, so the scheme is set before any profile field is copied.
            ApplyingForScheme = await _schemeService.Scheme(schemeId);

            var user = _userService.CurrentUser;
            // Trim drops the joining space when a name part is empty, e.g. "Ann" + " " + "" gives
            // "Ann"; C# concatenation treats a null part as empty.
            UserName = (user.FirstName + " " + user.LastName).Trim();
            GcseMaths = user.GcseMathsGrade;
            GcseEnglish = user.GcseEnglishGrade;
            UcasPoints = user.TotalUcasPoints.ToString();
            UndergraduateUniversity = user.UndergraduateUniversity;
            UndergraduateSubjectType = user.UndergraduateDegreeType;
            UndergraduateSubjectName = user.UndergraduateSubject;
            UndergraduateGrade = user.UndergraduateGrade;
            UndergraduateGraduationYear = user.UndergraduateGraduationYear;
            // A removed postgraduate degree keeps its fields on the user, but is not sent.
            if (user.PostGraduateDegree)
            {
                PostgraduateUniversity = user.PostGraduateUniversity;
                PostgraduateSubjectType = user.PostGraduateDegreeType;
                PostgraduateSubjectName = user.PostGraduateSubject;
                PostgraduateGrade = user.PostGraduateGrade;
                PostgraduateGraduationYear = user.PostGraduateGraduationYear;
            }

            // Ordered and filtered by ScoresAsync, so only finished tests appear.
            TestScores = await ScoresAsync();

            // Set last, so every field above is already filled when the page reacts to this flag.
            IsApplicationReady = true;
        }

        /// <summary>
        /// One entry per finished full test: its percentile, or for the personality questionnaire
        /// just that it is done.
        /// </summary>
        async Task<List<KeyValuePair<QuestionSetCategory, string>>> ScoresAsync()
        {
            // The result is keyed by category. For example, if only Verbal (first percentile 72)
            // and Personality are finished, the list is [Verbal "72%", Personality TestCompleted],
            // in s_resultsOrder order, and the other categories are left out.
            var finished = await SelectTestsHexagonViewModel.FinishedFullSetsAsync(_questionService);
            return s_resultsOrder.Where(finished.ContainsKey).Select(category => new KeyValuePair<QuestionSetCategory, string>(category,
                category == QuestionSetCategory.Personality ? SimpleStrings.TestCompleted : finished[category].Scores[0].Percentile + "%")).ToList();
        }

        public Scheme ApplyingForScheme { get; private set; }

        public string UserName { get; private set; }
        public string GcseMaths { get; private set; }
        public string GcseEnglish { get; private set; }
        public string UcasPoints { get; private set; }

        public string UndergraduateUniversity { get; private set; }
        public string UndergraduateSubjectType { get; private set; }
        public string UndergraduateSubjectName { get; private set; }
        public string UndergraduateGrade { get; private set; }
        public string UndergraduateGraduationYear { get; private set; }

        public string PostgraduateUniversity { get; private set; }
        public string PostgraduateSubjectType { get; private set; }
        public string PostgraduateSubjectName { get; private set; }
        public string PostgraduateGrade { get; private set; }
        public string PostgraduateGraduationYear { get; private set; }

        public IEnumerable<KeyValuePair<QuestionSetCategory, string>> TestScores { get; private set; }

        public bool IsApplicationReady
        {
            get { return _isApplicationReady; }
            set { SetProperty(ref _isApplicationReady, value); }
        }

        /// <summary>
        /// This screen is modal, so the terms open as a modal over it.
        /// </summary>
        public AsyncDelegateCommand TermsAndConditionsCommand
        {
            get
            {
                // Created on first read and then reused, so bindings always get the same command
                // instance.
                return _termsAndConditionsCommand ?? (_termsAndConditionsCommand = new AsyncDelegateCommand(async () =>
                {
                    // The content page refresh is awaited through the cache under its key, so the
                    // terms screen opens only after the refresh has finished.
                    await _taskCacheService.Cache(_questionService.UpdateContentPagesAsync, TaskCacheServiceKeys.QuestionServiceUpdateContentPages, TaskCacheServiceKeys.SuccessPredicate);
                    ShowViewModel<TermsConditionsViewModel>(null, s_modalBundle);
                }));
            }
        }
    }
}
