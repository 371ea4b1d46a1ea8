/*
 * Android renderer for PasswordEntry. It clears the native text field's typeface right before
 * every draw, then lets the base EntryRenderer paint as usual.
 */
using Android.Graphics;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AlvoNia.Renderers;
using SollaRix.Views.Controls;

[assembly: ExportRenderer(typeof(PasswordEntry), typeof(PasswordEntryRenderer))]
namespace AlvoNia.Renderers
{
    public class PasswordEntryRenderer : EntryRenderer
    {
        public PasswordEntryRenderer() { }

        /// <summary>
        /// Runs on every draw, so a typeface set elsewhere is reset before each paint. If Control
        /// is null, drawing goes ahead unchanged.
        /// </summary>
        protected override void OnDraw(Canvas canvas)
        {
            if (Control != null)
            {
                // Fixes font issue, but not cursor issue
                Control.Typeface = null;
            }

            base.OnDraw(canvas);
        }
    }
}
