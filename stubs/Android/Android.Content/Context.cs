// Stand-in for Android.Content.Context: the app's view of the device (package, resources, assets, preferences, activities).
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace Android.Content
{
    public abstract class Context
    {
        public virtual Context ApplicationContext => Application.Context;

        public virtual string PackageName => PackageManager.Manifest.PackageName;

        public virtual PackageManager PackageManager { get; } = new PackageManager();

        public virtual Resources Resources => Resources.System;

        public virtual AssetManager Assets { get; } = new AssetManager();

        public virtual ISharedPreferences GetSharedPreferences(string name, FileCreationMode mode) => SharedPreferences.Open(name);

        /// <summary>
        /// The system starts the activity: the intent is queued in Application.StartedActivities for the launcher.
        /// </summary>
        public virtual void StartActivity(Intent intent) => Application.StartedActivities.Enqueue(intent);
    }
}
