// Stand-in for Android.App.Application: the app's process-wide context, plus where the device keeps the app
// (its project folder with manifest, Assets and Resources; its data folder) and the activities it was asked to start.
using System;
using System.Collections.Concurrent;
using System.IO;
using Android.Content;

namespace Android.App
{
    public class Application : Context
    {
        public static Context Context { get; } = new Application();

        static string s_appFolder, s_dataFolder;

        /// <summary>
        /// The app's project folder (AlvoNia: AndroidManifest.xml, Assets, Resources): found by walking up from
        /// the running binary to the repository, or set by the launcher.
        /// </summary>
        public static string AppFolder
        {
            get
            {
                for (var dir = AppContext.BaseDirectory; s_appFolder == null && dir != null; dir = Path.GetDirectoryName(dir))
                    if (File.Exists(Path.Combine(dir, "AlvoNia", "AndroidManifest.xml")))
                        s_appFolder = Path.Combine(dir, "AlvoNia");
                return s_appFolder;
            }
            set { s_appFolder = value; }
        }

        /// <summary>
        /// The app's private data folder (/data/data/&lt;package&gt; on a device); settable by the launcher.
        /// </summary>
        public static string DataFolder
        {
            get { return s_dataFolder ??= Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), Context.PackageName); }
            set { s_dataFolder = value; }
        }

        /// <summary>
        /// Intents passed to StartActivity, in order, for the launcher to start.
        /// </summary>
        public static ConcurrentQueue<Intent> StartedActivities { get; } = new ConcurrentQueue<Intent>();
    }
}
