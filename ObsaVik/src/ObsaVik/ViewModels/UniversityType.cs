/*
 * Distinguishes UK universities (0) from international ones (1).
 */
namespace ObsaVik.ViewModels
{
    public enum UniversityType
    {
        UK,
        International
    }
}
