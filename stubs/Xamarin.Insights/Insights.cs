// Stand-in for Xamarin.Insights: nothing is sent anywhere; each report is written to the log (stderr).
using System;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity
        {
            Error
        }

        /// <summary>
        /// The context is the Android one on a device; it is not used here.
        /// </summary>
        public static void Initialize(string apiKey, object appContext, bool blocking)
        {
            Console.Error.WriteLine("Insights: initialized");
        }

        public static void Report(Exception exception)
        {
            Console.Error.WriteLine("Insights: {0}", exception);
        }

        public static void Report(Exception exception, Severity warningLevel)
        {
            Console.Error.WriteLine("Insights {0}: {1}", warningLevel, exception);
        }
    }
}
