/*
 * Holds one patient's link to one physician. It is read from the API through short JSON keys and
 * stored as a SQLite row keyed by a patient-physician string. The navigation objects, queue
 * filters and display fields are marked Ignore, so they live only in memory or in JSON.
 * SetPhysicianInfo fills the display name and color from a physician list, and FilterString
 * formats the start-hour window for display.
 */
using Mobile.Core.Helpers;
using Mobile.Core.Interfaces;
using LannoTix.Core.Models.Api;
using LannoTix.Core.Models.Enums;
using Newtonsoft.Json;
using SQLite;

namespace LannoTix.Core.Models.Db;

public class PhysicianPatientRelation : ModelBaseApi
{
    private string _toBeKey;

    /// <summary>
    /// Resolves the date service from the MobileUnity container, so it must be registered before
    /// any instance is built, including during JSON deserialization. .Date drops the time of day,
    /// and an "ar" value in the JSON later overwrites this default.
    /// </summary>
    public PhysicianPatientRelation() => StartDate = MobileUnity.Resolve<IDateTimeService>().Now.Date;

    /// <summary>
    /// Composite key built on first read and then cached: PatientId 42 and PhysicianId "abc" give
    /// "42-abc". Set both ids before reading it, since later changes to them are not reflected; the
    /// setter lets a stored key replace the computed one.
    /// </summary>
    [PrimaryKey]
    [JsonIgnore]
    public string ToBeKey { get => _toBeKey ??= $"{PatientId}-{PhysicianId}"; set => _toBeKey = value; }


    [JsonProperty("id")]
    public int Id { get; set; }

    [JsonProperty("phid")]
    public string PhysicianId { get; set; }

    [JsonProperty("ar")]
    public DateTime? StartDate { get; set; }

    [JsonIgnore]
    [Ignore]
    public virtual Physician Physician { get; set; }

    [JsonProperty("paid")]
    public int PatientId { get; set; }

    [JsonProperty("pa")]
    [Ignore]
    public virtual Patient Patient { get; set; }

    [JsonProperty("iq")]
    public bool IsOnQueue { get; set; }

    [JsonProperty("qd")]
    public DateTime? QueueDate { get; set; }

    [JsonProperty("iqh")]
    public bool IsFirstQueue { get; set; }

    [JsonProperty("ipb")]
    public bool IsPatientBlocked { get; set; }

    [JsonProperty("iac")]
    public bool IsRdvAutomaticallyConfirmed { get; set; }

    [JsonProperty("bp")]
    public bool BillReminder { get; set; }

    [JsonProperty("m")]
    public string Motive { get; set; }

    [JsonProperty("o")]
    public string Goal { get; set; }

    [JsonProperty("amw")]
    public int AppointmentMaxInAWeek { get; set; }

    [JsonProperty("amt")]
    public int AppointmentMaxToTake { get; set; }

    [JsonProperty("a")]
    public bool IsArchived { get; set; }

    [JsonProperty("rcd")]
    public DateTime RelationshipCreationDate { get; private set; }

    [JsonProperty("la")]
    public DateTime LastActivity { get; set; }

    [JsonProperty("s")]
    public bool SendSms { get; set; }

    [JsonProperty("fs")]
    public bool FilterSlots { get; set; }

    [JsonProperty("sh")]
    public int StartHour { get; set; }

    [JsonProperty("sa")]
    public int StartMinute { get; set; }

    [JsonProperty("eh")]
    public int EndHour { get; set; }

    [JsonProperty("em")]
    public int EndMinute { get; set; }

    [JsonProperty("li")]
    public int LocalId { get; set; }

    [JsonProperty("lrf")]
    public string LocalRef { get; set; }

    [JsonProperty("llmd")]
    public DateTime? LocalModificationDateTime { get; set; }

    [JsonProperty("fad")]
    public DateTime? ForceActiveDate { get; set; }

    [JsonProperty("qf")]
    [Ignore]
    public List<WeekDayFilter> QueueFilters { get; set; }

    [JsonProperty("qm")]
    public string QueueMotive { get; set; }

    [JsonProperty("qwtc")]
    public string QueueWhenToCall { get; set; }

    [JsonProperty("lqc")]
    public DateTime? LastQueueConfirmation { get; set; }

    [JsonProperty("iah")]
    public bool IsAtHome { get; set; }

    [JsonProperty("qiu")]
    public bool IsUrgent { get; set; }

    [JsonProperty("ioa")]
    public bool IsOnAlert { get; set; }

    [JsonProperty("i")]
    public int Icons { get; set; }

    /// <summary>
    /// Looks up the physician by PhysicianId. A null list or no match leaves PhysicianName and
    /// PhysicianColor untouched; otherwise the name is built last name first, separated by a space.
    /// </summary>
    public void SetPhysicianInfo(List<OfficePhysician> physicians)
    {
        OfficePhysician phy = physicians?.FirstOrDefault(x => x.Id == PhysicianId);
        if (phy == null)
            return;

        PhysicianName = phy.LastName + " " + phy.FirstName;
        PhysicianColor = phy.PhysicianColor;
    }

    [JsonIgnore]
    [Ignore]
    public string PhysicianName { get; set; }

    [JsonIgnore]
    [Ignore]
    public SlotColor PhysicianColor { get; set; }

    /// <summary>
    /// Hours print as they are and minutes are padded to two digits. StartHour 8, StartMinute 5,
    /// EndHour 17 and EndMinute 0 give 8:05 and 17:00 in the text.
    /// </summary>
    [JsonIgnore]
    [Ignore]
    public string FilterString => $"Commençant entre {StartHour}:{StartMinute:00} et {EndHour}:{EndMinute:00}";
}
