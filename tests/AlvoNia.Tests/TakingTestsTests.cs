/*
 * Runs a full situational judgement test inside a modal on the shared started app, and checks the
 * close dialog and interruption counting. StartFullTest resets the interruption count, turns
 * interrupt checks on and shows the test page inside a new modal. CloseTheModal closes open
 * dialogs, turns checks off and pops the modal if it is still shown, so each test leaves the app
 * as the next one expects.
 */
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
            // Starting at zero interruptions makes the counts each test expects exact;
            // ClosingAFullTestAsksFirst then sets its own starting count.
            Mvx.Resolve<IUserService>().CurrentUser.InterruptionCount = 0;
            var test = Mvx.IocConstruct<DoTestViewModel>();
            test.Category = QuestionSetCategory.SituationalJudgement;
            test.Type = QuestionSetType.Full;
            test.Scenario = new Scenario { Questions = new List<Question>() };
            test.AlertBeforeClose = true;
            Mvx.Resolve<IUserService>().ShouldCheckForInterrupts = true;
            // A blank page is the modal's root, so closing only the test page leaves the modal
            // shown on that blank page. This lets the waits tell a closed test page from a closed
            // modal.
            var shown = modal = new NavigationPage(new ContentPage());
            Phone.Run(async () => { await nav.PushModalAsync(shown); await shown.PushAsync(new DoTestPage { BindingContext = test }); });
            return test;
        }

        static void CloseTheModal(NavigationPage modal)
        {
            Phone.DismissDialogs();
            Mvx.Resolve<IUserService>().ShouldCheckForInterrupts = false;
            var nav = Xamarin.Forms.Application.Current.MainPage.Navigation;
            // A test locked on its second interruption has already closed the modal, so it is
            // popped only if it is still there.
            if (nav.ModalStack.Contains(modal))
                Phone.Run(() => nav.PopModalAsync());
        }

        /// <summary>
        /// The cases are: confirm at zero interruptions (count 0→1, test page closes, not locked),
        /// confirm at one interruption (1→2, test locks, modal closes), and cancel (count stays the
        /// same, test page stays).
        /// </summary>
        [Theory]
        [InlineData(true, 0)]
        [InlineData(true, 1)]
        [InlineData(false, 0)]
        public void ClosingAFullTestAsksFirst(bool confirm, int interruptedBefore)
        {
            Phone.Start();
            var nav = Xamarin.Forms.Application.Current.MainPage.Navigation;
            var users = Mvx.Resolve<IUserService>();
            var test = StartFullTest(out var modal);
            users.CurrentUser.InterruptionCount = interruptedBefore;
            test.AlertMessageBeforeClose = "Leave the test?";

            test.CloseCommand.Execute(null);
            Phone.PumpUntil(() => Dialog.Current != null);
            var dialog = Dialog.Current;
            string Text(int id) => ((TextView)dialog.FindViewById(id)).Text;
            Assert.Equal(new[] { SimpleStrings.Warning, "Leave the test?", SimpleStrings.MessageAlertDismissButtonText, SimpleStrings.Cancel },
                new[] { Text(Resource.Id.msgTitle), Text(Resource.Id.msgText), Text(Resource.Id.actOneButton), Text(Resource.Id.actTwoButton) });
            // Showing the dialog has turned interrupt checks off, so leaving the app while the
            // dialog is open is not counted.
            Assert.False(users.ShouldCheckForInterrupts);

            // Confirming counts the interruption and closes the test page, or the whole test once the
            // second interruption locks it.
            dialog.FindViewById(confirm ? Resource.Id.actOneButton : Resource.Id.actTwoButton).PerformClick();
            var locked = confirm && interruptedBefore == 1;
            // Worked for confirm at one interruption: locked, checks stay off, dialog gone, modal
            // off the stack. For confirm at zero: checks off and the modal stays, no longer on
            // DoTestPage. For cancel: checks back on and DoTestPage still current.
            Phone.PumpUntil(() => users.ShouldCheckForInterrupts != confirm && !dialog.IsShowing
                && nav.ModalStack.Contains(modal) == !locked && (locked || modal.CurrentPage is DoTestPage != confirm));
            Assert.Equal(interruptedBefore + (confirm ? 1 : 0), users.CurrentUser.InterruptionCount);
            Assert.Equal(locked, test.Locked);

            CloseTheModal(modal);
        }

        [Fact]
        public void LeavingTheAppAfterCancellingTheCloseDialogStillWarns()
        {
            var activity = Phone.Start();
            var test = StartFullTest(out var modal);

            // Quit opens the same close dialog; the second button cancels it.
            test.QuitCommand.Execute(null);
            Phone.PumpUntil(() => Dialog.Current != null);
            Dialog.Current.FindViewById(Resource.Id.actTwoButton).PerformClick();
            // Cancelling turns checks back on, and the test waits for that before pausing.
            Phone.PumpUntil(() => Mvx.Resolve<IUserService>().ShouldCheckForInterrupts);
            activity.PerformPause();
            Phone.PumpUntil(() => Dialog.Current != null);
            // The first interruption alert after the pause shows that the cancel restored
            // interrupt checking.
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
            // The quit dialog's first button confirms; Button1 is the OK of the first interruption
            // alert.
            Dialog.Current.FindViewById(confirmedQuit ? Resource.Id.actOneButton : Android.Resource.Id.Button1).PerformClick();
            Phone.PumpUntil(() => !nav.ModalStack.Contains(modal) || !(modal.CurrentPage is DoTestPage));
            // Past the close dialog's one-second restore (the interruption upload's retries keep the loop busy).
            var past = DateTime.UtcNow.AddSeconds(1.5);
            // The test waits by pumping the loop rather than sleeping, so the main loop's delayed
            // work still runs.
            Phone.PumpUntil(() => DateTime.UtcNow > past);
            activity.PerformPause();
            activity.PerformResume();

            Assert.Equal(1, Mvx.Resolve<IUserService>().CurrentUser.InterruptionCount);
            CloseTheModal(modal);
        }
    }
}
