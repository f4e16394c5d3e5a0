/*
 * Carries a device's push registration and reminder settings as JSON whose keys are the letters
 * "a" to "j", not the property names.
 */
using LannoTix.Core.Models.Enums;
using DeviceType = LannoTix.Core.Models.Enums.DeviceType;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api.Push
{
    /// <summary>
    /// Registers this device's push token along with reminder preferences and the trigger for
    /// office SMS.
    /// </summary>
    public class PushTokenModel
    {
        /// <summary>
        /// Renaming a property leaves the JSON unchanged, but changing a key letter changes what
        /// the receiving side must match.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public string Token { get; set; }
        [JsonProperty(PropertyName = "b")]
        public ApplicationType ApplicationType { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DeviceType DeviceType { get; set; }
        [JsonProperty(PropertyName = "d")]
        public PushNotificationType PushNotificationType { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string AppVersion { get; set; }
        [JsonProperty(PropertyName = "f")]
        public string DeviceModel { get; set; }
        [JsonProperty(PropertyName = "g")]
        public string OsVersion { get; set; }
        /// <summary>
        /// When "h" or "i" is missing from incoming JSON, the flag keeps its default of false.
        /// </summary>
        [JsonProperty(PropertyName = "h")]
        public bool SendSmsReminder { get; set; }
        [JsonProperty(PropertyName = "i")]
        public bool SendOfficeReminder { get; set; }
        /// <summary>
        /// Unless a converter applies, Newtonsoft writes this enum as its number.
        /// </summary>
        [JsonProperty(PropertyName = "j")]
        public MobileSmsTrigger Trigger { get; set; }
    }
}
