/*
 * Two view transition directions, with right-to-left as the default zero value.
 */
namespace ObsaVik.ViewModels
{
    public enum ViewTransitionDirection
    {
        RightToLeft,
        LeftToRight
    }
}
