using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Widget;
using MvvmCross.Platform;
using ObsaVik;
using ObsaVik.ModelTypes;
using ObsaVik.ViewModels;
using Renledor.Services;
using SollaRix;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace AlvoNia.Tests
{
    public class TakingTestsTests
    {
        /// <summary>A full situational judgement test as it stands once started, in the test's modal.</summary>
        static DoTestViewModel StartFullTest(out NavigationPage modal)
        {
            var nav = Xamarin.Forms.Application.Current.MainPage.Navigation;
            Mvx.Resolve<IUserService>().CurrentUser.InterruptionCount = 0;
            var test = Mvx.IocConstruct<DoTestViewModel>();
            test.Category = QuestionSetCategory.SituationalJudgement;
            test.Type = QuestionSetType.Full;
            test.Scenario = new Scenario { Questions = new List<Question>() };
            test.AlertBeforeClose = true;
            Mvx.Resolve<IUserService>().ShouldCheckForInterrupts = true;
            var shown = modal = new NavigationPage(new ContentPage());
            Phone.Run(async () => { await nav.PushModalAsync(shown); await shown.PushAsync(new DoTestPage { BindingContext = test }); });
            return test;
        }

        static void CloseTheModal(NavigationPage modal)
        {
            Phone.DismissDialogs();
            Mvx.Resolve<IUserService>().ShouldCheckForInterrupts = false;
            var nav = Xamarin.Forms.Application.Current.MainPage.Navigation;
            if (nav.ModalStack.Contains(modal))
                Phone.Run(() => nav.PopModalAsync());
        }

        [Fact]
        public void LeavingTheAppAfterCancellingTheCloseDialogStillWarns()
        {
            var activity = Phone.Start();
            var test = StartFullTest(out var modal);

            test.QuitCommand.Execute(null);
            Phone.PumpUntil(() => Dialog.Current != null);
            Dialog.Current.FindViewById(Resource.Id.actTwoButton).PerformClick();
            Phone.PumpUntil(() => Mvx.Resolve<IUserService>().ShouldCheckForInterrupts);
            activity.PerformPause();
            Phone.PumpUntil(() => Dialog.Current != null);
            Assert.Equal(SimpleStrings.FullTestInterruptionFirstAlert, ((TextView)Dialog.Current.FindViewById(Android.Resource.Id.Message)).Text);

            activity.PerformResume();
            CloseTheModal(modal);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void NoInterruptionIsCountedOnceTheTestHasClosed(bool confirmedQuit)
        {
            var activity = Phone.Start();
            var test = StartFullTest(out var modal);
            var nav = Xamarin.Forms.Application.Current.MainPage.Navigation;

            // Closed through a confirmed quit, or through the first interruption alert's OK.
            if (confirmedQuit)
                test.QuitCommand.Execute(null);
            else
            {
                activity.PerformPause();
                activity.PerformResume();
            }
            Phone.PumpUntil(() => Dialog.Current != null);
            Dialog.Current.FindViewById(confirmedQuit ? Resource.Id.actOneButton : Android.Resource.Id.Button1).PerformClick();
            Phone.PumpUntil(() => !nav.ModalStack.Contains(modal) || !(modal.CurrentPage is DoTestPage));
            // Past the close dialog's one-second restore.
            MainLooper.Pump(TimeSpan.FromSeconds(1.5));
            activity.PerformPause();
            activity.PerformResume();

            Assert.Equal(1, Mvx.Resolve<IUserService>().CurrentUser.InterruptionCount);
            CloseTheModal(modal);
        }
    }
}
