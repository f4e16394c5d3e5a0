/*
 * Describes an office with its address, phone numbers, type and an optional parent office, each
 * property keyed by one letter in JSON.
 */
using LannoTix.Core.Models.Db;
using LannoTix.Core.Models.Enums;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class OfficeApi
    {
        [JsonProperty(PropertyName = "a")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "c")]
        public string Address { get; set; }
        /// <summary>
        /// Nullable, so an office without a zip code stays distinct from a zero code.
        /// </summary>
        [JsonProperty(PropertyName = "d")]
        public int? Zipcode { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string City { get; set; }
        [JsonProperty(PropertyName = "f")]
        public CountryEnum CountryEnum { get; set; }
        /// <summary>
        /// Left null unless set or supplied in the JSON; nothing here creates the list.
        /// </summary>
        [JsonProperty(PropertyName = "g")]
        public List<PhoneNumber> PhoneNumbers { get; set; }
        [JsonProperty(PropertyName = "h")]
        public OfficeType OfficeType { get; set; }
        [JsonProperty(PropertyName = "i")]
        public int? ParentId { get; set; }
    }
}
