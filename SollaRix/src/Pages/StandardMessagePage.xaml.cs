/*
 * Xamarin.Forms page marked Obsolete, so any use is flagged as deprecated; its constructor only
 * builds its XAML layout.
 */
using System;

using Xamarin.Forms;

namespace SollaRix.Pages
{
    [Obsolete]
    public partial class StandardMessagePage : ContentPage
    {
        public StandardMessagePage()
        {
            InitializeComponent();
        }
    }
}
