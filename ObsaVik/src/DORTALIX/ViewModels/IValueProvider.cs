/*
 * Asynchronously produces a TResult value from a TPresenter argument.
 */
using System.Threading.Tasks;

namespace DORTALIX.ViewModels
{
    public interface IValueProvider<TResult, TPresenter>
    {
        Task<TResult> GetValueAsync(TPresenter presenter);
    }
}
