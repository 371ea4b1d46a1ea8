/*
 * Extends the titled list contract with a settable search term of type T.
 */
namespace DORTALIX.ViewModels
{
    public interface ISearchListWithTitleViewModel<T> : IListWithTitleViewModel<T>
    {
        T SearchTerm { get; set; }
    }
}
