// Stand-in for MvvmCross.Droid (4.x): the Android setup base and its singleton, which finds the app's class named
// "Setup" and runs MvvmCross's start-up: primary on the UI thread, secondary on the thread pool, then tells the splash.
using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using Android.Content;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Platform;
using Xamarin.Forms.Platform.Android;

namespace MvvmCross.Droid.Platform
{
    public abstract class MvxAndroidSetup
    {
        protected MvxAndroidSetup(Context applicationContext)
        {
        }

        /// <summary>On the UI thread: first chance, then the debug trace.</summary>
        public virtual void InitializePrimary()
        {
            InitializeFirstChance();
            Mvx.RegisterSingleton(CreateDebugTrace());
        }

        /// <summary>Off the UI thread: the app and its Initialize, then the view presenter and the main-thread dispatcher.</summary>
        public virtual void InitializeSecondary()
        {
            var app = CreateApp();
            app.Initialize();
            Mvx.RegisterSingleton(app);
            Mvx.RegisterSingleton(CreateViewPresenter());
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxAndroidMainThreadDispatcher());
        }

        protected virtual void InitializeFirstChance()
        {
        }

        protected abstract IMvxApplication CreateApp();

        protected abstract IMvxTrace CreateDebugTrace();

        protected abstract IMvxAndroidViewPresenter CreateViewPresenter();
    }

    /// <summary>Runs actions on the main thread (the MainLooper), inline when already on it.</summary>
    public class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            Action run = () =>
            {
                try
                {
                    action();
                }
                catch (Exception e) when (maskExceptions)
                {
                    Mvx.Error("Exception masked during UI thread action: {0}", e);
                }
            };
            if (MainLooper.IsMainThread)
                run();
            else
                MainLooper.Post(run);
            return true;
        }
    }

    public class MvxAndroidSetupSingleton
    {
        static readonly object s_lock = new object();
        static MvxAndroidSetupSingleton s_instance;

        readonly MvxAndroidSetup _setup;
        bool _initializationStarted, _initialized;
        MvxSplashScreenActivity _currentSplashScreen;

        MvxAndroidSetupSingleton(MvxAndroidSetup setup)
        {
            _setup = setup;
        }

        /// <summary>Built once: the loaded class named "Setup" deriving from MvxAndroidSetup, given the application context.</summary>
        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (s_lock)
            {
                if (s_instance == null)
                {
                    var setupType = AppDomain.CurrentDomain.GetAssemblies().SelectMany(ExceptionSafeGetTypes)
                        .First(t => t.Name == "Setup" && typeof(MvxAndroidSetup).IsAssignableFrom(t));
                    s_instance = new MvxAndroidSetupSingleton((MvxAndroidSetup)Activator.CreateInstance(setupType, applicationContext));
                }
                return s_instance;
            }
        }

        static Type[] ExceptionSafeGetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null).ToArray();
            }
        }

        /// <summary>
        /// Starts the setup once (primary here, secondary on the thread pool); the splash shown when it ends, or any
        /// splash that asks afterwards, gets InitializationComplete on the main thread.
        /// </summary>
        public void InitializeFromSplashScreen(MvxSplashScreenActivity splashScreen)
        {
            lock (s_lock)
            {
                _currentSplashScreen = splashScreen;
                if (_initializationStarted)
                {
                    if (_initialized)
                        splashScreen.InitializationComplete();
                    return;
                }
                _initializationStarted = true;
            }

            _setup.InitializePrimary();
            ThreadPool.QueueUserWorkItem(ignored =>
            {
                _setup.InitializeSecondary();
                lock (s_lock)
                {
                    _initialized = true;
                    var splash = _currentSplashScreen;
                    if (splash != null)
                        Mvx.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(splash.InitializationComplete);
                }
            });
        }

        public void RemoveSplashScreen(MvxSplashScreenActivity splashScreen)
        {
            lock (s_lock)
                if (_currentSplashScreen == splashScreen)
                    _currentSplashScreen = null;
        }
    }
}
