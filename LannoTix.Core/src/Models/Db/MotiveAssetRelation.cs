/*
 * Links an asset to a motive by id, with a MustBeAvailable flag; used for JSON only.
 */
using Newtonsoft.Json;
namespace LannoTix.Core.Models.Db;

public class MotiveAssetRelation
{
    [JsonProperty(PropertyName = "a")]
    public int AssetId { get; set; }
    
    [JsonProperty(PropertyName = "b")]
    public int MotiveId { get; set; }

    [JsonProperty(PropertyName = "c")]
    public bool MustBeAvailable { get; set; }
}
