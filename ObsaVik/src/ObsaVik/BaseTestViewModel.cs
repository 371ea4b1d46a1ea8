/*
 * Shared base for the screens of a test run, holding the question category and set type and
 * reacting to interruptions reported by the user service. Only DoTestViewModel instances subscribe
 * to Interrupted and set the interrupt-check and close-alert flags, which InitQuestionSet fills in
 * along with category and type. An interruption clears the close alert, marks the model
 * Interrupted and locks it from the second one on. GoToResults detaches the handler, switches
 * checks off and navigates to a results screen picked by type and category, using a presentation
 * bundle built once in the static constructor.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ObsaVik.Extensions;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Renledor.Services;
using DORTALIX.Commands;
using DORTALIX.ViewModels;
using MvvmCross.Core.ViewModels;

namespace ObsaVik
{
    public abstract class BaseTestViewModel : DortalixViewModel
    {
        /// <summary>
        /// Holds the user service, which supplies interruption events and the interrupt-check flag,
        /// plus the question and task-cache services used for pre-caching.
        /// </summary>
        protected Renledor.Services.ITestCompositeService _services;
        public QuestionSetType Type;
        QuestionSetCategory _category;
        DelegateCommand _closeCommand;
        /// <summary>
        /// Navigation-mode bundles shared by every instance and filled once by the static
        /// constructor; GoToResults passes TestInternalPresentationBundle.
        /// </summary>
        protected static MvvmCross.Core.ViewModels.MvxBundle TestInternalModalPresentationBundle;
        protected static MvvmCross.Core.ViewModels.MvxBundle TestInternalPresentationBundle;
        protected static MvvmCross.Core.ViewModels.MvxBundle TestInternalPopOnceAndPushPresentationBundle;
        AsyncDelegateCommand _alertCloseCommand;
        /// <summary>
        /// Backing field for Interrupted; derived classes can read or write it directly, which
        /// skips change notification.
        /// </summary>
        protected bool _interrupted = false;
        bool _locked;

        public BaseTestViewModel (ITestCompositeService services) : base ()
        {
            _services = services;
            // Removing before adding keeps the handler attached at most once from this instance,
            // since -= does nothing when it is not attached.
            if (_services != null && this is DoTestViewModel) {
                _services.UserService.Interrupted -= HandleInterrupted;
                _services.UserService.Interrupted += HandleInterrupted;
            }
        }

        /// <summary>
        /// Derived classes can override. Default behaviour is to close this view model.
        /// </summary>
        protected virtual bool CloseViewModel ()
        {
            return Close (this);
        }

        protected virtual void Unsubscribe ()
        {
            _services.UserService.Interrupted -= HandleInterrupted;
        }

        protected void HandleInterrupted (int interruptionCount)
        {
            // Clearing the alert means closing after an interruption does not prompt again.
            AlertBeforeClose = false;
            // A first interruption only flags the model; from the second it is also locked.
            // Example: a count of 1 sets Interrupted only, a count of 2 sets Locked and
            // Interrupted.
            if (interruptionCount >= 2) {
                Locked = true;
            }
            Interrupted = true;
        }

        protected void InitQuestionSet (QuestionSetCategory category, QuestionSetType type)
        {
            Category = category;
            Type = type;
            if (this is DoTestViewModel)
                _services.UserService.ShouldCheckForInterrupts = (Type == QuestionSetType.Full);
            if (this is DoTestViewModel) {
                // Example sets close without a prompt; Practice, Full and None ask first, with
                // Practice using its own message.
                if (type == QuestionSetType.Example) {
                    AlertBeforeClose = false;
                } else {
                    AlertBeforeClose = true;
                }
                if (type == QuestionSetType.Practice) {
                    AlertMessageBeforeClose = SimpleStrings.DoTestViewModelAlertMessageBeforeClosePracticeTest;
                } else {
                    AlertMessageBeforeClose = SimpleStrings.DoTestViewModelAlertMessageBeforeClose;
                }
            }
        }

        #region View Model properties

        public bool HasImages {
            get { return Category == QuestionSetCategory.InductiveReasoning; }
        }

        public bool HasText {
            get { return !(Category == QuestionSetCategory.InductiveReasoning); }
        }

        public bool IsSituationalJudgement {
            get { return (Category == QuestionSetCategory.SituationalJudgement); }
        }

        public bool IsNotSituationalJudgement {
            get { return !(Category == QuestionSetCategory.SituationalJudgement); }
        }

        #endregion

        protected void GoToResults (bool direct)
        {
            // Detaching and turning checks off before navigating keeps a late interruption from
            // flagging or locking this model while results are shown.
            Unsubscribe ();
            _services.UserService.ShouldCheckForInterrupts = false;
            AlertBeforeClose = false;
            object param;
            // The direct flag is passed unchanged to the results screen along with category and
            // type.
            if (direct)
                param = new { category = Category, type = Type, direct = true };
            else
                param = new { category = Category, type = Type, direct = false };
            switch (Type) {
            // Example sets get no results screen, and None is routed the same way as Full.
            case QuestionSetType.Example:
                break;
            case QuestionSetType.Practice:
                {
                    ShowViewModel<PracticeResultsViewModel> (param, TestInternalPresentationBundle);
                    break;
                }
            case QuestionSetType.None:
            case QuestionSetType.Full:
                {
                    // Personality sets get their own results screen; every other category uses
                    // FullResultsViewModel.
                    if (Category == QuestionSetCategory.Personality) {
                        ShowViewModel<PersonalityResultsViewModel> (param, TestInternalPresentationBundle);
                    } else {
                        ShowViewModel<FullResultsViewModel> (param, TestInternalPresentationBundle);
                    }
                    break;
                }
            }
        }

        #region View commands

        public QuestionSetCategory Category {
            get { return _category; }
            set { SetProperty (ref _category, value); }
        }

        public string CategoryName {
            get { return _category.ToUserInterfaceName (); }
        }

        [Obsolete]
        public string CategoryTitleKey {
            get { return _category.TitleKey (); }
        }

        public string CategoryTitle {
            // Looks up the localized title using the resource key from TitleKey.
            get { return SimpleStrings.ResourceManager.GetString (_category.TitleKey ()); }
        }

        #endregion

        /// <summary>
        /// Detaches the interruption handler like Unsubscribe does, but cannot be overridden.
        /// </summary>
        public void WillClose ()
        {
            _services.UserService.Interrupted -= HandleInterrupted;
        }

        public override DelegateCommand CloseCommand {
            get {
                // Created on first read and reused; it calls the virtual CloseViewModel, so
                // derived classes can change what closing does.
                _closeCommand = _closeCommand ?? new DelegateCommand (() => { CloseViewModel (); });
                return _closeCommand;
            }
        }

        public bool AlertBeforeClose {
            get;
            set;
        }

        public string AlertMessageBeforeClose {
            get;
            set;
        }

        public AsyncDelegateCommand AlertCloseCommand {
            get {
                if (_alertCloseCommand == null) {
                    _alertCloseCommand = new AsyncDelegateCommand (async () => await OnAlertClose ());
                }
                return _alertCloseCommand;
            }
        }

        async Task OnAlertClose ()
        {
            // Only requests an interruption while checks are on; clearing the flag before the
            // await makes a repeated invocation skip InterruptAsync.
            if (_services.UserService.ShouldCheckForInterrupts) {
                _services.UserService.ShouldCheckForInterrupts = false;
                await _services.UserService.InterruptAsync ();
            }
        }

        public bool Interrupted {
            get {
                return _interrupted;
            }
            set {
                SetProperty (ref _interrupted, value);
            }
        }

        public bool Locked {
            get {
                return _locked;
            }
            set {
                SetProperty (ref _locked, value);
            }
        }

        public string InterruptedText {
            get {
                return SimpleStrings.SelectTestInterruptionWarning;
            }
        }

        protected void PreCacheQuestions (QuestionSet set)
        {
            // Categories without pre-caching support load nothing here.
            if (!set.Category.SupportsPreCachingQuestions ())
                return;
            string key = TaskCacheServiceKeys.Questions (set);
            var tcs = new TaskCompletionSource<IEnumerable<Question>> ();
            // Take(1) completes the task with the first emitted set and then drops the
            // subscription; TrySetResult tolerates any further call. An error faults the task.
            _services.QuestionService.Questions (set).Take (1).Subscribe (questions => {
                tcs.TrySetResult (questions);
            }, ex => tcs.TrySetException (ex));
            // The cache receives a factory returning the pending task under a per-set key; the
            // returned task is not awaited.
            _services.TaskCacheService.Cache (() => tcs.Task, key, false).Forget ();
        }

        /// <summary>
        /// Runs once before the type is first used, giving each bundle a single navigation-mode
        /// entry.
        /// </summary>
        static BaseTestViewModel ()
        {
            TestInternalModalPresentationBundle = new MvxBundle (new Dictionary<string, string> {
                { ViewModelConstants.NavigationModeKey, ViewModelConstants.NavigationModeTestInternalModal }
            });

            TestInternalPresentationBundle = new MvxBundle (new Dictionary<string, string> {
                { ViewModelConstants.NavigationModeKey, ViewModelConstants.NavigationModeTestInternal }
            });

            TestInternalPopOnceAndPushPresentationBundle = new MvxBundle (new Dictionary<string, string> {
                { ViewModelConstants.NavigationModeKey, ViewModelConstants.NavigationModeTestPopOnceAndPush }
            });
        }
    }
}
