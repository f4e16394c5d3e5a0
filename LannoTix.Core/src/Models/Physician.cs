/*
 * Describes a physician for JSON exchange through Newtonsoft.Json. Each property is written under
 * a short key, and ToString shows the name as last name then first name.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace LannoTix.Core.Models
{
    public class Physician
    {
        /// <summary>
        /// A new instance starts with an empty phone list. Deserialization may still replace it
        /// with whatever the JSON holds.
        /// </summary>
        public Physician()
        {
            PhoneNumbers = new List<PhoneNumber>();
        }
        /// <summary>
        /// The keys in PropertyName are the wire format. Changing one breaks reading data written
        /// with the old key, while renaming the C# property does not.
        /// </summary>
        [JsonProperty(PropertyName = "aid")]
        public string ApplicationUserId { get; set; }
        [JsonProperty(PropertyName = "pn")]
        public List<PhoneNumber> PhoneNumbers { get; set; }

        [JsonProperty(PropertyName = "n")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "f")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "ad")]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "z")]
        public int? Zipcode { get; set; }

        [JsonProperty(PropertyName = "c")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "co")]
        public string Country { get; set; }

        [JsonProperty(PropertyName = "ade")]
        public int? Adeli { get; set; }
        [JsonProperty(PropertyName = "on")]
        public int? OrderNumber { get; set; } 
        /// <summary>
        /// The private setter can still be filled during deserialization because the property
        /// carries JsonProperty.
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public Guid Guid { get; private set; }
        [JsonProperty(PropertyName = "gk")]
        public int GuidKey { get; set; }

        [JsonProperty(PropertyName = "col")]
        public SlotColor PhysicianColor { get; set; }

        public override string ToString()
        {
            // Null names become empty text, so a missing first name leaves a trailing space.
            return $"{LastName} {FirstName}";
        }
    }
}
