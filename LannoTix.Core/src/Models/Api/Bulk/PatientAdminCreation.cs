/*
 * Wraps a Patient with a motive, a creation date and a local modification time for bulk patient
 * creation.
 */
using LannoTix.Core.Models.Db;
using Newtonsoft.Json;
using System;

namespace LannoTix.Core.Models.Api.Bulk
{
    public class PatientAdminCreation
    {
        /// <summary>
        /// Starts with an empty Patient, so Patient is not null after parameterless construction.
        /// </summary>
        public PatientAdminCreation()
        {
            Patient = new Patient();
        }

        /// <summary>
        /// Copies Motive and LocalModificationDateTime from the patient, which must be non-null;
        /// CreationDate is not set here and stays at DateTime.MinValue.
        /// </summary>
        public PatientAdminCreation(Patient patient)
        {
            Patient = patient;
            Motive = patient.Motive;
            LocalModificationDateTime = patient.LocalModificationDateTime;
        }

        [JsonProperty(PropertyName = "p")]
        public Patient Patient { get; set; }

        [JsonProperty(PropertyName = "mo")]
        public string Motive { get; set; }

        [JsonProperty(PropertyName = "cr")]
        public DateTime CreationDate { get; set; }

        [JsonProperty(PropertyName = "llmd")]
        public DateTime? LocalModificationDateTime { get; set; }
    }
}
