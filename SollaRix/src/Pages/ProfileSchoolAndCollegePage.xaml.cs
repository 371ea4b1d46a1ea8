/*
 * Builds the screen where a user enters GCSE grades and UCAS points. The constructor loads the
 * XAML, sets every label and title from code, links a tap on the student note to a confirmed
 * opening of the UCAS website, and chains keyboard focus between the entries. Each time the page
 * appears it resets the view model's next command. Back presses and the bottom bar both depend on
 * the view model's InitialJourney flag.
 */
using System;
using ObsaVik.ViewModels;
using SollaRix.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObsaVik.ModelTypes;
using ObsaVik;
using DORTALIX.Commands;

namespace SollaRix.Pages
{
    public partial class ProfileSchoolAndCollegePage : ContentPage
    {
        private const string StudentInfoText = "Many employers have minimum education requirements for their grad schemes. For international and EU students, it can be difficult to exactly match your home academic achievements with those in the UK. Check with your university as well as *www.ucas.com*, so you can be as accurate as possible.";

        public ProfileSchoolAndCollegePage()
        {
            // Gives the page the application's resource dictionary before the XAML is loaded.
            Resources = Application.Current.Resources;

            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
                // ignored
            }

            NavigationPage.SetHasNavigationBar(this, false);

            _smallChiselView.Text = "School & College";
            _schoolGradesTitleLabel.Text = "School Grades";
            _schoolGradesTitleInfoLabel.Text = "(or international equivalent *)";
            _gcseMathsGradeTitleInfoEntryView.TitleText = "GCSE Maths grade";
            _gcseEnglishGradeTitleInfoEntryView.TitleText = "GCSE English grade";
            _universityEntranceTitleLabel.Text = "University Entrance -UCAS Tariff";
            _totalUcasPointsTitleInfoEntryView.TitleText = "Total UCAS Points";
            _internationalAndEuInfoTitleLabel.Text = " * International and EU Students";
            _nextButton.Text = "Next";

            // The note is drawn in light grey through the shared string helper, so it keeps the
            // same styling as other formatted labels.
            labelStudentInfo.FormattedText = StringHelpers.FormatAttributedString(
                StudentInfoText, Color.FromRgb(179, 179, 179), true,
                QuestionSetCategory.None, 12);

            // The tap is attached to the whole label, not just the marked site name.
            labelStudentInfo.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Xamarin.Forms.Command(async () =>
                {
                    // DisplayAlert returns true only for "Yes", so "No" leaves the browser closed.
                    if (await DisplayAlert("Open UCAS website?", null, "Yes", "No"))
                        Device.OpenUri(new Uri("https://www.ucas.com"));
                })
            });

            // Pressing return moves focus from maths to English, then from English to UCAS points.
            // The last entry has no handler, so focus stays there.
            _gcseMathsGradeTitleInfoEntryView.TextEntryView.Completed += (s, e) => { _gcseEnglishGradeTitleInfoEntryView.TextEntryView.Focus(); };
            _gcseEnglishGradeTitleInfoEntryView.TextEntryView.Completed += (s, e) => { _totalUcasPointsTitleInfoEntryView.TextEntryView.Focus(); };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The direct cast requires BindingContext to already be this view model type when the
            // page appears.
            var viewModel = (ProfileSchoolAndCollegeViewModel)BindingContext;
            viewModel.NextCommand.Reset();
        }

        protected override bool OnBackButtonPressed()
        {
            var viewModel = BindingContext as ProfileSchoolAndCollegeViewModel;

            // On the first journey, default back handling applies. Otherwise the bottom bar tries
            // to go back first, and the default runs only when it returns false.
            return viewModel.InitialJourney ? base.OnBackButtonPressed() : viewModel.BottomBarViewModel.GoBack() || base.OnBackButtonPressed();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var viewModel = BindingContext as ProfileSchoolAndCollegeViewModel;

            // The null check covers the binding context being cleared or set to another type. The
            // bar is only hidden here and never shown again.
            if (viewModel != null && viewModel.InitialJourney)
            {
                _bottomBar.IsVisible = false;
            }
        }
    }
}
