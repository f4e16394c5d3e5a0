/*
 * Gathers the options of a patient reminder request: an Id, several inclusion and display flags, a
 * destination mail address and a signature, each under a single-letter JSON key.
 */
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class PatientReminderModel
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public bool IncludeChildren { get; set; }
        [JsonProperty(PropertyName = "c")]
        public bool IncludeOfficeAppointments { get; set; }
        [JsonProperty(PropertyName = "d")]
        public bool SetAsCopy { get; set; }
        [JsonProperty(PropertyName = "e")]
        public bool IncludeAssets { get; set; }
        /// <summary>
        /// Plain string; no format check is made here.
        /// </summary>
        [JsonProperty(PropertyName = "f")]
        public string SendToMail { get; set; }
        [JsonProperty(PropertyName = "g")]
        public string MailSignature { get; set; }
        [JsonProperty(PropertyName = "h")]
        public bool ShowDuration { get; set; }
    }
}
