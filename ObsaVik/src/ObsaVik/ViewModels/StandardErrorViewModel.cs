/*
 * Two obsolete types: a details holder whose two strings can be set only within the assembly, and
 * an error-alert view model that exposes them read-only after Init stores the holder.
 */
using MvvmCross.Core.ViewModels;

namespace ObsaVik.ViewModels
{
    [System.Obsolete]
    public class StandardErrorViewModelDetails 
    {
        public StandardErrorViewModelDetails () {

        }

        public string ErrorMessage { get; internal set; }
        public string DefaultErrorMessageKey { get; internal set; }
    }

    [System.Obsolete]
    public class StandardErrorViewModel : MvxViewModel, IErrorAlert
    {
        #region Constructors
        public StandardErrorViewModel ()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Init must run first, since _details is assigned only there and these getters read
        /// through it.
        /// </summary>
        public string ErrorMessage
        {
            get {
                return _details.ErrorMessage;
            }
        }

        public string DefaultErrorMessageKey
        {
            get {
                return _details.DefaultErrorMessageKey;
            }
        }
        #endregion
        #region Commands
        /// <summary>
        /// Gives no command unless a subclass overrides it.
        /// </summary>
        public virtual System.Windows.Input.ICommand DismissAction () { 
            return null;
        } 
        #endregion

        #region Members
        private StandardErrorViewModelDetails _details;

        public void Init (StandardErrorViewModelDetails details)
        {
            _details = details;
        }
        #endregion
    }
}
