using System;
using Newtonsoft.Json;
using SQLite;
using LannoTix.Core.Models.Enums;

namespace LannoTix.Core.Models.Db
{
    /// <summary>
    /// Link row between an appointment and an asset, read from the appointment's JSON under the
    /// short keys below.
    /// </summary>
    public class AppointmentAssetRelation
    {
        /// <summary>
        /// Identifiant physique de la ligne d'une relation entre un Appointment, et un Asset.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }

        /// <summary>
        /// Date de la création de la relation AssetAppointment.
        /// </summary>
        [JsonProperty(PropertyName = "b")]
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Id de l'asset lié au rendez-vous
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public int AssetId { get; set; }

        /// <summary>
        /// Id du rendez-vous lié à l'asset.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        public int AppointmentId { get; set; }

        /// <summary>
        /// Color, display priority and the Asset object are for display only: neither stored nor
        /// serialized, so they must be filled in after loading.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public SlotColor Color
        {
            get; set;
        }

        [Ignore]
        [JsonIgnore]
        public int DisplayPriority { get; set; }

        [Ignore]
        [JsonIgnore]
        public Asset Asset { get; set; }
    }
}
