/*
 * Carries a prescription, its prescriber details and identifier, a new-prescriber flag, an
 * optional appointment Id and a version for the API.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.ViewModels.Prescriptions;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class PrescriptionModel
    {
        /// <summary>
        /// Lets Json.NET build an empty instance when deserializing.
        /// </summary>
        public PrescriptionModel()
        {

        }

        /// <summary>
        /// Converts the view model's prescription and, only when it is present, its prescriber;
        /// AppointmentId and PrescriptionVersion are left unset. model.Prescription must be
        /// non-null.
        /// </summary>
        public PrescriptionModel(PrescriptionsSelectorViewModel model)
        {
            IsNewPrescriber = model.IsNewPrescriber;
            PrescriberId = model.PrescriberId;
            Prescription = model.Prescription.ToPrescription();
            Prescriber = model.Prescriber?.ToPrescriber();
        }

        [JsonProperty(PropertyName = "a")]
        public Prescription Prescription { get; set; }
        [JsonProperty(PropertyName = "b")]
        public bool IsNewPrescriber { get; set; }
        [JsonProperty(PropertyName = "c")]
        public Prescriber Prescriber { get; set; }
        [JsonProperty(PropertyName = "d")]
        public int PrescriberId { get; set; }
        [JsonProperty(PropertyName = "e")]
        public int? AppointmentId { get; set; }
        [JsonProperty(PropertyName = "f")]
        public PrescriptionVersion PrescriptionVersion { get; set; }
    }
}
