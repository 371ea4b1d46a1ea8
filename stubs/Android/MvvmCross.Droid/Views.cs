// Stand-in for MvvmCross.Droid.Views (4.x): the Android presenter interface and the splash activity that starts
// MvvmCross and, once set up and resumed, starts the app.
using Android.OS;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Platform;

namespace MvvmCross.Droid.Views
{
    public interface IMvxAndroidViewPresenter : IMvxViewPresenter
    {
    }

    public abstract class MvxSplashScreenActivity : Android.App.Activity
    {
        bool _isResumed;

        /// <summary>The splash's layout; 0 shows none (the stand-in draws no splash).</summary>
        protected MvxSplashScreenActivity(int resourceId = 0)
        {
        }

        MvxAndroidSetupSingleton Setup => MvxAndroidSetupSingleton.EnsureSingletonAvailable(ApplicationContext);

        protected override void OnCreate(Bundle bundle)
        {
            Setup.InitializeFromSplashScreen(this);
            base.OnCreate(bundle);
        }

        protected override void OnResume()
        {
            base.OnResume();
            _isResumed = true;
            Setup.InitializeFromSplashScreen(this);
        }

        protected override void OnPause()
        {
            _isResumed = false;
            Setup.RemoveSplashScreen(this);
            base.OnPause();
        }

        /// <summary>Starts the app's registered start, unless the splash is not in front.</summary>
        public virtual void InitializationComplete()
        {
            if (!_isResumed)
                return;
            Mvx.Resolve<IMvxAppStart>().Start();
        }
    }
}
