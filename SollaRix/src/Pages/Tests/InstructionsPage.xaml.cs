using Xamarin.Forms;

namespace SollaRix.Pages.Tests
{
    /// <summary>
    /// The test's instruction screen, opened from the instructions icon during a test.
    /// </summary>
    public partial class InstructionsPage : ContentPage
    {
        public InstructionsPage()
        {
            InitializeComponent();
            // Hidden because the header view supplies its own close button.
            NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
