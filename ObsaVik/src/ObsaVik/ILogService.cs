/*
 * Logging contract with error, warning and info levels, each taking a message string.
 */
namespace ObsaVik
{
    public interface ILogService
    {
        void Error(string msg);
        void Warning(string msg);
        void Info(string msg);
    }
}
