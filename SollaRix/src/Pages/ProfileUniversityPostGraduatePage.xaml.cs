/*
 * A Xamarin.Forms page collects one postgraduate degree and keeps the values on a
 * ProfileUniversityPostGraduateViewModel held as its binding context. Tapping an entry field
 * either leaves it open for typing or opens one shared list page. A choice made on that list page
 * comes back through its OnItemSelected event and is written to the view model property that
 * matches the field's ItemsSelectable kind.
 */
using System;
using DORTALIX.Commands;
using ObsaVik;
using ObsaVik.ViewModels;
using SollaRix.Ui.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SollaRix.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileUniversityPostGraduatePage : ContentPage
    {
        /// <summary>
        /// One list page is reused for every pick, so its selection handler is attached only once,
        /// in the constructor.
        /// </summary>
        GlobalListPage _listPage = new GlobalListPage();

        public ProfileUniversityPostGraduatePage()
        {
            // Application resources are assigned before InitializeComponent so resource lookups in
            // the XAML can find them.
            Resources = Application.Current.Resources;

            try
            {
                InitializeComponent();

                BindView();

                _listPage.OnItemSelected += OnListViewItemSelected;
            }
            catch (Exception)
            { }
            
            NavigationPage.SetHasNavigationBar(this, false);

            _internationalUniversitiesCheckBox.PropertyChanged += (sender, e) =>
            {
                // Toggling the international checkbox clears the university, so a value picked for
                // the other university type is not kept.
                if (e.PropertyName == "CheckBoxSelected")
                {
                    var vm = this.BindingContext as ProfileUniversityPostGraduateViewModel;
                    vm.University = string.Empty;
                }
            };
        }

		protected override void OnAppearing()
		{
			base.OnAppearing();

            // The hard cast expects the binding context to already be this view model when the
            // page appears.
            var vm = (ProfileUniversityPostGraduateViewModel)BindingContext;
			vm.NextCommand.Reset();
		}

        void BindView()
        {
            _smallChiselView.Text = SimpleStrings.PostGraduateLabelText;
            _nextButton.Text = SimpleStrings.SaveButtonText;
            _universityTitleInfoEntryView.TitleText = SimpleStrings.UniversityHintText;
            _postgraduateDegreeTitleLabel.Text = SimpleStrings.PostGraduateDegreeLabelText;
            _courseSubjectTypeTitleInfoEntryView.TitleText = SimpleStrings.DegreeTypeLabelText;
            _courseSubjectNameTitleInfoEntryView.TitleText = SimpleStrings.SubjectNameLabelText;
            _expectedAchievedGrateTitleInfoEntryView.TitleText = SimpleStrings.GradeLabelText;
            _graduationYearTitleInfoEntryView.TitleText = SimpleStrings.GraduationYearLabelText;
            _removePostGraduateDegreeLabel.Text = SimpleStrings.RemovePostgraduateDegreeText;
        }

        void OnEntryFieldTapped(TitleInfoEntryView sender, object objectSender)
        {
            var vm = this.BindingContext as ProfileUniversityPostGraduateViewModel;

            // An international university is typed freely, so that entry keeps focus. Every other
            // case, including a UK university, unfocuses the entry and opens the list page, which
            // gets the tapped view and its list kind.
            if (vm.SelectedUniversityType == UniversityType.International && sender == _universityTitleInfoEntryView)
            {
                ((Entry)objectSender).Focus();
            }
            else
            {
                ((Entry)objectSender).Unfocus();
                _listPage.SetItemSelectionkey(sender, sender.ItemsSelectable);
                Navigation.PushAsync(_listPage);
            }
        }

        void OnListViewItemSelected(TitleInfoEntryView receiver, object selectedItem)
        {
            var vm = this.BindingContext as ProfileUniversityPostGraduateViewModel;

            // The receiver's list kind decides which view model property gets the chosen string.
            // Kinds not listed here are ignored.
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

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            var vm = this.BindingContext as ProfileUniversityPostGraduateViewModel;
            if (vm != null)
            {
                // The bottom bar is only hidden here. Nothing on this page makes it visible again
                // when the context changes.
                if (vm.InitialJourney)
                {
                    _bottomBar.IsVisible = false;
                }
            }
        }
    }
}
