/*
 * Pairs a local physician with an office physician plus a replacing flag, serialized under keys a
 * to c; LocalPhysicians is left out of the JSON.
 */
using LannoTix.Core.Models.Api;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Sync;

public class PhysicianMapping 
{
    [JsonProperty(PropertyName = "a")]
    public LocalPhysician LocalPhysician { get; set; }

    [JsonProperty(PropertyName = "b")]
    public OfficePhysician OfficePhysician { get; set; }

    [JsonProperty(PropertyName = "c")]
    public bool IsReplacing { get; set; }

    [JsonIgnore]
    public List<LocalPhysician> LocalPhysicians { get; set; }
}
