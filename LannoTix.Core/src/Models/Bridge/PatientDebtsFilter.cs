using Newtonsoft.Json;

namespace LannoTix.Core.Models.Bridge;

/// <summary>
/// Filter sent with a debts request; only the sort order is carried.
/// </summary>
public class PatientDebtsFilter
{
    /// <summary>
    /// Order by, NextAppointment or LastAppointment
    /// </summary>
    [JsonProperty(PropertyName = "a")]
    public PatientDebtsOrder Order { get; set; }
}
