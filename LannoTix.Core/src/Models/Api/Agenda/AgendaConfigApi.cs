/*
 * Carries one agenda configuration as a JSON payload: each property is read from and written to a
 * one-letter key, a to d.
 */
using Newtonsoft.Json;
using SkiaSharp;

namespace LannoTix.Core.Models.Api.Agenda
{
    public class AgendaConfigApi
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime? LastSet { get; set; }
        [JsonProperty(PropertyName = "d")]
        public bool IsFavorite { get; set; }
    }
}
