/*
 * Navigate message from the web view: "page" holds the key that Navigate switches on, and
 * "parameter" is also read from the JSON.
 */
using Newtonsoft.Json;

namespace SollaRix.Models
{
    public class JsBridgeNavigate : JsBridgeCommand
    {
        public JsBridgeNavigate()
        {
        }

        [JsonProperty(PropertyName = "page")]
        public string Page { get; set; }

        [JsonProperty(PropertyName = "parameter")]
        public string Parameter {get; set;}
    }
}
