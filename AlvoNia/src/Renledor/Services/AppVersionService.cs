/*
 * Dependency service that reports the Android package's version name. It reads it from the
 * PackageManager on every access and falls back to a fixed placeholder string when the package
 * info or its version name is missing.
 */
using System;
using SollaRix.Services;
using Android.App;
using Xamarin.Forms;

[assembly: Dependency(typeof(Renledor.Services.AppVersionService))]
namespace Renledor.Services
{
    public class AppVersionService : IAppVersionService
    {
        public AppVersionService() { }

        public string ApplicationVersion
        {
            get
            {
                var info = Android.App.Application.Context.PackageManager.GetPackageInfo(Android.App.Application.Context.PackageName, 0);
                return (info != null && !String.IsNullOrEmpty(info.VersionName)) ? info.VersionName : "*UNKNONWN*";
            }
        }
    }
}
