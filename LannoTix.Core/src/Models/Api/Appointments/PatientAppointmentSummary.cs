using System.Collections.Generic;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api.Appointments
{
    /// <summary>
    /// Serialized with one-letter JSON keys a to d, so renaming properties is fine but changing
    /// keys is not. Missing keys leave the numbers at 0 and Appointments null.
    /// </summary>
    public class PatientAppointmentSummary
    {
        /// <summary>
        /// Patient ID pour lequel les modifications sont demandées.
        /// </summary>
        [JsonProperty("a")]
        public int PatientId { get; set; }

        /// <summary>
        /// Référence aux informations du patient
        /// </summary>
        [JsonProperty("b")]
        public PatientSmsDTO? Patient { get; set; }

        /// <summary>
        /// Nombre de modifications/annulations !
        /// </summary>
        [JsonProperty("c")]
        public int ModificationsCount { get; set; }

        /// <summary>
        /// Vue résumée des RDV par patient
        /// </summary>
        [JsonProperty("d")]
        public IEnumerable<AppointmentSummary> Appointments { get; set; }

    }

}
