/*
 * Carries an appointment's id, start time and physician id, serialized to JSON under short keys
 * set by JsonProperty.
 */
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api.Appointments
{
    public class AppointmentSummary : Interfaces.IAppointmentSummary
    {
         [JsonProperty(PropertyName = "a")]
         public int Id { get; set; }

        [JsonProperty(PropertyName = "b")]
        public System.DateTime StartDateTime { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string PhysicianId { get; set; }
    }
}
