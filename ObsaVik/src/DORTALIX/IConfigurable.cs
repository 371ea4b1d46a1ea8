/*
 * Contract with a single Configure method taking an item of type T.
 */
namespace DORTALIX
{
    public interface IConfigurable<T>
    {
        void Configure(T item);
    }
}
