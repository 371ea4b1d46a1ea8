/*
 * Configures MvvmCross for the Android app. The constructor creates the analytics service and
 * stores the screen size, in pixels and in density-independent pixels, in static properties. The
 * splash activity later copies those statics into the device property singleton.
 * InitializeFirstChance registers the analytics instance created in the constructor, plus a set of
 * lazily built singletons and the Forms page loader. CreateViewPresenter builds the page presenter
 * and also registers it in the container.
 */
namespace AlvoNia
{
    using Android.Content;
    using Renledor.Services;
    using AlvoNia.Services;
    using AlvoNia.Helpers;
    using AlvoNia.Storage;
    using ObsaVik;
    using VelriLio;
    using SollaRix;
    using SollaRix.Services;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Core.Views;
    using MvvmCross.Droid.Platform;
    using MvvmCross.Forms.Presenter.Core;
    using MvvmCross.Platform;
    using MvvmCross.Platform.Platform;

    public class Setup : MvxAndroidSetup
    {
        /// <summary>
        /// These statics belong to the process, not to any instance, so whichever Setup was
        /// constructed last decides their values.
        /// </summary>
        public static int ScreenWidthPixels { get; set; }

        public static int ScreenHeightPixels { get; set; }

        public static int ScreenWidthDP { get; set; }

        public static int ScreenHeightDP { get; set; }

        public Setup (Context applicationContext) : base (applicationContext)
        {
            var analyticsId = "UA-00000000-0";
            _analyticsService = new GoogleAnalyticsService (applicationContext, analyticsId);
            // These are raw pixels from the application's display metrics.
            ScreenWidthPixels = applicationContext.Resources.DisplayMetrics.WidthPixels;
            ScreenHeightPixels = applicationContext.Resources.DisplayMetrics.HeightPixels;
            // dp is pixels divided by density, truncated. For example, 1080 px at density 2.625
            // gives 411.43, stored as 411.
            ScreenWidthDP = ConvertPixelsToDp (applicationContext, ScreenWidthPixels);
            ScreenHeightDP = ConvertPixelsToDp (applicationContext, ScreenHeightPixels);
        }

        int ConvertPixelsToDp (Context context, int pixelValue)
        {
            var scale = context.Resources.DisplayMetrics.Density;
            // The int cast truncates toward zero rather than rounding, so 719 px at density 2.0
            // gives 359, not 360.
            return (int)(pixelValue / scale);
        }

        int ConvertPixelsToDp (Context context, float pixelValue)
        {
            var scale = context.Resources.DisplayMetrics.Density;
            // Same conversion for fractional pixel values. With an int argument, overload
            // resolution picks the int version above.
            return (int)(pixelValue / scale);
        }

        private GoogleAnalyticsService _analyticsService;

        protected override void InitializeFirstChance ()
        {
            base.InitializeFirstChance ();

            // Registers the one tracker instance built in the constructor. Every resolver of
            // IAnalyticsService gets that same object.
            Mvx.RegisterSingleton<IAnalyticsService>(_analyticsService);

            // Lazy registrations build each implementation on its first Resolve, so its own
            // dependencies only need to be registered by then.
            Mvx.LazyConstructAndRegisterSingleton<ITaskCacheService, TaskCacheService> ();
            Mvx.LazyConstructAndRegisterSingleton<IConfigurationService, ConfigurationService> ();
            Mvx.LazyConstructAndRegisterSingleton<IUserDefaultsStorageService, UserDefaultsStorage> ();
            Mvx.LazyConstructAndRegisterSingleton<ILogService, LogService> ();
            // VelriLio.SharedDatabase is read when the question service is first resolved, not at
            // registration.
            Mvx.LazyConstructAndRegisterSingleton<IQuestionService> (() => new QuestionService (VelriLio.SharedDatabase));
            Mvx.LazyConstructAndRegisterSingleton<IUserFeedbackService, UserFeedbackService> ();
            Mvx.LazyConstructAndRegisterSingleton<IOpenUrlService, OpenUrlService> ();
            Mvx.LazyConstructAndRegisterSingleton<IStatisticsService, StatisticsService> ();
            // A singleton, so the screen values the splash screen writes into it are seen by every
            // later resolver.
            Mvx.LazyConstructAndRegisterSingleton<IDevicePropertyService, DevicePropertyService>();
            Mvx.LazyConstructAndRegisterSingleton<ISchemeService>(() => new SchemeService(VelriLio.SharedDatabase));
			Mvx.LazyConstructAndRegisterSingleton<IUserService, UserService>();
            Mvx.LazyConstructAndRegisterSingleton<IAppVersionService, AppVersionService>();

            Mvx.RegisterSingleton<IMvxFormsPageLoader>(new AppFormsPageLoader());
        }

        protected override IMvxApplication CreateApp()
        {
            return new App();
        }

        protected override IMvxTrace CreateDebugTrace()
        {
            return new DebugTrace();
        }

        protected override global::MvvmCross.Droid.Views.IMvxAndroidViewPresenter CreateViewPresenter ()
        {
            // The presenter is returned to the base class and also registered as
            // IMvxViewPresenter, so it can be resolved elsewhere.
            var formsPresenter = new Helpers.MvxPagePresenter ();

            Mvx.RegisterSingleton<IMvxViewPresenter> (formsPresenter);
            // IStatisticsService is also registered lazily in InitializeFirstChance. Registering
            // the same interface again replaces the earlier resolver, so whichever of the two runs
            // later decides which instance callers get.
            Mvx.RegisterSingleton<IStatisticsService>(new StatisticsService());

            return formsPresenter;
        }
    }
}
