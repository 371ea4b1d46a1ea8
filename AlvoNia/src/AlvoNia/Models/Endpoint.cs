/*
 * Holds an endpoint's scheme, host and port, each kept as a string.
 */
namespace AlvoNia.Models
{
    public class Endpoint
    {
        public string Scheme { get; set; }
        public string Host { get; set; }
        public string Port { get; set; }
    }
}
