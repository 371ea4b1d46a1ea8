/*
 * Mutable pair of Max and Current counts, both zero by default.
 */
namespace ObsaVik
{
    public struct Progress
    {
        public int Max;
        public int Current;
    }
}
