/*
 * One server diagnose entry, read from the $severity and $message JSON keys.
 */
using Newtonsoft.Json;

namespace NordeVan.Tools
{
    public class Diagnose
    {
        [JsonProperty("$severity")]
        public string severity { get; set; }

        [JsonProperty("$message")]
        public string message { get; set; }
    }
}
