using System;
using ObsaVik;
using ObsaVik.ViewModels;
using SollaRix.Pages;
using SollaRix.Pages.Settings;
using Xunit;

namespace SollaRix.Tests
{
    /// <summary>The pages no other test opens (Ui.Open checks each page's view model and named parts).</summary>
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
            Ui.Open(pageType, viewModelType, null);
        }
    }
}
