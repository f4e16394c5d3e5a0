/*
 * Carries two file counters and a software source in one JSON payload, each under a single-letter
 * key rather than its property name.
 */
using LannoTix.Core.Models.Bridge;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api.Bridge
{
    public class DataFileModel
    {
        [JsonProperty(PropertyName = "a")]
        public int TotalFiles { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int CurrentFile { get; set; }

        [JsonProperty(PropertyName = "c")]
        public SoftwareSource SoftwareSource { get; set; }
    }
}
