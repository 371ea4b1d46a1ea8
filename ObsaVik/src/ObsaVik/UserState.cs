/*
 * User account states, with Downloaded first at zero and LockedOut last.
 */
namespace ObsaVik
{
    public enum UserState
    {
        Downloaded,
        Guest,
        Registering,
        Activated,
        LockedOut,
    }
}
