/*
 * Provides the application's version as a read-only string.
 */
namespace SollaRix.Services
{
    public interface IAppVersionService
    {
        string ApplicationVersion { get; }
    }
}
