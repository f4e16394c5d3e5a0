/*
 * Contact message data with sender and destination mail, phone, title and text, serialized by
 * Json.NET under one-letter keys; it carries no SQLite attributes.
 */
using System;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Db
{
    public class ContactMessage
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "b")]
        public DateTime CreationDate { get; set; }

        [JsonProperty(PropertyName = "c")]
        public string Name { get; set; }
        
        [JsonProperty(PropertyName = "d")]
        public string SenderMail { get; set; }

        [JsonProperty(PropertyName = "e")]
        public string DestinationMail { get; set; }

        [JsonProperty(PropertyName = "f")]
        public string Phone { get; set; }

        [JsonProperty(PropertyName = "g")]
        public string Title { get; set; }

        [JsonProperty(PropertyName = "h")]
        public string Text { get; set; }
        /// <summary>
        /// PhysicianId is a string, unlike the integer Id, so it is serialized as a JSON string.
        /// </summary>
        [JsonProperty(PropertyName = "i")]
        public string PhysicianId { get; set; }
    }
}
