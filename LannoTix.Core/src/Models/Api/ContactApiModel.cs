/*
 * Describes a contact message as a Json.NET payload: the application, platform and version it
 * comes from, its type and origin, a title and text, and the sender's email and user name. Each is
 * written under a one-letter key.
 */
using System;
using Newtonsoft.Json;
using LannoTix.Core.Models.Db;

namespace LannoTix.Core.Models.Api
{
    public class ContactApiModel
    {
        [JsonProperty(PropertyName = "a")]
        public string Application { get; set; }
        [JsonProperty(PropertyName = "t")]
        public string Title { get; set; }
        [JsonProperty(PropertyName = "c")]
        public ContactType Type { get; set; }
        [JsonProperty(PropertyName = "o")]
        public ContactOrigin Origin { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "d")]
        public string Text { get; set; }
        [JsonProperty(PropertyName = "u")]
        public string Username { get; set; }
        [JsonProperty(PropertyName = "p")]
        public string Platform { get; set; }
        [JsonProperty(PropertyName = "v")]
        public string Version { get; set; }
    }
}
