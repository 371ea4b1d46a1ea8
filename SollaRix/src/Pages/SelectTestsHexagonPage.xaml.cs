/*
 * Shows the test-selection screen as a ring of hexagon buttons driven by a
 * SelectTestsHexagonViewModel. When a view model is attached, the page listens for its property
 * changes, retitles a label from the test progress and refreshes every hexagon's tick, enabled
 * state and the center spinner fade. Appearing starts a view-model refresh without awaiting it and
 * logs a page view, and the hardware back button goes first to the bottom bar's own navigation.
 */
using System;
using System.Threading.Tasks;
using ObsaVik;
using ObsaVik.Extensions;
using ObsaVik.ViewModels;
using SollaRix.Ui.Views;
using Renledor.Services;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using Xamarin.Forms;
using ModelTypes = ObsaVik.ModelTypes;

namespace SollaRix.Pages
{
    public partial class SelectTestsHexagonPage : ContentPage
    {
        public SelectTestsHexagonPage()
        {
            // The app-wide resources are assigned before the XAML is loaded, so resource lookups
            // made while loading can find them.
            Resources = Application.Current.Resources;
            InitializeComponent();
            NavigationPage.SetHasNavigationBar(this, false);
        }

        /// <summary>
        /// Hides the base property to give typed access; the getter's cast throws if any other type
        /// was set as the context.
        /// </summary>
        public new SelectTestsHexagonViewModel BindingContext
        {
            get
            {
                return (SelectTestsHexagonViewModel)base.BindingContext;
            }
            set
            {
                base.BindingContext = value;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (BindingContext != null)
            {
                // A new handler is added each time a non-null context is attached.
                BindingContext.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == "TestProgress")
                        {
                            switch (BindingContext.TestProgress)
                            {
                                // Any progress value not listed below, including a not-started
                                // state, falls back to the start title.
                                default:
                                    _smallChiselView.Text = SimpleStrings.StartTestingTitle;
                                    break;
                                case TestProgress.InProgress:
                                    _smallChiselView.Text = SimpleStrings.ContinueTestingTitle;
                                    break;
                                case TestProgress.Completed:
                                    _smallChiselView.Text = SimpleStrings.FinishedTestingTitle;
                                    break;
                                case TestProgress.Locked:
                                    _smallChiselView.Text = SimpleStrings.LockedOutFromTestingTitle;
                                    break;
                            }
                        }

                        // Either change triggers a full refresh of all hexagons, since each button
                        // depends on both values.
                        if (e.PropertyName == "ImageNames" || e.PropertyName == "ShowNetworkSpinner")
                        {
                            UpdateHexagons();
                        }
                    };
            }
        }

        void UpdateHexagon(RadialButtonItem button, ModelTypes.QuestionSetCategory category)
        {
            // The category's numeric value is shifted down by one to index ImageNames, so a value
            // of 1 reads entry 0; a tick shows when that name contains "Done".
            button.IsTicked = BindingContext.ImageNames[(int)category - 1].Contains("Done");
            button.IsEnabled = !BindingContext.ShowNetworkSpinner && !BindingContext.Locked;
        }

        void UpdateHexagons()
        {
            var centerButton = (RadialButtonItem)viewRadialHexagons.CenterItem;
            // Not loading gives 1, so the center button fades in and the spinner fades to 0; while
            // loading the two swap.
            var fadeAmt = BindingContext.ShowNetworkSpinner ? 0d : 1d;
            centerButton.IsTicked = BindingContext.Locked;

            Task.WhenAll(centerButton.FadeTo(fadeAmt), spinLoading.FadeTo(1 - fadeAmt)).Forget();

            UpdateHexagon((RadialButtonItem)viewRadialHexagons.GetItem("SituationalJudgementButton"), ModelTypes.QuestionSetCategory.SituationalJudgement);
            UpdateHexagon((RadialButtonItem)viewRadialHexagons.GetItem("CriticalThinkingButton"), ModelTypes.QuestionSetCategory.CriticalThinking);
            UpdateHexagon((RadialButtonItem)viewRadialHexagons.GetItem("VerbalButton"), ModelTypes.QuestionSetCategory.Verbal);
            UpdateHexagon((RadialButtonItem)viewRadialHexagons.GetItem("NumericalButton"), ModelTypes.QuestionSetCategory.Numerical);
            UpdateHexagon((RadialButtonItem)viewRadialHexagons.GetItem("InductiveReasoningButton"), ModelTypes.QuestionSetCategory.InductiveReasoning);
            UpdateHexagon((RadialButtonItem)viewRadialHexagons.GetItem("PersonalityButton"), ModelTypes.QuestionSetCategory.Personality);
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();

            // The refresh is not awaited, so the page shows at once and updates through property
            // changes.
            BindingContext.UpdateHexagonStatesAsync().Forget();

            Mvx.Resolve<IAnalyticsService>().TrackPage(AnalyticsPage.Tests);
		}

        protected override bool OnBackButtonPressed()
        {
            // If the bottom bar handles back, returning true consumes the press; otherwise default
            // handling applies.
            IHasBottomBarViewModel vm = BindingContext;

            var handled = vm.BottomBarViewModel.GoBack();
            if (handled) return true;

            return base.OnBackButtonPressed();
        }
	}
}
