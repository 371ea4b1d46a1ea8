using MvvmCross.Core.ViewModels;
using MvvmCross.Forms.Presenter.Core;
using Xamarin.Forms;

namespace AlvoNia.Helpers
{
    /// <summary>
    /// Builds the page for a request from SollaRix's view model to page table, as the presenter does.
    /// </summary>
    public class AppFormsPageLoader : IMvxFormsPageLoader
    {
        public Page LoadPage(MvxViewModelRequest request)
        {
            return SollaRix.MvxPresenterHelpers.CreatePage(request);
        }
    }
}
