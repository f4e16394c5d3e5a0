/*
 * Appointment motive belonging to an office, serialized by Json.NET under short keys and mapped by
 * sqlite-net; its asset relations travel in JSON only.
 */
using Newtonsoft.Json;
using System;
using LannoTix.Core.Models.Enums;
using SQLite;
using System.Collections.Generic;

namespace LannoTix.Core.Models.Db;

public class Motive
{
    [JsonProperty(PropertyName = "a")]
    public int Id { get; set; }

    [JsonProperty(PropertyName = "b")]
    public int OfficeId { get; set; }

    [JsonProperty(PropertyName = "c")]
    public string Title { get; set; }

    [JsonProperty(PropertyName = "d")]
    public SlotColor SlotColor { get; set; }


    /// <summary>
    /// Liste des relations avec les ressources pour ce motif
    /// </summary>
    [JsonProperty(PropertyName = "e")]
    [Ignore]
    public IEnumerable<MotiveAssetRelation> AssetsInRelation { get; set; }

    

    [JsonProperty(PropertyName = "id")]
    public bool IsDeleted { get; set; }

    [JsonProperty(PropertyName = "ud")] 
    public bool UseDuration { get; set; }
    /// <summary>
    /// Duration is stored and serialized whatever UseDuration says; nothing in this class links the
    /// two.
    /// </summary>
    [JsonProperty(PropertyName = "du")]
    public int Duration { get; set; }


    [JsonProperty(PropertyName = "lmd")]
    public DateTime LastModificationDate { get; set; }
    
    /// <summary>
    /// Nullable, so a motive can have no group.
    /// </summary>
    [JsonProperty(PropertyName = "mgid")]
    public int? MotiveGroupId { get; set; }
}
