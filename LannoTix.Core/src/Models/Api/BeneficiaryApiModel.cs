/*
 * Carries a beneficiary: the patient id and record, a physician id, the NIR with its key, and the
 * birth rank, each under a short Json.NET key.
 */
using LannoTix.Core.Models.Db;
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Api
{
    public class BeneficiaryApiModel
    {
        [JsonProperty(PropertyName = "pid")]
        public int PatientId { get; set; }
        
        [JsonProperty(PropertyName = "pa")]
        public Patient Patient { get; set; }
        
        [JsonProperty(PropertyName = "phid")]
        public string PhysicianId { get; set; }
        
        [JsonProperty(PropertyName = "nir")]
        public string Nir { get; set; }
        
        [JsonProperty(PropertyName = "cnir")]
        public string CleNir { get; set; }
        
        [JsonProperty(PropertyName = "rn")]
        public int RangNaissance { get; set; }
    }
}
