/*
 * Open-URL message from the web view, adding "url" and "protocol" fields to the command field it
 * inherits.
 */
using Newtonsoft.Json;

namespace SollaRix.Models
{
    public class JsBridgeOpenUrl : JsBridgeCommand
    {
        public JsBridgeOpenUrl()
        {
        }

        [JsonProperty(PropertyName = "url")]
        public string Url { get; set; }

        [JsonProperty(PropertyName = "protocol")]
        public string Protocol { get; set; }
    }
}
