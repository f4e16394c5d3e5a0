using LannoTix.Core.Models.Enums;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    /// <summary>
    /// Request for office SMS reminders: what triggers them and whether appointments still to be
    /// confirmed are included.
    /// </summary>
    public class SmsOfficeModel
    {
        [JsonProperty(PropertyName = "t")]
        public MobileSmsTrigger Trigger { get; set; }
        [JsonProperty(PropertyName = "i")]
        public bool IncludeToBeConfirmed { get; set; }
    }
}
