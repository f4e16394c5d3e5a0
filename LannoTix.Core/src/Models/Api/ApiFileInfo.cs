/*
 * Carries a file identifier that Json.NET reads and writes under the key "a".
 */
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class ApiFileInfo
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
    }
}
