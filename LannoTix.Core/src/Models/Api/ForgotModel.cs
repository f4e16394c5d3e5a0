/*
 * Carries the content of a forgot request and a flag telling whether it concerns the password.
 */
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class ForgotModel
    {
        [JsonProperty(PropertyName="a")]
        public string Content { get; set; }
        [JsonProperty(PropertyName = "b")]
        public bool IsPassword { get; set; }
    }
}
