/*
 * Holds a settable object as the current UI context, with its type left open.
 */
namespace ObsaVik.Helpers
{
    public interface IUiContext
    {
        object CurrentContext { get; set; }
    }
}
