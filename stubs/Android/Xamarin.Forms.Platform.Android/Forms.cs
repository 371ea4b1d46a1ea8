// Stands in for Xamarin.Forms.Platform.Android's Forms class: Init installs the platform services on the calling
// (main) thread and registers the app assemblies' [ExportRenderer], [Dependency], effects and fonts.
using System;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static partial class Forms
    {
        public static bool IsInitialized { get; private set; }

        /// <summary>The activity Init was last called with.</summary>
        [Obsolete("Context is obsolete as of version 2.5. Please use a local context instead.")]
        public static Context Context { get; private set; }

        public static void Init(Context activity, Bundle bundle)
        {
            Context = activity;
            MainLooper.Prepare();
            if (IsInitialized)
                return;

            Device.PlatformServices = new PlatformServices(activity?.GetType().Assembly ?? typeof(Forms).Assembly);
            Device.SetIdiom(TargetIdiom.Phone);
            Device.Info = new PhoneInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
            IsInitialized = true;
        }
    }

    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>The screen of the phone stood in for: 1080 x 1920 pixels at density 3 (360 x 640 dp).</summary>
    class PhoneInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);

        public override Size ScaledScreenSize => new Size(360, 640);

        public override double ScalingFactor => 3;
    }

    /// <summary>
    /// The platform's own resources (Device.Styles) that Application merges under the app's; none are used. Each
    /// Application asks for them as it is made, once it is Application.Current: the platform then shows its pages.
    /// </summary>
    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources()
        {
            Platform.Attach(Application.Current);
            return new ResourceDictionary();
        }
    }
}
