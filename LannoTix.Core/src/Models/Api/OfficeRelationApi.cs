/*
 * Links a physician to an office, with an optional parent office, a flag for having left, and
 * weekday filters.
 */
using LannoTix.Core.Models.Db;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class OfficeRelationApi
    {
        [JsonProperty(PropertyName = "a")]
        public string PhysicianId { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int OfficeId { get; set; }
        /// <summary>
        /// Nullable, unlike OfficeId, which always carries a value.
        /// </summary>
        [JsonProperty(PropertyName = "c")]
        public int? ParentOfficeId { get; set; }
        [JsonProperty(PropertyName = "d")]
        public bool HasLeft { get; set; }
        [JsonProperty(PropertyName = "e")]
        public List<WeekDayFilter> Filters { get; set; }
    }
}
