/*
 * Xamarin.Forms page whose constructor only builds the layout declared in its XAML.
 */
using Xamarin.Forms;

namespace SollaRix.Pages
{
    public partial class StandardErrorPage : ContentPage
    {
        public StandardErrorPage()
        {
            InitializeComponent();
        }
    }
}
