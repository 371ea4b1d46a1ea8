namespace Renledor.Services
{
    public enum AnalyticsPage
    {
        Welcome,
        Tests,
        HexagonsPage = Tests,
    }

    public interface IAnalyticsService
    {
        void TrackPage(AnalyticsPage page);
    }
}
