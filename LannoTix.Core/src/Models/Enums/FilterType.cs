/*
 * Filter kinds: Motive 0, TimeTable 1, PatientQueue 2.
 */
namespace LannoTix.Core.Models.Enums;

public enum FilterType
{
    Motive,
    TimeTable,
    PatientQueue,
}
