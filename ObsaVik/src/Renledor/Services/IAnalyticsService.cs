/*
 * Analytics contract that tracks pages from a two-value enum, Welcome and Tests.
 */
namespace Renledor.Services
{
    public enum AnalyticsPage
    {
        Welcome,
        Tests,
    }

    public interface IAnalyticsService
    {
        void TrackPage(AnalyticsPage page);
    }
}
