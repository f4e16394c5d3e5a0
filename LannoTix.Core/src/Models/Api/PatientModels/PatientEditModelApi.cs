/*
 * Packages a patient, a physician-patient relation and icon choices for editing. When the relation
 * is assigned, its hour and minute fields become "H:mm" start and end strings.
 */
using LannoTix.Core.Models.Db;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api.PatientModels
{
    public class PatientEditModelApi
    {
        public PatientEditModelApi(Patient patient, PhysicianPatientRelation physicianPatientRelation, int[] icons)
        {
            Patient = patient;
            PhysicianPatientRelation = physicianPatientRelation;
            Icons = icons;
        }

        [JsonProperty(PropertyName = "p")]
        public Patient Patient
        {
            get;
            set;
        }

        [JsonProperty(PropertyName = "m")]
        public string Mail { get; set; }

        private PhysicianPatientRelation _physicianPatientRelation;

        [JsonProperty(PropertyName = "r")]
        public PhysicianPatientRelation PhysicianPatientRelation
        {
            get => _physicianPatientRelation;
            // Expects a non-null relation. Each hour must be 1 to 23 and each minute 0 to 59,
            // otherwise the defaults 8:00 and 17:00 are used, so hour 0 also falls back. Example:
            // StartHour 9 and StartMinute 5 give "9:05".
            set
            {
                _physicianPatientRelation = value;
                if (value.StartHour > 0 && value.StartHour <= 23 && value.StartMinute >= 0 && value.StartMinute <= 59)
                {
                    StartHour = $"{value.StartHour}:{value.StartMinute:00}";
                }
                else
                {
                    StartHour = "8:00";
                }

                if (value.EndHour > 0 && value.EndHour <= 23 && value.EndMinute >= 0 && value.EndMinute <= 59)
                {
                    EndHour = $"{value.EndHour}:{value.EndMinute:00}";
                }
                else
                {
                    EndHour = "17:00";
                }
            }
        }

        [JsonProperty(PropertyName = "u")]
        public string UserName { get; set; }

        /// <summary>
        /// Also settable directly, so it matches the relation only as of the last assignment of
        /// PhysicianPatientRelation.
        /// </summary>
        [JsonProperty(PropertyName = "s")]
        public string StartHour { get; set; }

        [JsonProperty(PropertyName = "e")]
        public string EndHour { get; set; }

        [JsonProperty(PropertyName = "h")]
        public int[] Icons { get; set; }
    }
}
