/*
 * Opens pages that need no further assertion and builds single views directly, with each test
 * checking one behaviour: loading and filtering in GlobalListPage, layout in RadialButtonView,
 * command state in Views.ImageButton, header sizing in SmallChiselView and the tap parameter of
 * CheckBoxView. Service replies are registered through Ui.Service(...).On before the code that
 * reads them runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using SollaRix.Pages;
using SollaRix.Pages.Settings;
using SollaRix.Pages.Tests;
using SollaRix.Ui.Views;
using SollaRix.Views;
using Xamarin.Forms;
using Xunit;

namespace SollaRix.Tests
{
    /// <summary>The pages no other test opens (Ui.Open checks each page's view model and named parts), and the views pages are built from.</summary>
    public class PagesTests
    {
        public PagesTests()
        {
            Ui.Start();
        }

        [Theory]
        [InlineData(typeof(BootPage), typeof(BootViewModel))]
        [InlineData(typeof(DiversitySelectionPage), typeof(DiversitySelectionViewModel))]
        [InlineData(typeof(StandardErrorPage), typeof(StandardErrorViewModel))]
        public void EveryPageOpensWithItsViewModel(Type pageType, Type viewModelType)
        {
            // No assertion follows, so the test passes when Ui.Open completes without throwing.
            Ui.Open(pageType, viewModelType, null);
        }

        [Fact]
        public void APreTestScreenWithNoHtmlYetAppears()
        {
            // The one PreTestScreen has no Html set, and the page is still expected to show the
            // start-test button.
            Ui.Service<IQuestionService>().On("QuestionSet", a => Observable.Return(new QuestionSet { PreTestScreens = new List<PreTestScreen> { new PreTestScreen() } }));

            var page = Ui.Open<PreTestPage>(typeof(PreTestViewModel), new { category = QuestionSetCategory.Numerical, type = QuestionSetType.Full });

            Assert.NotNull(Ui.Find<Button>(page, b => b.Text == SimpleStrings.ContinueButtonStartTestText));
        }

        [Fact]
        public void TypingInTheSearchBarBeforeTheNewListLoadsFiltersNothing()
        {
            Ui.Service<IQuestionService>().On("UKUniversities", a => Observable.Return<IEnumerable<string>>(new[] { "Oxford", "York" }));
            var page = new GlobalListPage();
            var field = new TitleInfoEntryView { ItemsSelectable = GlobalListSelectables.UKUniversities };
            page.SetItemSelectionkey(field, field.ItemsSelectable);
            // The second load gets a reply that never emits, so the list from the first load is
            // stale while the new one is pending.
            Ui.Service<IQuestionService>().On("UKUniversities", a => Observable.Never<IEnumerable<string>>());
            page.SetItemSelectionkey(field, field.ItemsSelectable);

            Ui.Find<SearchBar>(page, s => s.IsVisible).Text = "ox";

            // Typing before the new list arrives must leave ItemsSource null rather than filter
            // the stale Oxford and York list.
            Assert.Null(Ui.Find<ListView>(page, l => true).ItemsSource);
        }

        static List<View> Hexagons() => Enumerable.Range(0, 6).Select(i => (View)new BoxView()).ToList();

        [Fact]
        public void TheRadialViewReplacesItsItemsAndCentreAndSizesItsOwnItems()
        {
            var small = new RadialButtonView { ItemsSource = Hexagons(), CenterItem = new BoxView() };
            var large = new RadialButtonView { ItemsSource = Hexagons() };
            Ui.Show(new ContentPage { Content = new StackLayout { Children = { small, large } } });
            // Small is laid out in a 330 square before its items and centre are replaced, and
            // large is laid out at 600 before small lays out again.
            small.Layout(new Rectangle(0, 0, 330, 330));
            var items = Hexagons();
            var centre = new BoxView();
            small.ItemsSource = items;
            small.CenterItem = centre;
            large.Layout(new Rectangle(0, 0, 600, 600));

            small.ForceLayout();

            // Children holds only the new items followed by the new centre, so the replaced views
            // were removed.
            Assert.Equal(items.Append(centre), small.Children);
            // Each item is a third of small's own 330 width less 5, so 330 / 3.0 - 5 = 105, and
            // not a size taken from large's 600 box.
            Assert.All(items, v => Assert.Equal(330 / 3.0 - 5, v.Width));
        }

        [Fact]
        public void AnImageButtonTakesItsCommandsCanExecute()
        {
            var allowed = false;
            var runs = 0;
            var command = new Command(() => runs++, () => allowed);
            // Children[1] of the image button is its inner Button, which the taps go to.
            var button = (Button)new Views.ImageButton { Command = command }.Children[1];

            Ui.Tap(button);
            allowed = true;
            command.ChangeCanExecute();
            Ui.Tap(button);

            // The first tap came while CanExecute was false, so only the tap after
            // ChangeCanExecute ran the command.
            Assert.Equal(1, runs);
        }

        [Fact]
        public void TheHeaderBackgroundFillsTheHeroArea()
        {
            var header = new SmallChiselView { Category = null };

            Ui.Show(new ContentPage { Content = header });

            // With a null Category, the background image must still match the hero image's height.
            Assert.Equal(((Image)header.FindByName("HeroImage")).Height, ((Image)header.FindByName("HeroBackgroundImage")).Height);
        }

        [Fact]
        public void AUniversityBoxSendsTheTypeSetAfterItsCommand()
        {
            var sent = new List<object>();
            var box = new CheckBoxView { Command = new Command(sent.Add) };

            // The type is set after the command, and the tap must send the value that is current
            // at tap time.
            box.TypeOfUniversity = UniversityType.International;
            ((TapGestureRecognizer)box.GestureRecognizers.Single()).SendTapped(box);

            Assert.Equal(new object[] { UniversityType.International }, sent);
        }
    }
}
