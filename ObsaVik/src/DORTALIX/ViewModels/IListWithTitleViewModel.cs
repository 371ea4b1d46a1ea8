/*
 * Read-only view model shape: a title string and a read-only list of T.
 */
using System.Collections.Generic;

namespace DORTALIX.ViewModels
{
    public interface IListWithTitleViewModel<T>
    {
        string Title { get; }

        IReadOnlyList<T> Items { get; }
    }
}
