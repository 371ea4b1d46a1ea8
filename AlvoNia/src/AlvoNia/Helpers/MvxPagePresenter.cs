/*
 * Maps MvvmCross presentation requests onto Xamarin.Forms navigation under the app's main page.
 * Show builds a page from the request and binds its view model. It then reads an optional
 * "navigationMode" presentation value to push, push modally, replace the root or rewrite the
 * stack; with no mode, it pushes onto the main stack. ChangePresentation handles close and pop-all
 * hints against the modal stack, and can first confirm closing a test page with an Android dialog.
 * Both methods read MvxFormsApp.MainPage on every call, so the root NavigationPage that the first
 * Show installs is what later calls navigate.
 */
using System;
using System.Linq;
using Android.App;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using DORTALIX.Commands;
using ObsaVik;
using ObsaVik.ViewModels;
using SollaRix;
using SollaRix.Pages.Tests;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Views;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using Xamarin;
using Xamarin.Forms;

namespace AlvoNia.Helpers
{
    public sealed class MvxPagePresenter : MvxFormsPagePresenter, IMvxAndroidViewPresenter
    {			
        public MvxPagePresenter()
        {
        }
		
		public MvxPagePresenter(MvxFormsApp app)
            : base(app)
        {
        }
			

		public override async void ChangePresentation(MvxPresentationHint hint)
		{
			// The base handler gets the hint first; when it reports the hint as handled, none of
			// the navigation below runs.
			if (HandlePresentationChange(hint))
			{
				return;
			}
			// This is null until Show has set a root page, in which case the close branch is
			// skipped.
			var nav = MvxFormsApp.MainPage?.Navigation;

			if (hint is MvxClosePresentationHint && nav != null)
			{
				// With modals open, a close acts on the topmost modal; with none open, it pops the
				// top page of the main stack instead.
				if (nav.ModalStack.Count > 0)
				{
					var top = nav.ModalStack.Last() as NavigationPage;
					if (top != null)
					{
						// The page on top of the modal's own stack picks the close behaviour.
						// Instructions pop one level, and results pages pop back to the modal's
						// root. Any other page, a test page without an alert, or a modal that is
						// not a NavigationPage closes the whole modal below.
						if (top.CurrentPage is DoTestPage)
						{
							var page = top.CurrentPage as DoTestPage;
							var viewModel = page.BindingContext as DoTestViewModel;
							// When no warning is wanted, control falls through to the
							// PopModalAsync below, which closes the whole modal.
							if (viewModel.AlertBeforeClose)
							{
								// The current interrupt-check setting is saved and switched off
								// while the dialog appears; each button and the delayed step below
								// put the saved value back.
								var userService = Mvx.Resolve<Renledor.Services.IUserService>();
								var shouldCheckForInterrupts = userService.ShouldCheckForInterrupts;
								userService.ShouldCheckForInterrupts = false;

								// The native dialog is built from the activity_message layout on
								// the Forms context, with its window background later made
								// transparent.
								Dialog dialog = new Dialog(Xamarin.Forms.Forms.Context);
								dialog.Window.RequestFeature(WindowFeatures.NoTitle);
								dialog.SetContentView(Resource.Layout.activity_message);

								var titleView = dialog.FindViewById(Resource.Id.msgTitle) as TextView;
								titleView.Text = ObsaVik.SimpleStrings.Warning;

								var messageView = dialog.FindViewById(Resource.Id.msgText) as TextView;
								messageView.Text = viewModel.AlertMessageBeforeClose;
								var btn = dialog.FindViewById(Resource.Id.actOneButton) as Android.Widget.Button;
								btn.Text = ObsaVik.SimpleStrings.MessageAlertDismissButtonText;
								// Confirm runs the view model's close command before reading
								// Locked. A locked test then closes the whole modal, while an
								// unlocked one pops only the test page from the modal's stack.
								btn.Click += async (object sender, EventArgs e) =>
								{
									dialog.Dismiss();
									userService.ShouldCheckForInterrupts = shouldCheckForInterrupts;
									await viewModel.AlertCloseCommand.ExecuteAsync(null);
									if (viewModel.Locked)
								    {
									    await nav.PopModalAsync();								
								    }
								    else
									{
										await top.PopAsync();
									}
								};

								var btnCancel = dialog.FindViewById(Resource.Id.actTwoButton) as Android.Widget.Button;
								btnCancel.Text = SimpleStrings.Cancel;
								// Cancel only dismisses and restores interrupt checks; the test
								// page stays and no navigation happens, and the candidate has not
								// quit, so a later interruption warns again.
								btnCancel.Click += (object sender, EventArgs e) =>
								{
									dialog.Dismiss();
									userService.ShouldCheckForInterrupts = shouldCheckForInterrupts;
									viewModel.DidQuit = false;
								};
								dialog.Window.SetBackgroundDrawable(new ColorDrawable(Android.Graphics.Color.Transparent));
								dialog.Show();
								// Interrupt checks are restored one second after showing the
								// dialog if the user has not answered yet, so they are off only
								// while the dialog opens.
								await System.Threading.Tasks.Task.Delay(1000);
								if (dialog.IsShowing)
									userService.ShouldCheckForInterrupts = shouldCheckForInterrupts;
								// Returning here skips the PopModalAsync below, so navigation
								// happens only if the confirm button is pressed.
								return;
							}
						}
						else if (top.CurrentPage is InstructionsPage)
						{
							await top.PopAsync();
							return;
						} else if (top.CurrentPage is FullResultsPage || top.CurrentPage is PracticeResultsPage || top.CurrentPage is PersonalityResultsPage)
						{
							await top.PopToRootAsync();
							return;
						}
					}

					await nav.PopModalAsync();								
				}
				else
				{
					await nav.PopAsync();
				}
			}

			// With no modals, pop-all returns to the root of the main stack; otherwise it removes
			// modals only and leaves the main stack as it was.
			if (hint is MvxPopAllPresentationHint)
			{
				if (nav.ModalStack.Count <= 0)
				{
					await nav.PopToRootAsync();
					return;
				}
				while (nav.ModalStack.Count > 0)
				{
					// The count is read again on each pass, so two open modals take two pops
					// without animation.
					await nav.PopModalAsync(false);
				}
			}
		}

