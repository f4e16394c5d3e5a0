/*
 * Holds a physician's references, names and replacement flag; Newtonsoft.Json writes them under
 * keys a to f, so properties can be renamed without changing the JSON.
 */
using Newtonsoft.Json;

namespace LannoTix.Core.Models.Sync;

/// <summary>
/// JSON of Physician send to server
/// </summary>
public class LocalPhysician
{
    [JsonProperty(PropertyName = "a")]
    public string RefPS { get; set; }

    [JsonProperty(PropertyName = "b")]
    public int RefPSId { get; set; }

    [JsonProperty(PropertyName = "c")]
    public string LastName { get; set; }

    [JsonProperty(PropertyName = "d")]
    public string FirstName { get; set; }

    [JsonProperty(PropertyName = "e")]
    public string ShortName { get; set; }

    [JsonProperty(PropertyName = "f")]
    public bool IsReplacing { get; set; }

}
