/*
 * A single read-only flag saying whether to pop to the root view.
 */
namespace ObsaVik.ViewModels
{
    public interface INavigationConfiguration
    {
        bool PopToRootView { get; }
    }
}
