/*
 * Drives an undergraduate degree form in which tapping an entry field opens a shared list page,
 * and the item picked there is written back into the matching view-model property. One
 * GlobalListPage is kept for the page's lifetime and reused for every field. Before each push, the
 * list page is told which field asked, and that field comes back as the receiver when an item is
 * selected. Every handler reads the view model from BindingContext. OnAppearing also consumes a
 * static postgraduate-removal flag shared through BaseProfileUniversityViewModel.
 */
using DORTALIX.Commands;
using ObsaVik;
using ObsaVik.ViewModels;
using SollaRix.Ui.Views;
using SollaRix.Views;
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace SollaRix.Pages
{
    public partial class ProfileUniversityUndergraduatePage : ContentPage
    {
        /// <summary>
        /// A single list page is created with this page, so its OnItemSelected handler is
        /// subscribed only once and each field's selection arrives through that one subscription.
        /// </summary>
        GlobalListPage _listPage = new GlobalListPage();
        public ProfileUniversityUndergraduatePage()
        {
            Resources = Xamarin.Forms.Application.Current.Resources;
            try
            {
                InitializeComponent();
                BindView();
                _listPage.OnItemSelected += OnListViewItemSelected;
            }
            catch (Exception)
            {

            }

            // Whenever the checkbox's selected state changes, the stored university is set to an
            // empty string, so a value chosen under the previous setting does not carry over.
            _internationalUniversitiesCheckBox.PropertyChanged += (object sender, PropertyChangedEventArgs e) =>
            {
                if (e.PropertyName == nameof(CheckBoxView.CheckBoxSelected))
                {
                    var vm = BindingContext as ProfileUniversityUndergraduateViewModel;
                    vm.University = string.Empty;
                }
            };
           
            NavigationPage.SetHasNavigationBar(this, false);
        }

        void BindView()
        {
            _smallChiselView.Text = ObsaVik.SimpleStrings.HigherEducationLabelText;
            _universityTitleInfoEntryView.TitleText = ObsaVik.SimpleStrings.UniversityHintText;
            _undergraduateDegreeTitleLabel.Text = ObsaVik.SimpleStrings.UndergraduateDegreeLabelText;
            _courseSubjectTypeTitleInfoEntryView.TitleText = ObsaVik.SimpleStrings.DegreeTypeLabelText;
            _courseSubjectNameTitleInfoEntryView.TitleText = ObsaVik.SimpleStrings.SubjectNameLabelText;
            _expectedAchievedGrateTitleInfoEntryView.TitleText = ObsaVik.SimpleStrings.GradeLabelText;
            _graduationYearTitleInfoEntryView.TitleText = ObsaVik.SimpleStrings.GraduationYearLabelText;
            _addPostGraduateDegreeLabel.Text = ObsaVik.SimpleStrings.AddPostGraduateDegreeText;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            var vm = BindingContext as ProfileUniversityUndergraduateViewModel;
            // The flag is static and shared, so it is cleared right after use; it then turns
            // PostGraduate off only on the first appearance after it was set.
            if (BaseProfileUniversityViewModel.RemovePostgraduateProfile)
            {
                vm.PostGraduate = false;
                BaseProfileUniversityViewModel.RemovePostgraduateProfile = false;
            }
            // These resets run on every appearance, including each return from the pushed list
            // page.
            vm.NextCommand.Reset();
            vm.AddPostgraduateDegreeCommand.Reset();
        }

        /// <summary>
        /// Pushes the next ListView in to the stack for the page.
        /// </summary>
        void OnEntryFieldTapped(TitleInfoEntryView sender, object objectSender)
        {
            var vm = BindingContext as ProfileUniversityUndergraduateViewModel;
            // For international universities the university field is typed in directly, so it
            // keeps focus and no list is shown. Every other field, and the university field for
            // other types, goes to the list page.
            if (vm.SelectedUniversityType == UniversityType.International && sender == _universityTitleInfoEntryView)
            {
                ((Entry)objectSender).Focus();
                return;
            }
            
            ((Entry)objectSender).Unfocus();
            // The tapped field and its selectable kind are handed to the list page, which later
            // passes the field back as the receiver in OnListViewItemSelected.
            _listPage.SetItemSelectionkey(sender, sender.ItemsSelectable);
            Navigation.PushAsync(_listPage);
        }

		/// <summary>
		/// Called after an item with the ListView has been selected.
		/// </summary>
        void OnListViewItemSelected(TitleInfoEntryView receiver, object selectedItem)
        {
            var vm = BindingContext as ProfileUniversityUndergraduateViewModel;
            // Each branch casts the selected item to string. A selectable kind matched by none of
            // the four branches leaves the view model unchanged.
            if (receiver.ItemsSelectable == GlobalListSelectables.UKUniversities)
            {
                vm.University = (string)selectedItem;
            }
            else if (receiver.ItemsSelectable == GlobalListSelectables.DegreeTypes)
            {
                vm.DegreeType = (string)selectedItem;
            }
            else if (receiver.ItemsSelectable == GlobalListSelectables.DegreeGrades)
            {
                vm.DegreeGrade = (string)selectedItem;
            }
            else if (receiver.ItemsSelectable == GlobalListSelectables.GraduationYear)
            {
                vm.GraduationYear = (string)selectedItem;
            }
        }

		/// <summary>
		/// Gets the initial journey status and matches the visibility of the BottomBar appropriatley..
		/// </summary>
		protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            var vm = BindingContext as ProfileUniversityUndergraduateViewModel;
            if (vm == null)
            {
                return;
            }
            // The bar is only ever hidden here. If a later binding context is not on the initial
            // journey, the earlier visibility stays as it was.
            if (vm.InitialJourney)
            {
                _bottomBar.IsVisible = false;
            }
        }
    }
}
