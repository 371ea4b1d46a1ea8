using System.Threading.Tasks;
using System.Windows.Input;

namespace DORTALIX.Commands
{
    /// <summary>
    /// Async command contract. Callers await ExecuteAsync, while Command exposes an ICommand for
    /// bindings.
    /// </summary>
    public interface IAsyncCommand<in T> : IRaiseCanExecuteChanged
    {
        /// <summary>
        /// Executes the command asyncronously.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns></returns>
        Task ExecuteAsync(T obj);

        /// <summary>
        /// Defines the method that determines whether the command can execute in its current state.
        /// </summary>
        /// <param name="obj">Data used by the command.  If the command does not require data to be passed, this
        /// object can be set to null.</param>
        /// <returns>
        /// true if this command can be executed; otherwise, false.
        /// </returns>
        bool CanExecute(object obj);

        /// <summary>
        /// ICommand view of this command, for use in UI bindings.
        /// </summary>
        ICommand Command { get; }
    }
}
