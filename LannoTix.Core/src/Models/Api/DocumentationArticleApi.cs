/*
 * Describes one documentation article under one-letter Json.NET keys: a title, a short
 * description, a URL, an optional section id, a duration and a sort order.
 */
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class DocumentationArticleApi
    {
        [JsonProperty(PropertyName = "a")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string ShortDescription { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string Url { get; set; }
        [JsonProperty(PropertyName = "d")]
        public int? SectionId { get; set; }
        [JsonProperty(PropertyName = "e")]
        public int Duration { get; set; }
        [JsonProperty(PropertyName = "f")]
        public int Order { get; set; }
    }
}
