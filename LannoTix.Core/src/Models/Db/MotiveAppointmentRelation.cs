/*
 * Links a motive to an appointment by their ids.
 */
using System;
using LannoTix.Core.Models.Enums;
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Core.Models.Db;

public class MotiveAppointmentRelation
{
    [JsonIgnore]
    public int Id { get; set; }
    
    [JsonProperty(PropertyName = "a")]
    public DateTime CreationDate { get; set; }

    /// <summary>
    /// Indexed so that finding the motives of one appointment does not scan the whole table.
    /// </summary>
    [JsonProperty(PropertyName = "b")]
    [Indexed]
    public int AppointmentId { get; set; }

    [JsonProperty(PropertyName = "c")]
    public int MotiveId { get; set; }
    
    /// <summary>
    /// Color and Motive are neither stored nor serialized, and stay at their defaults until set in
    /// memory.
    /// </summary>
    [Ignore]
    [JsonIgnore]
    public SlotColor Color { get; set; }
    
    [Ignore]
    [JsonIgnore]
    public Motive Motive { get; set; }
}
