/*
 * A view model exposing one bindable string, Hello, which starts as a fixed greeting and raises a
 * change notification whenever it is set.
 */
using System.Net.Http;
using System.Linq.Expressions;

namespace ObsaVik.ViewModels
{
    public class FirstPageViewModel : DORTALIX.ViewModels.DortalixViewModel
    {
        private string _hello = "Hello MvvmCross";

        public FirstPageViewModel ()
        {
        }

        public string Hello
        {
            get { return _hello; }
            set { _hello = value; RaisePropertyChanged(() => Hello); }
        }
    }
}
