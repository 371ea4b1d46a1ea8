using System.Threading.Tasks;
using System.Windows.Input;

namespace DORTALIX.Commands
{
    public interface IAsyncCommand : IAsyncCommand<object>
    {
    }

    /// <summary>
    /// Contravariant in T, so a command over object can be used where one over a narrower type is
    /// expected.
    /// </summary>
    public interface IAsyncCommand<in T>
    {
        Task ExecuteAsync(T obj);
        void RaiseCanExecuteChanged();
        ICommand Command { get; }
    }
}
