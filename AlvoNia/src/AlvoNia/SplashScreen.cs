/*
 * Launcher activity for the app. OnCreate starts Insights and Xamarin.Forms, then hooks Forms view
 * creation once per process. MvvmCross setup then ends in InitializationComplete, which continues
 * only while the activity is resumed and only once per instance. At that point, and once per
 * process, it loads user defaults, fills the device property singleton from Setup's static screen
 * values, initializes the user service and opens the question service. After that it starts the
 * navigation activity, handing on the link data from any zenrozo intent that launched the app.
 */
namespace AlvoNia
{
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.OS;
    using System.Threading.Tasks;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using MvvmCross.Droid.Views;
    using ObsaVik;
    using Helpers;
    using Renledor.Services;
    using Services;
    using System;
    using System.Diagnostics;
    using SollaRix.Services;
    using MvvmCross.Platform;
    using MvvmCross.Platform.Exceptions;

    /// <summary>
    /// NoHistory removes the splash from the back stack, and SingleTask keeps a single instance
    /// when the zenrozo scheme link reopens the app.
    /// </summary>
    [Activity (
        Label = "ZenroZo"
        , MainLauncher = true
        , Theme = "@style/Theme.Splash"
        , ScreenOrientation = ScreenOrientation.Portrait
        , NoHistory = true
        , LaunchMode = LaunchMode.SingleTask
        , Icon="@drawable/icon")]

    [IntentFilter (new string[] { Intent.ActionView },
        DataScheme = "zenrozo",
        Categories = new[] {
            Intent.CategoryDefault,
            Intent.CategoryBrowsable
        })]
    public class SplashScreen : MvxSplashScreenActivity
    {
        public static int ScreenWidthPixels { get; set; }

        public static int ScreenHeightPixels { get; set; }

        public static int ScreenWidthDP { get; set; }

        public static int ScreenHeightDP { get; set; }

        // Set only by the instance that actually runs the startup. A later splash instance in the
        // same process skips StartServicesAsync's body, so this stays null there.
        public IQuestionService QuestionService { get; private set; }

        // Static, so the services start once per process even when the activity is recreated.
        // Setting it before the first await makes a second caller skip the startup while the first
        // is still in progress.
        private static bool _servicesStarted;

        // Static too: Forms.ViewInitialized is a static event, so its handler is added once per process.
        private static bool _viewInitializedHandled;

        // As in the base InitializationComplete, only a splash in front goes on, and only once.
        private bool _isResumed, _navigationStarted;

        public SplashScreen ()
            : base (0)
        {
        }

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            Xamarin.Insights.Initialize ("YOUR_INSIGHTS_API_KEY", this, false);

            Forms.Init (this, bundle);

            if (!_viewInitializedHandled)
            {
                _viewInitializedHandled = true;
                Forms.ViewInitialized += (sender, e) =>
                {
                    // Copies each Forms view's StyleId into its native ContentDescription. Views
                    // whose StyleId is null, empty or whitespace keep their own description.
                    if (!string.IsNullOrWhiteSpace (e.View.StyleId))
                    {
                        e.NativeView.ContentDescription = e.View.StyleId;
                    }
                };
            }
        }

        protected override void OnResume ()
        {
            // Set first: the base calls InitializationComplete at once when setup is done.
            _isResumed = true;
            base.OnResume ();
        }

        protected override void OnPause ()
        {
            // While paused, a completion callback returns early. _navigationStarted stays false,
            // so the next resume can complete the navigation.
            _isResumed = false;
            base.OnPause ();
        }

        public override async void InitializationComplete ()
        {
            if (!_isResumed || _navigationStarted)
                return;
            // Set before any await, so a repeated call during startup returns at the check above.
            _navigationStarted = true;

            await StartServicesAsync ();

            var newIntent = new Intent (ApplicationContext, typeof (MvxNavigationActivity));
            newIntent.AddFlags (ActivityFlags.SingleTop);
            // Forwards the link data from a zenrozo scheme launch so the navigation activity can
            // act on it.
            if (Intent != null && Intent.Data != null)
                newIntent.FillIn (Intent, FillInFlags.Data);
            StartActivity (newIntent);
        }

        private async Task StartServicesAsync ()
        {
            if (!_servicesStarted)
            {
                _servicesStarted = true;

                // A failed read is only logged, and startup carries on to the next steps.
                var success = await ObsaVik.UserDefaults.SharedUserDefaults.UpdateFromFactory ();
                if (!success)
                    ObsaVik.LogService.SharedLogService.Error ("Failed to read user defaults, this is probably fatal");

                // Resolves the singleton registered in Setup and copies the static screen values
                // into it, so later consumers such as HasSmallScreenSize work from them.
                var deviceProperties = MvvmCross.Platform.Mvx.Resolve<IDevicePropertyService>();
                deviceProperties.ScreenWidthPixels = Setup.ScreenWidthPixels;
                deviceProperties.ScreenHeightPixels = Setup.ScreenHeightPixels;
                deviceProperties.ScreenWidthDP = Setup.ScreenWidthDP;
                deviceProperties.ScreenHeightDP = Setup.ScreenHeightDP;

                var userService = MvvmCross.Platform.Mvx.Resolve<IUserService>();
                // Each step is awaited in turn, so the question service opens only after user
                // initialization finishes.
                await userService.InitAsync ();

                QuestionService = MvvmCross.Platform.Mvx.Resolve<IQuestionService> ();
                var questionsOpened = await QuestionService.OpenAsync ();
                // This failure is only logged too, and the caller still goes on to start the
                // navigation activity.
                if (!questionsOpened)
                    ObsaVik.LogService.SharedLogService.Error ("Failed to start the question service, this is probably fatal");
            }
        }
    }
}
