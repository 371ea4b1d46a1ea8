/*
 * Tests of the Android app once Phone has started it from its splash screen, shared by every test
 * in the run. They check that the app's setup can resolve each service its view models ask for,
 * and that pausing counts an interruption only while a full test runs. They also check that
 * logging out clears the stored user, that reading settings fails without the endpoint asset, and
 * what the alert and link dialogs show and run. A test that changes shared state puts it back
 * before it ends, because the next test finds the same app, container and dialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Views;
using Android.Widget;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Renledor.Services;
using SollaRix;
using SollaRix.Services;
using SollaRix.Views;
using VelriLio;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;
using Button = Android.Widget.Button;

namespace AlvoNia.Tests
{
    public class AppTests
    {
        [Fact]
        public void SetupRegistersEveryServiceTheAppUses()
        {
            Phone.Start();
            // The services needed are every constructor parameter type of each non-abstract view
            // model in the assemblies of App and AppResources, plus six interfaces named outright.
            var used = new[] { typeof(App), typeof(AppResources) }.SelectMany(t => t.Assembly.GetTypes())
                .Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetConstructors()).SelectMany(c => c.GetParameters()).Select(p => p.ParameterType)
                .Concat(new[] { typeof(IUserDefaultsStorageService), typeof(IDevicePropertyService), typeof(IAppVersionService),
                    typeof(IUserFeedbackService), typeof(IMvxFormsPageLoader), typeof(IMvxViewPresenter) });
            // Distinct resolves each type once even when many view models take it; a failed
            // resolve fails the test.
            foreach (var type in used.Distinct())
                Assert.NotNull(Mvx.Resolve(type));
            // The platform's services stand, not App's scan of the core.
            Assert.IsType<QuestionService>(Mvx.Resolve<IQuestionService>());
            Assert.IsType<SchemeService>(Mvx.Resolve<ISchemeService>());
            Assert.IsType<GoogleAnalyticsService>(Mvx.Resolve<IAnalyticsService>());
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void LeavingTheAppDuringAFullTestCountsAsAnInterruption(bool fullTestRunning, int counted)
        {
            var activity = Phone.Start();
            var users = Mvx.Resolve<IUserService>();
            // Reading the count first makes the check relative, since the same user is shared
            // across tests. With the flag set the count must rise by one, and with it clear it
            // must stay the same.
            var interruptions = users.CurrentUser.InterruptionCount;
            users.ShouldCheckForInterrupts = fullTestRunning;
            activity.PerformPause();
            Assert.Equal(interruptions + counted, users.CurrentUser.InterruptionCount);

            // Clean-up: any dialogs the pause opened are closed and checks are turned off before
            // resuming, so later tests find no dialog and no interrupt checking.
            Phone.DismissDialogs();
            users.ShouldCheckForInterrupts = false;
            activity.PerformResume();
        }

        [Fact]
        public void LoggingOutClearsTheStoredUser()
        {
            Phone.Start();
            var users = Mvx.Resolve<IUserService>();
            users.CurrentUser.FirstName = "Ann";
            // Saving first gives logout a stored user whose first name it must clear; Phone.Run
            // pumps the main loop until the task finishes.
            Phone.Run(() => users.SaveUserAsync());

            Phone.Run(() => Mvx.IocConstruct<SettingsViewModel>().LogoutCommand.ExecuteAsync(null));
            // Reloading reads the user back from storage, so a null FirstName shows the stored
            // record was cleared and not just the one in memory.
            Phone.Run(() => users.LoadUserAsync());

            Assert.Null(users.CurrentUser.FirstName);
        }

        /// <summary>
        /// Names an endpoint asset file that does not exist, so reading the settings must fail.
        /// </summary>
        class Configuration : IConfigurationService
        {
            public string EndpointFileName => "Endpoint-Missing";
            public bool UseEmailLinks => false;
        }

        [Fact]
        public async System.Threading.Tasks.Task ReadingTheSettingsWithoutTheEndpointAssetFails()
        {
            Phone.Start();
            var configuration = Mvx.Resolve<IConfigurationService>();
            // The replacement is registered after the real configuration is saved; the finally
            // block puts the real one back so later tests resolve it.
            Mvx.RegisterSingleton<IConfigurationService>(new Configuration());
            try
            {
                // WaitAsync bounds the wait at ten seconds, so a hang fails as a timeout and does
                // not block the run.
                await Assert.ThrowsAsync<System.IO.FileNotFoundException>(() => new AlvoNia.Storage.UserDefaultsStorage().Get().WaitAsync(TimeSpan.FromSeconds(10)));
            }
            finally
            {
                Mvx.RegisterSingleton(configuration);
            }
        }

        [Fact]
        public void AlertShowsItsMessageAndOkRunsItsAction()
        {
            Phone.Start();
            var done = false;
            Mvx.Resolve<IUserFeedbackService>().ShowAlert(new UserFeedbackDetails { Message = "Profile saved", Ok = "Fine", OkAction = () => done = true });
            // The alert appears through the main loop, so the test pumps until a dialog is
            // current.
            Phone.PumpUntil(() => Dialog.Current != null);
            var message = (TextView)Dialog.Current.FindViewById(Android.Resource.Id.Message);
            var ok = (Button)Dialog.Current.FindViewById(Android.Resource.Id.Button1);
            // Text, centered gravity and OK label are checked together as one tuple.
            Assert.Equal(("Profile saved", GravityFlags.Center, "Fine"), (message.Text, message.Gravity, ok.Text));
            ok.PerformClick();
            Assert.True(done);
            Assert.Null(Dialog.Current);
        }

        /// <summary>
        /// With an address the link button is visible and clicking it runs LinkAction. With an
        /// empty address the button is Gone, so the close button is clicked and LinkAction must not
        /// run. In both cases the dialog closes.
        /// </summary>
        [Theory]
        [InlineData("http://localhost/review", true)]
        [InlineData("", false)]
        public void LinkDialogOffersItsLinkOnlyWithAnAddress(string url, bool offered)
        {
            Phone.Start();
            var followed = false;
            Mvx.Resolve<IUserFeedbackService>().ShowLink(new UserFeedbackDetails
                { Title = "Applied", Message = "Sent", Ok = "Close", LinkLabel = "Review", LinkUrlString = url, LinkAction = () => followed = true });
            var dialog = Dialog.Current;
            string Text(int id) => ((TextView)dialog.FindViewById(id)).Text;
            Assert.Equal(new[] { "Applied", "Sent", "Close" }, new[] { Text(Resource.Id.alert_title), Text(Resource.Id.alert_message), Text(Resource.Id.alert_button) });
            var link = dialog.FindViewById(Resource.Id.reviewLinkButton);
            Assert.Equal(offered ? ViewStates.Visible : ViewStates.Gone, link.Visibility);
            (offered ? link : dialog.FindViewById(Resource.Id.alert_button)).PerformClick();
            Assert.Equal(offered, followed);
            Assert.Null(Dialog.Current);
        }
    }
}
