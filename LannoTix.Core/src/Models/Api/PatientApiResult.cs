/*
 * Returns a patient's Id from the API under the key a.
 */
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class PatientApiResult
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
    }
}
