/*
 * Bundles an office's patients with the physician-patient relations in one response, under keys p
 * and r.
 */
using LannoTix.Core.Models.Db;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api.PatientModels
{
    public class OfficePatients
    {
        [JsonProperty(PropertyName = "r")]
        public List<PhysicianPatientRelation> PhysiciansInRelation { get; set; }

        [JsonProperty(PropertyName = "p")]
        public List<Patient> Patients { get; set; }
    }
}
