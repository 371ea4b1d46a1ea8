#if DEBUG
#endif

namespace Renledor.Services
{
    public static class AnalyticsPageExtensions
    {
        #region Public Static Methods

        public static string ToPageTitle(this AnalyticsPage page)
        {
            return page.ToString();
        }

        #endregion
    }
}
