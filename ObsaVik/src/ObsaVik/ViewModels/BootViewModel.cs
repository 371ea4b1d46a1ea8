/*
 * Drives startup navigation from a stream of boot states. Start subscribes to
 * UserDefaults.SharedUserDefaults.BootState() and passes each value to State. The State setter
 * calls Transition with the old and new state, but only when they differ. Transition chooses the
 * screens and calls a NavigateTo overload, which shows them and then disposes and replaces
 * _disposeBag, the bag holding the Start subscription.
 */
using System;
using MvvmCross.Core.ViewModels;
using PCLStorage;
using ObsaVik;

namespace ObsaVik.ViewModels
{
    public class BootViewModel : MvxViewModel
    {
        private BootState _bootState;
        /// <summary>
        /// Holds the boot state subscription added in Start; each NavigateTo call disposes it and
        /// starts a fresh, empty bag.
        /// </summary>
        private DORTALIX.DisposeBag _disposeBag = new DORTALIX.DisposeBag();

        public BootViewModel()
        {

        }

        private void NavigateTo<TViewModel>() where TViewModel : MvxViewModel
        {
            ShowViewModel<TViewModel>(null, ViewModelConstants.NavigationModeClearBundle);

            _disposeBag.Dispose();
            _disposeBag = new DORTALIX.DisposeBag();
        }

        /// <summary>
        /// Shows the first view model with the clear bundle and then the second with no parameters,
        /// so Processing to ShowLogin yields WelcomeRootViewModel followed by LoginViewModel.
        /// </summary>
        private void NavigateTo<TFirstViewModel, TSecondViewModel>() where TFirstViewModel : MvxViewModel where TSecondViewModel : MvxViewModel
        {
            ShowViewModel<TFirstViewModel>(null, ViewModelConstants.NavigationModeClearBundle);
            ShowViewModel<TSecondViewModel>();

            _disposeBag.Dispose();
            _disposeBag = new DORTALIX.DisposeBag();
        }

        /// <summary>
        /// Only changes from Processing, and from ShowEnterVerficationCode to ShowCreateProfilePrompt,
        /// navigate; any other pair is logged as an error.
        /// </summary>
        private void Transition(BootState from, BootState to)
        {
            switch (from)
            {
                case BootState.Processing:
                    if (to == BootState.ShowWelcome)
                    {
                        NavigateTo<WelcomeRootViewModel>();
                        return;
                    }

                    if (to == BootState.ShowSignUp)
                    {
                        NavigateTo<WelcomeRootViewModel, SignupViewModel>();
                        return;
                    }

                    if (to == BootState.ShowLogin)
                    {
                        NavigateTo<WelcomeRootViewModel, LoginViewModel>();
                        return;
                    }

                    if (to == BootState.ShowEnterVerficationCode)
                    {
                        NavigateTo<WelcomeRootViewModel, ActivationCodeViewModel>();
                        return;
                    }

                    if (to == BootState.ShowCreateProfilePrompt)
                    {
                        NavigateTo<CreateProfilePromptViewModel>();
                        return;
                    }

                    if (to == BootState.ShowTestHexagon)
                    {
                        NavigateTo<SelectTestsHexagonViewModel>();
                        return;
                    }

                    break;

                case BootState.ShowEnterVerficationCode:
                    if (to == BootState.ShowCreateProfilePrompt)
                    {
                        NavigateTo<CreateProfilePromptViewModel>();
                        return;
                    }

                    break;
            }

            LogService.SharedLogService.Error(string.Format("Unhandled transition {0} to {1} in BootViewModel", from, to));
        }

        public BootState State
        {
            get
            {
                return _bootState;
            }
            set
            {
                // Equal values are dropped, so repeated emissions of the same state navigate only
                // once.
                if (value != _bootState)
                {
                    // Transition runs before the field is updated, so it receives the previous
                    // state as from.
                    Transition(_bootState, value);
                    // The new state is stored even when Transition only logged an error, so going
                    // from ShowWelcome to ShowLogin is logged as unhandled and ShowLogin still
                    // becomes the current state.
                    _bootState = value;   
                }
            }
        }

        public override void Start()
        {
            base.Start();

            // The subscription is added to _disposeBag, which the first navigation disposes and
            // replaces.
            _disposeBag.Add(UserDefaults.SharedUserDefaults.BootState().Subscribe(bootState => 
            {
                LogService.SharedLogService.Info(string.Format("Updating boot state from  {0} to {1} in BootViewModel", _bootState, bootState));
                // Assigning through the property rather than the field is what triggers
                // Transition.
                State = bootState;
            }, ex => 
            {
                
            }, () => 
            {
                // Completion of the boot state sequence is logged as an error, not as a normal
                // end.
                LogService.SharedLogService.Error("Boot state sequence terminated?");
            }));
        }
    }
}
