// Stands in for MvvmCross.Core.Views and MvvmCross.Forms.Presenter.Core (4.x): the view dispatcher that hands
// requests and presentation hints to the registered presenter on the main thread, and the Forms presenter base.
using MvvmCross.Core;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace MvvmCross.Core.Views
{
    public interface IMvxViewDispatcher
    {
        bool ShowViewModel(MvxViewModelRequest request);

        bool ChangePresentation(MvxPresentationHint hint);
    }

    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);

        void ChangePresentation(MvxPresentationHint hint);
    }

    /// <summary>Forwards to the IMvxViewPresenter registered at the time of the call.</summary>
    public class MvxViewDispatcher : IMvxViewDispatcher
    {
        public bool ShowViewModel(MvxViewModelRequest request)
        {
            MvxMainThread.Run(() => Mvx.Resolve<IMvxViewPresenter>().Show(request));
            return true;
        }

        public bool ChangePresentation(MvxPresentationHint hint)
        {
            MvxMainThread.Run(() => Mvx.Resolve<IMvxViewPresenter>().ChangePresentation(hint));
            return true;
        }
    }
}

namespace MvvmCross.Forms.Presenter.Core
{
    /// <summary>Registered by the app; no member is called.</summary>
    public interface IMvxFormsPageLoader
    {
    }

    public class MvxFormsApp : Application
    {
    }

    public abstract class MvxFormsPagePresenter : IMvxViewPresenter
    {
        protected MvxFormsPagePresenter()
        {
        }

        protected MvxFormsPagePresenter(MvxFormsApp mvxFormsApp)
        {
            MvxFormsApp = mvxFormsApp;
        }

        public MvxFormsApp MvxFormsApp { get; set; }

        public abstract void Show(MvxViewModelRequest request);

        public virtual void ChangePresentation(MvxPresentationHint hint)
        {
            if (HandlePresentationChange(hint))
                return;
            if (hint is MvxClosePresentationHint)
                MvxFormsApp.MainPage.Navigation.PopAsync();
        }

        /// <summary>True when a hint handler handled the hint; the app adds none.</summary>
        protected bool HandlePresentationChange(MvxPresentationHint hint) => false;

        protected virtual void CustomPlatformInitialization(NavigationPage mainPage)
        {
        }
    }
}
