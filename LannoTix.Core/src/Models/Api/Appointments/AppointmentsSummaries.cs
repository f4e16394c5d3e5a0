/*
 * Pairs patient appointment summaries with a list of office physicians in one payload, each under
 * a single-letter JSON key.
 */
using LannoTix.Core.Models.Db;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Api.Appointments
{
    public class AppointmentsSummaries
    {
        [JsonProperty(PropertyName = "a")]
        public IEnumerable<PatientAppointmentSummary> Summaries { get; set; }

        [JsonProperty(PropertyName = "b")]
        public IEnumerable<OfficePhysician> Physicians { get; set; }
    }
}
