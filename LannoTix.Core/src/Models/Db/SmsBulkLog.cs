/*
 * Records one SMS send batch in a SQLite row and under short JSON keys: when it ran, how many
 * messages went out for how many appointments, whether it failed, and whether it was manual or for
 * the office.
 */
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Core.Models.Db;

public class SmsBulkLog
{
    /// <summary>
    /// SQLite assigns the id on insert and it is never written to JSON. SmsLogItem copies it as
    /// SmsTraceId.
    /// </summary>
    [JsonIgnore]
    [PrimaryKey, AutoIncrement]
    public int Id { get; set; }

    [JsonProperty("a")]
    public DateTime Date { get; set; }

   [JsonProperty("b")]
    public int SmsSent { get; set; }

    [JsonProperty("c")]
    public int AppointmentCount { get; set; }

    [JsonProperty("d")]
    public string Message { get; set; }

    [JsonProperty("e")]
    public bool HasError { get; set; }

    [JsonProperty("f")]
    public bool IsForOffice { get; set; }

    [JsonProperty("g")]
    public SmsType Type { get; set; }

    [JsonProperty("h")]
    public bool IsManual { get; set; }

    [JsonProperty("i")]
    public DateTime CalendarDate { get; set; }

    [JsonProperty("j")]
    public string? PhysicianName { get; set; }

    [JsonProperty("k")]
    public string? PhysicianId { get; set; }

    [JsonProperty("l")]
    public string? Text { get; set; }
}
