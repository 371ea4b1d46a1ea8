/*
 * Contract exposing a single command, ShowItemCommand, for showing items.
 */
using System.Windows.Input;

namespace DORTALIX.ViewModels
{
    public interface IShowableItemList<T>
    {
        ICommand ShowItemCommand { get; }
    }
}
