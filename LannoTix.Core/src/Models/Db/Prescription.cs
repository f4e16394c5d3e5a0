/*
 * Stores a prescription as a SQLite row and a short-key JSON payload, implementing IPrescription
 * for the billing library. It links a patient, an optional physician and an optional prescriber by
 * id, and carries appointment counts, billing dates, status and place of execution.
 */
using Calnotia.Billing.Interfaces;
using Newtonsoft.Json;
using SQLite;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Enums;
using Calnotia.Billing.Models.Enums;

namespace LannoTix.Core.Models.Db;

/// <summary>
/// The Table attribute makes SQLite store rows in a table named Prescription2 instead of one named
/// after the class.
/// </summary>
[Table("Prescription2")]
public class Prescription : ModelBaseApi, IPrescription
{
    /// <summary>
    /// Not AutoIncrement, so the id must be set before insert and no two rows may share it.
    /// </summary>
    [JsonProperty("a")]
    [PrimaryKey]
    public int Id { get; set; }

    [JsonProperty("b")]
    public DateTime CreationDate { get; set; }

    [JsonProperty("c")]
    public string Title { get; set; }

    [JsonProperty("d")]
    public string Note { get; set; }

    [JsonProperty("e")]
    public int Icons { get; set; }

    [JsonProperty("f")]
    public SlotColor? Color { get; set; }

    [JsonProperty("g")]
    public DateTime? LastAppointmentDate { get; set; }

    [JsonProperty("h")]
    public int AppointmentCount { get; set; }


    [JsonProperty("t")]
    public int LastBilledCheckup { get; set; }


    [JsonProperty("phid")]
    public string? PhysicianId { get; set; }

    [JsonProperty("paid")]
    public int PatientId { get; set; }

    [JsonProperty("psid")]
    public int? PrescriberId { get; set; }

    /// <summary>
    /// Neither stored in SQLite nor marked JsonIgnore. Nothing in this class loads it from
    /// PrescriberId, so it stays null until it is assigned.
    /// </summary>
    [Ignore]
    public IPrescriber Prescriber { get; set; }


    [JsonProperty("i")]
    public DateTime? PrescriptionDate { get; set; }

    [JsonProperty("j")]
    public int? BillReminder { get; set; }

    [JsonProperty("k")]
    public int? AppointmentMax { get; set; }

    [JsonProperty("l")]
    public DateTime? Start { get; set; }

    [JsonProperty("m")]
    public DateTime? End { get; set; }


    [JsonProperty("n")]
    public bool IsBlocked { get; set; }

    [JsonProperty("o")]
    public DateTime? LastBillDate { get; set; }

    [JsonProperty("p")]
    public PrescriptionStatus Status { get; set; }

    [JsonProperty("q")]
    public LieuExecution? Place { get; set; }

    [JsonProperty("r")]
    public string PlaceIdentifier { get; set; }

    [JsonProperty("s")]
    public OriginePrescription? OriginePrescription { get; set; }

    [JsonProperty("u")]
    public string Quotation { get; set; }
}
