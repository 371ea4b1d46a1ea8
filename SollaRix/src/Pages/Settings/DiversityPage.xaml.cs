/*
 * Code-behind for a settings page whose list and tappable blurb are driven by a DiversityViewModel
 * taken from BindingContext. Tapping the blurb runs PrivacyPolicyCommand, and picking a row sends
 * its Title to RowSelectedCommand. Each binding-context change moves the PropertyChanged
 * subscription to the new view model and initializes it, while every "Items" change rebuilds the
 * list.
 */
using System.Collections.Generic;
using ObsaVik;
using Xamarin.Forms;
using SollaRix.Helpers;
using DORTALIX.Commands;
using System.ComponentModel;

namespace SollaRix.Pages.Settings
{
    public partial class DiversityPage
    {
        #region Constructor
        public DiversityPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            InitializeComponent();

            var blurb = StringHelpers.FormatAttributedStrings(SimpleStrings.DisabilityLabel2Text, TextAlignment.Center, 0);

            // The tap recognizer covers the whole formatted blurb, so a tap anywhere on it opens
            // the privacy policy.
            blurb.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Xamarin.Forms.Command(() => {
                    ((DiversityViewModel)BindingContext).PrivacyPolicyCommand.Execute(null);
                }),
            });

            stackBlurb.Children.Add(blurb);

            listOptions.ItemSelected += (object sender, SelectedItemChangedEventArgs e) =>
            {
                // Clearing the selection raises this event with null, and casting null then
                // reading Title would throw.
                if (e.SelectedItem == null)
                {
                    return;
                }
                var vm = (BindingContext as DiversityViewModel);
                if(vm != null)
                {
                    vm.RowSelectedCommand.Execute(((OptionListItem)e.SelectedItem).Title);
                }
            };
        }
        #endregion

        #region Lifecycle Methods
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // ItemSelected fires only when the selection changes, so clearing it lets the same row
            // be chosen again after returning.
            listOptions.SelectedItem = null;
            var vm = (BindingContext as DiversityViewModel);
            if(vm!= null)
            {
                vm.Initialize();
                vm.PrivacyPolicyCommand.Reset();
            }
        }
        #endregion

        #region BindingSupport
        /// <summary>
        /// Remembered so its handler can be detached once the binding context is replaced.
        /// </summary>
        private DiversityViewModel _currentViewModel;

        private void UnsubscribeCurrentViewModel()
        {
            if (_currentViewModel != null)
            {
                _currentViewModel.PropertyChanged -= ViewModelPropertyChanged;
                _currentViewModel = null;
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // Detaching first stops a replaced view model from still rewriting this page's list.
            UnsubscribeCurrentViewModel();
            var vm = BindingContext as DiversityViewModel;
            if (vm != null)
            {
                vm.PropertyChanged += ViewModelPropertyChanged;
                vm.Initialize();
            }
            _currentViewModel = vm;
        }

        void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var vm = sender as DiversityViewModel;
            if (e.PropertyName == "Items")
            {
                // Fresh OptionListItem rows are built and assigned as a new source, mapping each
                // entry's Key to Title and Value to Detail.
                var list = new List<OptionListItem>();
                foreach (var item in vm.Items)
                {      
                    list.Add(new OptionListItem()
                    {
                        Title = item.Key,
                        Detail = item.Value
                    });
                }
                listOptions.ItemsSource = list;
            }
        }

        public class OptionListItem
        {
            public string Title { get; set; }
            public string Detail { get; set; }
        }
        #endregion
    }
}
