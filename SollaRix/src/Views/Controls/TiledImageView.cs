/*
 * A content view with a transparent background and a bindable Source image property. This class
 * only stores the source and does no drawing itself.
 */
using Xamarin.Forms;

namespace SollaRix.Views.Controls
{
    public class TiledImageView : ContentView
    {
        public TiledImageView()
        {
            BackgroundColor = Color.Transparent;
        }

        /// <summary>
        /// Uses the generic, expression-based BindableProperty.Create overload with a null default
        /// value.
        /// </summary>
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create<TiledImageView, ImageSource>(x => x.Source, null);

        public ImageSource Source
        {
            get { return (ImageSource)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }
    }
}
