/*
 * Carries the physicians of an office, their office relations, all offices, the identifier of the
 * current physician, and session limits: a disconnect flag, a logout date and a limitation window.
 * GetCurrent resolves Current against Physicians by Id. OfficePhysician compares and hashes by Id
 * alone, so collections, Distinct and dictionary lookups treat two instances with the same Id as
 * one physician, whatever their other fields hold.
 */
using LannoTix.Core.Models.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class OfficePhysicians
    {
        /// <summary>
        /// Holds an OfficePhysician Id, not an object; GetCurrent looks it up.
        /// </summary>
        [JsonProperty(PropertyName = "a")]
        public string Current { get; set; }

        [JsonProperty(PropertyName = "b")]
        public List<OfficePhysician> Physicians { get; set; }

        [JsonProperty(PropertyName = "c")]
        public List<OfficeRelationApi> PhysicianOfficeRelations { get; set; }

        [JsonProperty(PropertyName = "d")]
        public List<OfficeApi> AllOffices { get; set; }

        [JsonProperty(PropertyName = "e")]
        public bool ShouldDisconnect { get; set; }

        [JsonProperty(PropertyName = "f")]
        public DateTime? LogoutDate { get; set; }

        [JsonProperty(PropertyName = "g")]
        public DateTime? LimitationStart { get; set; }

        [JsonProperty(PropertyName = "h")]
        public DateTime? LimitationEnd { get; set; }

        public OfficePhysician GetCurrent()
        {
            // Returns null when Physicians is null or no physician's Id equals Current, so callers
            // must handle a missing current physician.
            return Physicians?.FirstOrDefault(x => x.Id == Current);
        }
    }

    public class OfficePhysician
    {
        [JsonProperty(PropertyName = "a")]
        public string Id { get; set; }
        [JsonProperty(PropertyName = "b")]
        public string Name { get; set; }
        [JsonProperty(PropertyName = "c")]
        public DateTime ExpirationDate { get; set; }
        [JsonProperty(PropertyName = "d")]
        public AgendaColor AgendaColor { get; set; }
        [JsonProperty(PropertyName = "e")]
        public string Address { get; set; }
        [JsonProperty(PropertyName = "f")]
        public int? Zipcode { get; set; }
        [JsonProperty(PropertyName = "g")]
        public string City { get; set; }
        [JsonProperty(PropertyName = "h")]
        public CountryEnum CountryEnum { get; set; }
        [JsonProperty(PropertyName = "i")]
        public string LastName { get; set; }
        [JsonProperty(PropertyName = "j")]
        public string FirstName { get; set; }
        [JsonProperty(PropertyName = "k")]
        public DateTime? MemberInOfficeSince { get; set; }
        [JsonProperty(PropertyName = "l")]
        public int DisplayOrder { get; set; }
        [JsonProperty(PropertyName = "m")]
        public bool HasAccessToPrivateAppointment { get; set; }
        [JsonProperty(PropertyName = "n")]
        public bool HasReaderAccess { get; set; }
        [JsonProperty(PropertyName = "o")]
        public SlotColor PhysicianColor { get; set; }
        [JsonProperty(PropertyName = "p")]
        public string SeoName { get; set; }

        #region Equality

        /// <summary>
        /// Equal only to another object of exactly the same runtime type with the same Id; a
        /// subclass instance never equals an OfficePhysician.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            if (obj.GetType() != GetType())
            {
                return false;
            }

            return Equals((OfficePhysician)obj);
        }

        /// <summary>
        /// Compares Ids with ordinal string equality, so Ids that differ only in casing count as
        /// different physicians.
        /// </summary>
        protected bool Equals(OfficePhysician other)
        {
            return Id == other.Id;
        }

        public override int GetHashCode()
        {
            // Hashes Id alone to stay consistent with Equals; a null Id gives 0, and two
            // physicians with null Ids compare equal.
            return Id?.GetHashCode() ?? 0;
        }

        #endregion
    }
}
