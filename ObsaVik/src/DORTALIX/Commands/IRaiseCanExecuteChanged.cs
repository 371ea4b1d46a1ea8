using System;

namespace DORTALIX.Commands
{
    /// <summary>
    /// Lets view models force bound controls to re-query CanExecute.
    /// </summary>
    public interface IRaiseCanExecuteChanged
    {
        event EventHandler CanExecuteChanged;

        /// <summary>
        /// Raises the can execute changed.
        /// </summary>
        void RaiseCanExecuteChanged();
    }
}
