/*
 * Reads a server error body and returns the message of its first "$diagnoses" entry, or the body
 * unchanged.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace NordeVan.Tools
{
    public class ServerDiagnoseError
    {
        public static string getMessage(string message)
        {
            // The body is parsed as JSON only when "$diagnoses" appears after its first character;
            // otherwise it is returned as it is.
            if (!string.IsNullOrEmpty(message) && message.IndexOf("$diagnoses") > 0)
            {
                ServerDiagnoseError diagError = JsonConvert.DeserializeObject<ServerDiagnoseError>(message);
                message = diagError.diagnoses[0].message;
            }
            return message;
        }

        [JsonProperty("$diagnoses")]
        public List<Diagnose> diagnoses { get; set; }
    }
}
