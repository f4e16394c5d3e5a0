/*
 * Transfers a note with its physician, optional patient, dates, color, visibility flags and icon
 * choices, and inherits the deletion and modification fields of ModelBaseApi.
 */
using LannoTix.Core.Interfaces.Api;
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using System;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class NoteApi : ModelBaseApi, INote
    {
        /// <summary>
        /// Uses key i, which is distinct from the base class's id key for IsDeleted; Json.NET
        /// throws when two members share a key.
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "paid")]
        public int? PatientId { get; set; }
        [JsonProperty(PropertyName = "t")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "m")]
        public string Message { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime CreationDate { get; set; }
        [JsonProperty(PropertyName = "d")]
        public DateTime Date { get; set; }
        /// <summary>
        /// Nullable, so a note without a color serializes as null rather than as the enum's zero
        /// value.
        /// </summary>
        [JsonProperty(PropertyName = "u")]
        public SlotColor? Color { get; set; }
        [JsonProperty(PropertyName = "iva")]
        public bool IsVisibleInAgenda { get; set; }
        [JsonProperty(PropertyName = "ivh")]
        public bool IsVisibleInHome { get; set; }
        [JsonProperty(PropertyName = "sc")]
        public int? SelectedColor { get; set; }
        [JsonProperty(PropertyName = "ic")]
        public int Icons { get; set; }
        [JsonProperty(PropertyName = "sic")]
        public int[] SelectedIcons { get; set; }
    }
}
