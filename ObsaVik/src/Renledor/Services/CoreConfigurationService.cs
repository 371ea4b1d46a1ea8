/*
 * Abstract configuration base: every subclass shares a fixed endpoint file name, and each subclass
 * supplies the email-links flag.
 */
namespace Renledor.Services
{
    public abstract class CoreConfigurationService
    {
        public string EndpointFileName
        {
            get
            {
                return "Endpoint-Production";
            }
        }
     
        public abstract bool UseEmailLinks { get; }
    }
}
