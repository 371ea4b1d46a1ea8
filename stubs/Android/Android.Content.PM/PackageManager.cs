// Stand-in for Android.Content.PM: the package manager answers from the app's AndroidManifest.xml, and the
// manifest enums the activity attributes use.
using System;
using System.IO;
using System.Xml.Linq;
using Android.App;

namespace Android.Content.PM
{
    public class PackageManager
    {
        static readonly XNamespace s_android = "http://schemas.android.com/apk/res/android";
        static PackageInfo s_manifest;

        /// <summary>The package and version that AlvoNia/AndroidManifest.xml declares.</summary>
        internal static PackageInfo Manifest
        {
            get
            {
                if (s_manifest == null)
                {
                    var root = XDocument.Load(Path.Combine(Application.AppFolder, "AndroidManifest.xml")).Root;
                    s_manifest = new PackageInfo { PackageName = (string)root.Attribute("package"), VersionName = (string)root.Attribute(s_android + "versionName") };
                }
                return s_manifest;
            }
        }

        /// <summary>The installed package's info; only the app itself is installed here.</summary>
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => Manifest;
    }

    public class PackageInfo
    {
        public string PackageName { get; internal set; }
        public string VersionName { get; internal set; }
    }

    [Flags]
    public enum PackageInfoFlags
    {
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
    }

    public enum LaunchMode
    {
        SingleTask = 2,
    }
}
