/*
 * Read-only configuration: an endpoint file name and an email-links flag.
 */
namespace Renledor.Services
{
    public interface IConfigurationService
    {
        string EndpointFileName { get; }
        bool UseEmailLinks { get; }
    }
}
