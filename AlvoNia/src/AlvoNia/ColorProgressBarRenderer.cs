using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using SollaRix.Views;

[assembly: ExportRenderer(typeof(ColorProgressBar), typeof(AlvoNia.ColorProgressBarRenderer))]
// Used to change the color of the Android ProgressBar unique component's
namespace AlvoNia
{
    /// <summary>
    /// Tints both the indeterminate and the determinate drawable with ColorProgressBar.BarColor, so
    /// the colour holds in either mode.
    /// </summary>
    public class ColorProgressBarRenderer : ProgressBarRenderer
    {
        public ColorProgressBarRenderer ()
        {
        }

        protected override void OnElementChanged (ElementChangedEventArgs<Xamarin.Forms.ProgressBar> e)
        {
            base.OnElementChanged (e);

            // If e is null, this control is free to dispose
            if (e.NewElement == null) {
                return;
            }
            // Must use semantics of "if not null, then define logic for said which is not null

            if (Control != null) {
                UpdateBarColor ();
            }
        }

        protected override void OnElementPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged (sender, e);
            // Only a BarColor change re-tints. Other properties are left to the base renderer.
            if (e.PropertyName == ColorProgressBar.BarColorProperty.PropertyName) {
                UpdateBarColor ();
            }
        }

        /// <summary>
        /// SrcIn keeps each drawable's shape and alpha but replaces its colour with BarColor.
        /// </summary>
        void UpdateBarColor ()
        {
            // Cast the element as a custom "ColorProgressBar"
            var progressBar = Element as ColorProgressBar;

            // Set the color filter of the indeterminate drawable to color specified in "ColorProgressBar.cs"
            Control.IndeterminateDrawable.SetColorFilter (progressBar.BarColor.ToAndroid (), PorterDuff.Mode.SrcIn);

            // Set the color filter of the inherited drawable
            Control.ProgressDrawable.SetColorFilter (progressBar.BarColor.ToAndroid (), PorterDuff.Mode.SrcIn);
        }
    }
}
