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
            var used = new[] { typeof(App), typeof(AppResources) }.SelectMany(t => t.Assembly.GetTypes())
                .Where(t => typeof(IMvxViewModel).IsAssignableFrom(t) && !t.IsAbstract)
                .SelectMany(t => t.GetConstructors()).SelectMany(c => c.GetParameters()).Select(p => p.ParameterType)
                .Concat(new[] { typeof(IUserDefaultsStorageService), typeof(IDevicePropertyService), typeof(IAppVersionService),
                    typeof(IUserFeedbackService), typeof(IMvxFormsPageLoader), typeof(IMvxViewPresenter) });
            foreach (var type in used.Distinct())
                Assert.NotNull(Mvx.Resolve(type));
            // The platform's services stand, not App's scan of the core.
            Assert.IsType<QuestionService>(Mvx.Resolve<IQuestionService>());
            Assert.IsType<SchemeService>(Mvx.Resolve<ISchemeService>());
            Assert.IsType<GoogleAnalyticsService>(Mvx.Resolve<IAnalyticsService>());
        }

        [Theory]
        [InlineData(true, 0)]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void ClosingAFullTestAsksFirst(bool confirm, int interruptedBefore)
        {
            Phone.Start();
            var nav = Xamarin.Forms.Application.Current.MainPage.Navigation;
            var users = Mvx.Resolve<IUserService>();
            users.CurrentUser.InterruptionCount = interruptedBefore;
            var test = Mvx.IocConstruct<DoTestViewModel>();
            // As a full situational judgement test stands once started.
            test.Category = QuestionSetCategory.SituationalJudgement;
            test.Type = QuestionSetType.Full;
            test.Scenario = new Scenario { Questions = new List<Question>() };
            test.AlertBeforeClose = true;
            test.AlertMessageBeforeClose = "Leave the test?";
            users.ShouldCheckForInterrupts = true;
            var modal = new NavigationPage(new ContentPage());
            Phone.Run(async () => { await nav.PushModalAsync(modal); await modal.PushAsync(new DoTestPage { BindingContext = test }); });

            test.CloseCommand.Execute(null);
            Phone.PumpUntil(() => Dialog.Current != null);
            var dialog = Dialog.Current;
            string Text(int id) => ((TextView)dialog.FindViewById(id)).Text;
            Assert.Equal(new[] { SimpleStrings.Warning, "Leave the test?", SimpleStrings.MessageAlertDismissButtonText, SimpleStrings.Cancel },
                new[] { Text(Resource.Id.msgTitle), Text(Resource.Id.msgText), Text(Resource.Id.actOneButton), Text(Resource.Id.actTwoButton) });
            Assert.False(users.ShouldCheckForInterrupts);

            // Confirming counts the interruption and closes the test page, or the whole test once the
            // second interruption locks it.
            dialog.FindViewById(confirm ? Resource.Id.actOneButton : Resource.Id.actTwoButton).PerformClick();
            var locked = confirm && interruptedBefore == 1;
            Phone.PumpUntil(() => users.ShouldCheckForInterrupts != confirm && !dialog.IsShowing
                && nav.ModalStack.Contains(modal) == !locked && (locked || modal.CurrentPage is DoTestPage != confirm));
            Assert.Equal(interruptedBefore + (confirm ? 1 : 0), users.CurrentUser.InterruptionCount);
            Assert.Equal(locked, test.Locked);

            Phone.DismissDialogs();
            users.ShouldCheckForInterrupts = false;
            if (!locked)
                Phone.Run(() => nav.PopModalAsync());
        }

        [Theory]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void LeavingTheAppDuringAFullTestCountsAsAnInterruption(bool fullTestRunning, int counted)
        {
            var activity = Phone.Start();
            var users = Mvx.Resolve<IUserService>();
            var interruptions = users.CurrentUser.InterruptionCount;
            users.ShouldCheckForInterrupts = fullTestRunning;
            activity.PerformPause();
            Assert.Equal(interruptions + counted, users.CurrentUser.InterruptionCount);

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
            Phone.Run(() => users.SaveUserAsync());

            Phone.Run(() => Mvx.IocConstruct<SettingsViewModel>().LogoutCommand.ExecuteAsync(null));
            Phone.Run(() => users.LoadUserAsync());

            Assert.Null(users.CurrentUser.FirstName);
        }

        [Fact]
        public void AlertShowsItsMessageAndOkRunsItsAction()
        {
            Phone.Start();
            var done = false;
            Mvx.Resolve<IUserFeedbackService>().ShowAlert(new UserFeedbackDetails { Message = "Profile saved", Ok = "Fine", OkAction = () => done = true });
            Phone.PumpUntil(() => Dialog.Current != null);
            var message = (TextView)Dialog.Current.FindViewById(Android.Resource.Id.Message);
            var ok = (Button)Dialog.Current.FindViewById(Android.Resource.Id.Button1);
            Assert.Equal(("Profile saved", GravityFlags.Center, "Fine"), (message.Text, message.Gravity, ok.Text));
            ok.PerformClick();
            Assert.True(done);
            Assert.Null(Dialog.Current);
        }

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
