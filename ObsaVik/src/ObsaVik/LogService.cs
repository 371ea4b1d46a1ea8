/*
 * Resolves an ILogService from the Mvx container on first access and caches it in a static field
 * for later calls.
 */
using MvvmCross.Platform;

namespace ObsaVik
{
    public class LogService
    {
        private static ILogService s_sharedLogService;

        public static ILogService SharedLogService
        {
            get 
            {
                if (s_sharedLogService == null) s_sharedLogService = Mvx.Resolve<ILogService>();
                return s_sharedLogService;
            }
        }
    }
}
