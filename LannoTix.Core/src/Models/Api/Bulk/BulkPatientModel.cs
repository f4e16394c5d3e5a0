/*
 * Groups physician identifiers, patients to create and their software source into one bulk
 * payload, under the JSON keys p, q and s, which do not follow the property names.
 */
using LannoTix.Core.Models.Bridge;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Api.Bulk
{
    public class BulkPatientModel
    {
        [JsonProperty(PropertyName = "p")]
        public IEnumerable<string> Physicians { get; set; }

        [JsonProperty(PropertyName = "q")]
        public IEnumerable<PatientAdminCreation> Patients { get; set; }

        [JsonProperty(PropertyName = "s")]
        public SoftwareSource Source { get; set; }
    }
}
