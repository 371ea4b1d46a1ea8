/*
 * Test progress stages with explicit values 0 to 3, ending at Locked.
 */
namespace ObsaVik
{
    public enum TestProgress
    {
        Start = 0,
        InProgress = 1,
        Completed = 2,
        Locked = 3
    }
}
