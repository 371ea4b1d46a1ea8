/*
 * Marks a view model that exposes a BottomBarViewModel instance.
 */
namespace ObsaVik.ViewModels
{
    public interface IHasBottomBarViewModel
    {
        BottomBarViewModel BottomBarViewModel { get; }
    }
}
