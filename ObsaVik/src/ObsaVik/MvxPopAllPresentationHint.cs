/*
 * MvvmCross presentation hint that carries the view model to close, set once at construction.
 */
using MvvmCross.Core.ViewModels;

namespace ObsaVik
{
    public class MvxPopAllPresentationHint : MvxPresentationHint
    {
        public MvxPopAllPresentationHint(IMvxViewModel modelToClose)
        {
            ViewModelToClose = modelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; private set; }
    }
}
