/*
 * Wraps a single log payload string under the Json.NET key "a".
 */
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class LogModel
    {
        [JsonProperty(PropertyName = "a")]
        public string Payload { get; set; }
    }
}
