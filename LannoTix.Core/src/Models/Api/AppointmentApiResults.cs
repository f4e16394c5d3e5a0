/*
 * Pairs a list of appointments with a ShouldRetry flag; Json.NET writes them under the keys "a"
 * and "b".
 */
using System.Collections.Generic;
using LannoTix.Core.Models.Db;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class AppointmentApiResults
    {
        [JsonProperty(PropertyName = "a")]
        public List<Appointment> Appointments { get; set; }
        [JsonProperty(PropertyName = "b")]
        public bool ShouldRetry { get; set; }
    }
}
