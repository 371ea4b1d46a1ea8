using System.Collections.Generic;
using Android.App;
using Android.Widget;
using MvvmCross.Platform;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Renledor.Services;
using SollaRix;
using Xamarin.Forms;
using Xunit;

namespace AlvoNia.Tests
{
    public class TakingTestsTests
    {
        [Fact]
        public void LeavingTheAppAfterCancellingTheCloseDialogStillWarns()
        {
            var activity = Phone.Start();
            var nav = Xamarin.Forms.Application.Current.MainPage.Navigation;
            var users = Mvx.Resolve<IUserService>();
            users.CurrentUser.InterruptionCount = 0;
            var test = Mvx.IocConstruct<DoTestViewModel>();
            test.Category = QuestionSetCategory.SituationalJudgement;
            test.Type = QuestionSetType.Full;
            test.Scenario = new Scenario { Questions = new List<Question>() };
            test.AlertBeforeClose = true;
            users.ShouldCheckForInterrupts = true;
            var modal = new NavigationPage(new ContentPage());
            Phone.Run(async () => { await nav.PushModalAsync(modal); await modal.PushAsync(new DoTestPage { BindingContext = test }); });

            test.QuitCommand.Execute(null);
            Phone.PumpUntil(() => Dialog.Current != null);
            Dialog.Current.FindViewById(Resource.Id.actTwoButton).PerformClick();
            Phone.PumpUntil(() => users.ShouldCheckForInterrupts);
            activity.PerformPause();
            Phone.PumpUntil(() => Dialog.Current != null);
            Assert.Equal(SimpleStrings.FullTestInterruptionFirstAlert, ((TextView)Dialog.Current.FindViewById(Android.Resource.Id.Message)).Text);

            Phone.DismissDialogs();
            users.ShouldCheckForInterrupts = false;
            activity.PerformResume();
            Phone.Run(() => nav.PopModalAsync());
        }
    }
}
