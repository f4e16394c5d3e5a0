using System.Collections.Generic;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    // Need create model specific for API
    // Can't send any sql attribute or property like ignore
    public class DocumentationTitleApi : INode
    {
        /// <summary>
        /// Plain model with no SQL attributes, so only wire data is serialized.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "c")]
        public int Order { get; set; }
        [JsonProperty(PropertyName = "d")]
        public int? ParentId { get; set; }
        /// <summary>
        /// Level is overwritten by FlatenTree from the node's depth.
        /// </summary>
        [JsonProperty(PropertyName = "e")]
        public int Level { get; set; }
        [JsonProperty(PropertyName = "f")]
        public List<DocumentationArticleApi> Articles { get; set; }
    }
}
