/*
 * Submits an application for one scheme as soon as the view model starts, and exposes the outcome
 * as a bindable status. Init stores the scheme, Start calls SubmitApplication, and the status is
 * set either at once, when there is no scheme or scheme id, or later from the result of the
 * ApplyToScheme task. The dismiss command only forwards to a command that the parent supplies, so
 * the parent view closes.
 */
using DORTALIX.ViewModels;
using ObsaVik.ModelTypes;
using Renledor.Services;
using DORTALIX.Commands;

namespace ObsaVik
{
    public class ApplicationSubmittingViewModel : DortalixViewModel
    {
        private Scheme _scheme;
        private ISchemeService _schemeService;

        public DelegateCommand ParentCloseDelegateCommand;

        #region Constructors
        public ApplicationSubmittingViewModel(ISchemeService schemeService)
        {
            _schemeService = schemeService;
        }

        /// <summary>
        /// Start submits using the scheme stored here, so Init has to run first; if it has not, the
        /// submission is reported as Failed.
        /// </summary>
        public void Init(Scheme scheme)
        {
            _scheme = scheme;
        }

        public override void Start()
        {
            base.Start();
            SubmitApplication();
        }
        #endregion

        public void SubmitApplication()
        {
            if (_scheme == null || _scheme.Id == null)
            {
                SubmitStatus = ApplicationSubmitStatus.Failed;
                return;
            }
            // A faulted task (the server could not be reached) counts as a failed send.
            _schemeService.ApplyToScheme(_scheme).ContinueWith(tResult =>
            {
                // IsFaulted is checked before Result because reading Result on a faulted task
                // throws; the send counts as a success only when the call finishes and returns
                // true.
                if (!tResult.IsFaulted && tResult.Result)
                {
                    SubmitStatus = ApplicationSubmitStatus.Success;
                }
                else
                {
                    SubmitStatus = ApplicationSubmitStatus.Failed;
                }
            });
        }

        #region Properties
        private ApplicationSubmitStatus _submitStatus;
        public ApplicationSubmitStatus SubmitStatus
        {
            get { return _submitStatus; }
            set { SetProperty(ref _submitStatus, value); }
        }
        #endregion

        #region Commands
        private DelegateCommand _dismissSelfAndCloseParentCommand;

        public DelegateCommand DismissSelfAndCloseParentCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                _dismissSelfAndCloseParentCommand = _dismissSelfAndCloseParentCommand ?? new DelegateCommand(DismissSelfAndCloseParent);
                return _dismissSelfAndCloseParentCommand;
            }
        }


        // Cause delegate command to parent viewmodel to close
        private void DismissSelfAndCloseParent()
        {
            // ParentCloseDelegateCommand is a public field that the parent sets; when it is unset,
            // dismissing does nothing.
            if (ParentCloseDelegateCommand != null)
            {
                ParentCloseDelegateCommand.Execute(null);
            }
        }
        #endregion
    }
}
