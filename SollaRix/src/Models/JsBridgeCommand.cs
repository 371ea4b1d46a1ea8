/*
 * Base JSON shape of a web view message; its "command" field selects the handler.
 */
using Newtonsoft.Json;

namespace SollaRix.Models
{
    public class JsBridgeCommand
    {
        public JsBridgeCommand()
        {
        }

        [JsonProperty(PropertyName = "command")]
        public string Command { get; set; }
    }
}
