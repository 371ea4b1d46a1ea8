/*
 * Android configuration service built on CoreConfigurationService. It turns email links off for
 * every caller and exposes the inherited EndpointFileName through an explicit
 * IConfigurationService implementation.
 */
using Renledor.Services;

[assembly: Xamarin.Forms.Dependency(typeof(ConfigurationService))]
namespace Renledor.Services
{
    public class ConfigurationService : CoreConfigurationService, IConfigurationService
    {
        public ConfigurationService() { }

        public override bool UseEmailLinks {
            get
            {
                return false;
            }
        }

        string IConfigurationService.EndpointFileName
        {
            get
            {
                return EndpointFileName;
            }
        }
    }
}
