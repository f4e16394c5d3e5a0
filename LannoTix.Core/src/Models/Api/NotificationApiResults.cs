using System.Collections.Generic;
using LannoTix.Core.Models.Db;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class NotificationApiResults
    {
        /// <summary>
        /// May be null; ShouldRetry signals whether the caller should request again.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public List<NotificationModel>? Notifications { get; set; }
        [JsonProperty(PropertyName = "b")]
        public bool ShouldRetry { get; set; }
    }
}
