/*
 * Resource record belonging to an office, mapped by sqlite-net with Id as its primary key and
 * serialized by Json.NET under short keys.
 */
using Newtonsoft.Json;
using System;
using LannoTix.Core.Models.Enums;
using SQLite;

namespace LannoTix.Core.Models.Db;

public class Asset
{
    /// <summary>
    /// Primary key with no AutoIncrement attribute, so the Id the record is given is used as the
    /// row key.
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    [PrimaryKey]
    public int Id { get; set; }

    [JsonProperty(PropertyName = "b")]
    public int OfficeId { get; set; }

    [JsonProperty(PropertyName = "c")]
    public string Name { get; set; }

    [JsonProperty(PropertyName = "d")]
    public bool IsIdle { get; set; }

    [JsonProperty(PropertyName = "e")]
    public SlotColor SlotColor { get; set; }

    [JsonProperty(PropertyName = "f")]
    public int DisplayPriority { get; set; }

    [JsonProperty(PropertyName = "id")]
        
    public bool IsDeleted { get; set; }

    [JsonProperty(PropertyName = "lmd")]
    public DateTime LastModificationDate { get; set; }
    /// <summary>
    /// ManyAssets and AssetCount are plain stored values; nothing here derives one from the other.
    /// </summary>
    [JsonProperty(PropertyName = "ma")]
    public bool ManyAssets { get; set; }
    [JsonProperty(PropertyName = "ac")]
    public int AssetCount { get; set; }
}
