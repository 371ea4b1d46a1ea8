namespace AlvoNia
{
    using System;
    using Android.App;
    using Android.Content.PM;
    using Android.OS;
    using Xamarin.Forms;
    using Xamarin.Forms.Platform.Android;
    using MvvmCross.Core.ViewModels;
    using MvvmCross.Core.Views;
    using MvvmCross.Forms.Presenter.Core;
    using MvvmCross.Platform;
    using ObsaVik;
    using ObsaVik.ViewModels;
    using Renledor.Services;
    using Helpers;

    /// <summary>
    /// Started by the splash once the services are up: hosts the Forms app, shows the screen the
    /// boot state chose and passes a zenrozo link on to the user defaults.
    /// </summary>
    [Activity (
        Label = "ZenroZo"
        , ScreenOrientation = ScreenOrientation.Portrait
        , Icon = "@drawable/icon")]
    public class MvxNavigationActivity : FormsApplicationActivity
    {
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            // Again for this activity, so the presenter's dialogs open on it and not on the
            // finished splash.
            Forms.Init (this, bundle);
            var app = new MvxFormsApp ();
            app.Resources = new SollaRix.AppResources ();
            LoadApplication (app);
            ((MvxPagePresenter)Mvx.Resolve<IMvxViewPresenter> ()).MvxFormsApp = app;

            // Password reset links carry a token; activation links a code and an id.
            var uri = Intent?.Data != null ? new Uri (Intent.Data.ToString ()) : null;
            var reset = uri != null && UriHelpers.ParseResetPasswordUri (uri) != null;

            // A registered start shows the welcome root; the screen the boot state names goes on
            // top of it, or alone when no start was registered or it is the code entry (the
            // welcome root logs out, which would drop the signed-up user id). A reset link shows
            // the welcome root and the new password screen instead.
            if (reset)
            {
                UserDefaults.SharedUserDefaults.ProcessResetPasswordUri (uri);
                return;
            }
            var model = App.AppStartNavigationModel;
            if (App.HasRegisteredAppStart && model != typeof (ActivationCodeViewModel))
                Mvx.Resolve<IMvxAppStart> ().Start ();
            if (model != null && model != typeof (WelcomeRootViewModel))
                Mvx.Resolve<IMvxViewDispatcher> ().ShowViewModel (new MvxViewModelRequest (model, null, null, null));

            if (uri != null)
                UserDefaults.SharedUserDefaults.ProcessActivationUri (uri);
        }

        protected override void OnPause ()
        {
            base.OnPause ();

            // Leaving the app while a full test runs counts as one interruption; the test closes
            // after its alert, so checks stay off.
            var userService = Mvx.Resolve<IUserService> ();
            if (userService.ShouldCheckForInterrupts)
            {
                userService.ShouldCheckForInterrupts = false;
                userService.InterruptAsync ();
            }
        }
    }
}
