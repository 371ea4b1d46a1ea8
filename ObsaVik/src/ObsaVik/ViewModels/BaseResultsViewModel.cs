using System.Collections.Generic;
using System.Threading.Tasks;
using DORTALIX.Commands;
using MvvmCross.Core.ViewModels;
using ObsaVik.ModelTypes;
using Renledor.Services;

namespace ObsaVik.ViewModels
{
    /// <summary>
    /// Shared base for the results screens shown at the end of a test, inside the test's modal
    /// stack.
    /// </summary>
    public abstract class BaseResultsViewModel : BaseTestViewModel
    {
        static MvxBundle s_closeModalsBundle = new MvxBundle(new Dictionary<string, string> {
            { ViewModelConstants.NavigationModeKey, ViewModelConstants.NavigationModeClearStackCloseModals }
        });

        OneTimeCommand _goToTestsCommand;
        DelegateCommand _goToMatchesCommand;

        protected BaseResultsViewModel(ITestCompositeService services) : base(services)
        {
        }

        /// <summary>
        /// direct is true when the results are shown again from stored scores rather than at the
        /// end of a test.
        /// </summary>
        public virtual Task Init(QuestionSetCategory category, QuestionSetType type, bool direct)
        {
            InitQuestionSet(category, type);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Leaves the test's modal stack for the tests hexagon underneath, which refreshes its
        /// ticks when it appears. One-shot; the page rearms it each time it appears.
        /// </summary>
        public OneTimeCommand GoToTestsCommand
        {
            get
            {
                return _goToTestsCommand ?? (_goToTestsCommand = new OneTimeCommand(new DelegateCommand(() => ChangePresentation(new MvxPopAllPresentationHint(this)))));
            }
        }

        public DelegateCommand GoToMatchesCommand
        {
            get
            {
                return _goToMatchesCommand ?? (_goToMatchesCommand = new DelegateCommand(() => ShowViewModel<SchemesTableViewModel>(null, s_closeModalsBundle)));
            }
        }
    }
}
