/*
 * Describes an application version for Json.NET: a version name, a numeric version code, a release
 * date and an optional release note, each under a one-letter key.
 */
using System;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class ApplicationVersion
    {
        [JsonProperty(PropertyName = "a")]
        public string VersionName { get; set; }
        [JsonProperty(PropertyName = "b")]
        public int VersionCode { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime ReleaseDate { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string? ReleaseNote { get; set; }
    }
}