        public override async void Show(MvxViewModelRequest request)
        {
            try
            {
                Mvx.Trace("Showing request: {0}", request.ViewModelType.Name);

                // When no page can be made for the view model, an error is logged and nothing is
                // shown or navigated.
                var page = MvxPresenterHelpers.CreatePage(request);
                if (page == null)
                {
                    Mvx.Error("Cannot create page {0}", request.ViewModelType.Name);
                    return;
                }

                // The view model is loaded and bound before any navigation, so every branch below
                // shows a page that already has its binding context.
                page.BindingContext = MvxPresenterHelpers.LoadViewModel(request);

                // If our navigation page is null then it's not set yet so we need to
                // set that first. If we try to set two things at one time, the page
                // will not be created/attached as expected.
                var nav = MvxFormsApp.MainPage?.Navigation;

                if (nav == null)
                {
                    // The first page shown becomes the root of a new NavigationPage, and the
                    // request's presentation values are not read on this path.
                    MvxFormsApp.MainPage = new NavigationPage(page);

                    CustomPlatformInitialization((NavigationPage) MvxFormsApp.MainPage);

                    return;
                }

                // This stays true for no mode, an unknown mode, or the no-modal fallbacks of the
                // test modes. In those cases the page is pushed onto the main stack at the end.
                var clearPrevious = true;

                if (request.PresentationValues != null && request.PresentationValues.ContainsKey("navigationMode"))
                {
                    var navigation = request.PresentationValues["navigationMode"];

                    Mvx.Trace("Presentation mode: {0}", navigation);

                    if (navigation != null)
                    {
                        switch (navigation)
                        {
                            case "popOnceAndPush":
                                // The old top is captured before the push and removed after it, so
                                // the stack keeps its length: [A,B] becomes [A,B,C], then [A,C].
                                var lastPage = nav.NavigationStack.Last();
                                await nav.PushAsync(page);
                                nav.RemovePage(lastPage);
                                clearPrevious = false;

                                break;
                            case "clearStack":

                                // Cannot clear the stack while we have a modal applied
                                // to the navigation stack, so we need to catch this case
                                // in Insights and see if it ever finds one
                                if (nav.ModalStack.Count > 0)
                                {
                                    try
                                    {
                                        throw new Exception("Can't clear stack on modal");
                                    }
                                    catch (Exception ex)
                                    {
                                        ex.Data["viewModelType"] = request.ViewModelType.Name;
                                        ex.Data["presentationParameters"] = request.PresentationValues;
                                        ex.Data["nav.modalStack"] = nav.ModalStack;
                                        Insights.Report(ex);
                                        
                                        await nav.PopModalAsync();
                                        await nav.PopToRootAsync();
                                    }
                                }
                                else
                                {
                                    await nav.PopToRootAsync(false);	
                                }
                                // Replacing MainPage discards the old stack; the next call reads
                                // its navigation from this new page.
                                MvxFormsApp.MainPage = new NavigationPage(page);
								clearPrevious = false;
                                break;

                            case "modal":
                                // The page gets its own NavigationPage, so later "testInternal"
                                // requests can push onto the modal's stack.
                                await nav.PushModalAsync(new NavigationPage(page));
                                clearPrevious = false;
                                break;
						
                            case "clearStackCloseModals":
                                // Only the topmost modal is closed before the main stack is
                                // rewound and the root replaced.
                                await nav.PopModalAsync();
                                await nav.PopToRootAsync();
                                MvxFormsApp.MainPage = new NavigationPage(page);
                                clearPrevious = false;
                                break;

                            case "replaceRoot":
                                MvxFormsApp.MainPage = new NavigationPage(page);
                                clearPrevious = false;
                                break;
						
						    case "testInternal":
                                if (nav.ModalStack.Count > 0)
                                {
                                    // The page is pushed inside the top modal's stack; with no
                                    // modal open, the final push on the main stack is used
                                    // instead.
                                    var modalNav = nav.ModalStack.Last().Navigation;
                                    await modalNav.PushAsync(page);
                                    clearPrevious = false;
                                }
							    break;

							case "testInternalModal":
								await nav.PushModalAsync(new NavigationPage(page));
								clearPrevious = false;
							    break;

                            // This performs the popOnceAndPush swap inside the top modal. With no
                            // modal open, it pops the main top without animation and leaves
                            // clearPrevious true, so [A,B] ends as [A,C].
                            case "testPopOnceAndPush":
                                if (nav.ModalStack.Count > 0)
                                {
                                    var modalNav = nav.ModalStack.Last().Navigation;
                                    var lastModalPage = modalNav.NavigationStack.Last();
                                    await modalNav.PushAsync(page);
                                    modalNav.RemovePage(lastModalPage);
                                    clearPrevious = false;
                                }
                                else
                                {
                                    await nav.PopAsync(false);
                                }
						break;

                        }
                    }
                }

                if (clearPrevious)
                {
                    await nav.PushAsync(page);
                }
            }
            catch (Exception e)
            {
                // Any failure in page creation or navigation is reported with the view model name
                // and presentation values, not rethrown.
                e.Data["viewModelType"] = request.ViewModelType.Name;
                e.Data["presentationParameters"] = request.PresentationValues;
                Insights.Report(e);
            }
        }
    }
}
