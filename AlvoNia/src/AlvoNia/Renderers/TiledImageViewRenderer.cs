/*
 * Renders TiledImageView on Android as a plain native view whose background is the element's image
 * repeated along both axes. OnElementChanged creates the native view if none exists yet. Both that
 * event and a change to Source run the same async update. The update loads a bitmap through the
 * Xamarin.Forms handler for the source type and installs it as a repeating BitmapDrawable. A null
 * source clears the background, while an unhandled source type or a null load result leaves the
 * previous background in place.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SollaRix.Views.Controls;
using AlvoNia.Renderers;

[assembly: ExportRenderer(typeof(TiledImageView), typeof(TiledImageViewRenderer))]
namespace AlvoNia.Renderers
{
    public class TiledImageViewRenderer : ViewRenderer<TiledImageView, Android.Views.View>
    {
        public TiledImageViewRenderer() { }

        /// <summary>
        /// Chooses the handler by the runtime type of the source (file, stream or URI). Any other
        /// ImageSource subclass gives a null handler, and null is returned without loading
        /// anything.
        /// </summary>
        static async Task<Bitmap> LoadImageSourceAsync(ImageSource source)
        {
            IImageSourceHandler handler = null;
            if (source is FileImageSource)
            {
                handler = new FileImageSourceHandler();
            }
            else if (source is StreamImageSource)
            {
                handler = new StreamImagesourceHandler();
            }
            else if (source is UriImageSource)
            {
                handler = new ImageLoaderSourceHandler();
            }

            return handler != null ? await handler.LoadImageAsync(source, Android.App.Application.Context) : null;
        }

        async Task UpdateTiledImageAsync()
        {
            if (Element == null || Control == null)
            {
                return;
            }

            var source = Element.Source;
            if (source != null)
            {
                var result = await LoadImageSourceAsync(source);

                // Checked again after the await, since the native view may be gone once loading
                // finishes, or the source changed and its own load sets the background.
                if (Control == null || Element?.Source != source)
                {
                    return;
                }

                if (result != null)
                {
                    // Repeat on both axes tiles the bitmap at its own size across the whole view
                    // instead of drawing it once.
                    var drawable = new BitmapDrawable(result);
                    drawable.SetTileModeXY(Shader.TileMode.Repeat, Shader.TileMode.Repeat);
                    Control.Background = drawable;
                }
            }
            else
            {
                Control.Background = null;
            }

            // Also reached when the load returned null, in which case the old background is simply
            // redrawn.
            Control.Invalidate();
        }
        
        /// <summary>
        /// Control is created only when missing, so swapping elements reuses the same native view.
        /// Since this is async void, the framework does not wait for the image to finish loading.
        /// </summary>
        protected override async void OnElementChanged(ElementChangedEventArgs<TiledImageView> e)
        {
            base.OnElementChanged(e);

            if (Control == null)
            {
                SetNativeControl(new Android.Views.View(this.Context));
            }

            await UpdateTiledImageAsync();
        }

        protected override async void OnElementPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            if (e.PropertyName == TiledImageView.SourceProperty.PropertyName)
            {
                await UpdateTiledImageAsync();
            }
        }
    }
}
