/*
 * Sends screen views to Google Analytics through one tracker created for the given tracking id.
 * Automatic activity tracking is turned off, so screens are recorded only when TrackPage is
 * called. TrackPage sets the page's title as the screen name and then sends a screen-view hit.
 */
namespace Renledor.Services
{
    using System.Collections.Generic;
    using Android.Content;
    using Android.Gms.Analytics;
    using Android.Gms.Analytics.HitBuilders;

    public class GoogleAnalyticsService : IAnalyticsService
    {
        private Tracker _tracker;

        public GoogleAnalyticsService (Context context, string trackingId)
        {
            var instance = GoogleAnalytics.GetInstance (context);
            _tracker = instance.NewTracker (trackingId);
            _tracker.EnableAdvertisingIdCollection (true);
            _tracker.EnableAutoActivityTracking (false);
        }

        public void TrackPage (AnalyticsPage page)
        {
            var pageTitle = page.ToPageTitle ();
            // The screen name stays set on the tracker, so hits sent later carry it until the next
            // TrackPage changes it.
            _tracker.SetScreenName (pageTitle);
            var currentScreen = new ScreenViewBuilder ();
            IDictionary<string, string> parameters = currentScreen.Build ();
            _tracker.Send (parameters);
        }
    }
}
