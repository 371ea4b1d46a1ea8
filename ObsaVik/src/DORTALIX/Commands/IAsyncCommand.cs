/*
 * Declares the non-generic async command interface, fixed to object parameters.
 */
using System.Threading.Tasks;
using System.Windows.Input;

namespace DORTALIX.Commands
{
    public interface IAsyncCommand : IAsyncCommand<object>
    {
    }
}
