/*
 * A reusable picker page that shows one list and hands the user's choice back to a caller. The
 * caller first calls SetItemSelectionkey with the entry view and the list kind. That call loads
 * the items from the question service, or builds them from a graduation-year view model, and shows
 * the search bar only for universities. Tapping an item raises OnItemSelected with that entry view
 * and the item, then closes the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using ObsaVik.ViewModels;
using MvvmCross.Platform;
using DORTALIX.Commands;
using SollaRix.Ui.Views;
using ObsaVik;

namespace SollaRix
{
    public partial class GlobalListPage : ContentPage
    {
        IQuestionService _questionService;

        GlobalListSelectables _itemSelectable;
        /// <summary>
        /// Passed back with every selection so the subscriber knows which entry the chosen item
        /// belongs to.
        /// </summary>
        TitleInfoEntryView _receiver;

        public event ItemSelectedCallback OnItemSelected;

        /// <summary>
        /// The unfiltered list; searching always filters this, never the shown ItemsSource.
        /// </summary>
        IEnumerable<string> _items;

        public GlobalListPage()
        {
            Resources = Application.Current.Resources;
            InitializeComponent();

            _questionService = Mvx.Resolve<IQuestionService>();

            NavigationPage.SetHasNavigationBar(this, false);
            SmallChiselView.BackCommand = new DelegateCommand(() =>
            {
                Navigation.PopAsync();
            });
        }

        public void SetItemSelectionkey(TitleInfoEntryView receiver, GlobalListSelectables itemSelectable)
        {
            // Clearing first stops a reused page from showing the previous list while service data
            // is still loading.
            _items = null;
            listView.ItemsSource = null;

            _itemSelectable = itemSelectable;
            _receiver = receiver;

            SmallChiselView.Text = receiver.TitleText;

            if (_itemSelectable == GlobalListSelectables.UKUniversities)
            {
                // The list is filled when the observable emits; a later emission replaces the list
                // and drops any current filter.
                _questionService.UKUniversities().Subscribe((universities) =>
                {
                    _items = universities;
                    listView.ItemsSource = _items;
                    listViewSearchBar.IsVisible = true;
                });
            }
            else if (_itemSelectable == GlobalListSelectables.DegreeTypes)
            {
                _questionService.DegreeTypes().Subscribe((degreeTypes) =>
                {
                    _items = degreeTypes;
                    listView.ItemsSource = _items;
                    listViewSearchBar.IsVisible = false;
                });
            }
            else if (_itemSelectable == GlobalListSelectables.DegreeGrades)
            {
                _questionService.DegreeGrades().Subscribe((degreeGrades) =>
                {
                    _items = degreeGrades;
                    listView.ItemsSource = _items;
                    listViewSearchBar.IsVisible = false;
                });
            }
            else if (_itemSelectable == GlobalListSelectables.GraduationYear)
            {
                // Unlike the other lists, years come straight from the view model, so they are
                // shown at once.
                var viewModel = Mvx.IocConstruct<GraduationYearViewModel>();
                viewModel.Init(string.Empty);
                _items = viewModel.Items;
                listView.ItemsSource = _items;
                listViewSearchBar.IsVisible = false;
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        void OnListViewItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this handler again with null; this guard ignores
            // that second call.
            if (e.SelectedItem == null) return;

            // Resetting the selection lets the same item be tapped again the next time the page is
            // used.
            listView.SelectedItem = null;

            OnItemSelected?.Invoke(_receiver, e.SelectedItem);

            // The page closes only after subscribers have been notified.
            Navigation.PopAsync(false);
        }

        void OnSearchTextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters the full list each time, not the shown one, so deleting search text brings
            // items back. Case is ignored, so "oxf" matches "Oxford". Until the list has loaded
            // there is nothing to filter.
            var filteredItems = _items?.Where(i => i.IndexOf(e.NewTextValue, StringComparison.OrdinalIgnoreCase) >= 0);
            listView.ItemsSource = filteredItems;
        }
    }
}
