// Stand-in for Google Play Services analytics (Android.Gms.Analytics): the tracker writes each hit to the device log
// instead of sending it to Google. HitBuilders is a namespace here so `using Android.Gms.Analytics.HitBuilders;` works.
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Util;

namespace Android.Gms.Analytics
{
    public sealed class GoogleAnalytics
    {
        static readonly GoogleAnalytics s_instance = new GoogleAnalytics();

        public static GoogleAnalytics GetInstance(Context context) => s_instance;

        public Tracker NewTracker(string trackingId) => new Tracker(trackingId);
    }

    public class Tracker
    {
        readonly Dictionary<string, string> _fields = new Dictionary<string, string>();

        internal Tracker(string trackingId)
        {
            _fields["&tid"] = trackingId;
        }

        public void EnableAdvertisingIdCollection(bool enabled) => _fields["&ate"] = enabled ? "1" : "0";

        public void EnableAutoActivityTracking(bool enabled)
        {
            // Activities are never reported on their own here, so there is nothing to switch.
        }

        public void SetScreenName(string screenName) => _fields["&cd"] = screenName;

        /// <summary>Sends the hit with the tracker's fields (tracking id, screen name); the hit's own fields win.</summary>
        public void Send(IDictionary<string, string> parameters)
        {
            var hit = new Dictionary<string, string>(_fields);
            foreach (var parameter in parameters)
                hit[parameter.Key] = parameter.Value;
            Log.Info("GAv4", "Hit: " + string.Join(", ", hit.Select(f => f.Key + "=" + f.Value)));
        }
    }
}

namespace Android.Gms.Analytics.HitBuilders
{
    public class ScreenViewBuilder
    {
        public IDictionary<string, string> Build() => new Dictionary<string, string> { ["&t"] = "screenview" };
    }
}
