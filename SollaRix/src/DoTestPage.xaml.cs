/*
 * Hosts the test page and keeps one PropertyChanged subscription to the DoTestViewModel found in
 * BindingContext. Subscribe always drops the previous subscription first, so binding-context
 * changes and repeated appearances do not stack handlers, and OnDisappearing stops the timer and
 * unsubscribes. An "Interrupted" change shows an alert whose OK action closes the test, while a
 * "CurrentQuestionIndex" change starts the fade transition without awaiting it. While a view model
 * is bound, the back button runs the quit command instead of navigating back.
 */
using System;
using System.ComponentModel;
using DORTALIX.Commands;
using Renledor.Services;
using ObsaVik;
using ObsaVik.Extensions;
using ObsaVik.ViewModels;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace SollaRix
{
    public partial class DoTestPage : ContentPage
    {
        DoTestViewModel _viewModel;
        int _previousScenarioIndex;

        public DoTestPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            Subscribe();

            if (_viewModel != null)
            {
                // Seeds the scenario index so the first question change after binding is compared
                // against the starting scenario.
                _previousScenarioIndex = _viewModel.CurrentScenarioIndex;
            }
        }

        protected override bool OnBackButtonPressed()
        {
            if (_viewModel != null)
            {
                _viewModel.QuitCommand.Execute(null);
                // Returning true marks the back press as handled, so the platform does not pop the
                // page.
                return true;
            }

            return base.OnBackButtonPressed();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            Subscribe();

            _viewModel.ShowInstructionsCommand.Reset();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (_viewModel != null)
            {
                _viewModel.StopTimer();
            }

            Unsubscribe();
        }

        void Subscribe()
        {
            Unsubscribe();

            _viewModel = BindingContext as DoTestViewModel;

            if (_viewModel != null)
            {
                _viewModel.PropertyChanged += ViewModelPropertyChanged;
            }
        }

        void Unsubscribe()
        {
            if (_viewModel != null)
            {
                _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                // Clearing the field lets the later null checks treat the page as unbound until
                // Subscribe runs again.
                _viewModel = null;
            }
        }

        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Interrupted")
            {
                HandleInterrupted(sender as DoTestViewModel);
            }
            else if (e.PropertyName == "CurrentQuestionIndex")
            {
                // The task is not awaited, so the handler returns while the fade is still running.
                TransitionViews().Forget();
            }
        }

        void HandleInterrupted(DoTestViewModel viewModel)
        {
            // This is cleared before the quit check, so the flag is off even when the test was
            // quit.
            viewModel.AlertBeforeClose = false;

            if (viewModel.DidQuit)
            {
                return;
            }

            Action okAction;
            string message;

            // A locked test gets the second interruption alert, and its OK action keeps Locked set
            // before closing; otherwise the first alert is shown.
            if (viewModel.Locked)
            {
                message = SimpleStrings.FullTestInterruptionSecondAlert;

                okAction = () =>
                {
                    viewModel.Locked = true;
                    viewModel.AlertBeforeClose = false;
                    viewModel.CloseCommand.Execute(null);
                };
            }
            else
            {
                message = SimpleStrings.FullTestInterruptionFirstAlert;

                okAction = () =>
                {
                    viewModel.AlertBeforeClose = false;
                    viewModel.CloseCommand.Execute(null);
                };
            }

            var userFeedback = Mvx.Resolve<IUserFeedbackService>();

            userFeedback.ShowAlert(new UserFeedbackDetails
            {
                Title = string.Empty,
                Ok = SimpleStrings.MessageAlertDismissButtonText,
                Message = message,
                OkAction = okAction
            });
        }
    }
}
