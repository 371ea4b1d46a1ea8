using System;
using System.IO;
using Android.App;
using Android.Content;
using Xamarin.Forms.Platform.Android;
using Xunit;

// Forms, the main loop and Mvx's IoC are static: the tests share one started app and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AlvoNia.Tests
{
    /// <summary>The device: starts AlvoNia once from its splash on a fresh data folder, as Android does.</summary>
    static class Phone
    {
        static readonly Lazy<MvxNavigationActivity> s_activity = new Lazy<MvxNavigationActivity>(Launch);

        public static MvxNavigationActivity Start() => s_activity.Value;

        static MvxNavigationActivity Launch()
        {
            var data = Directory.CreateTempSubdirectory("alvonia").FullName;
            Android.App.Application.DataFolder = data;
            PCLStorage.FileSystem.LocalStoragePath = Path.Combine(data, "files");
            MainLooper.Prepare();
            var splash = new SplashScreen { Intent = new Intent(Android.App.Application.Context, typeof(SplashScreen)) };
            splash.PerformCreate(null);
            splash.PerformResume();
            Intent next = null;
            PumpUntil(() => Android.App.Application.StartedActivities.TryDequeue(out next));
            var activity = (MvxNavigationActivity)Activator.CreateInstance(next.Component);
            activity.Intent = next;
            activity.PerformCreate(null);
            activity.PerformResume();
            PumpUntil(() => Xamarin.Forms.Application.Current.MainPage != null);
            return activity;
        }

        /// <summary>Runs the work on the main loop until it is done.</summary>
        public static void Run(Func<System.Threading.Tasks.Task> work)
        {
            MainLooper.Prepare();
            var task = work();
            PumpUntil(() => task.IsCompleted);
            task.GetAwaiter().GetResult();
        }

        /// <summary>Closes the dialogs open once the main loop is idle (test pages tell of each interruption).</summary>
        public static void DismissDialogs()
        {
            MainLooper.Pump(TimeSpan.FromMilliseconds(200));
            while (Dialog.Current != null)
                Dialog.Current.Dismiss();
        }

        /// <summary>Runs the main loop on the calling thread until done.</summary>
        public static void PumpUntil(Func<bool> done)
        {
            MainLooper.Prepare();
            for (var end = DateTime.UtcNow.AddSeconds(30); !done(); MainLooper.Pump(TimeSpan.FromMilliseconds(20)))
                Assert.True(DateTime.UtcNow < end, "timed out");
        }
    }
}
