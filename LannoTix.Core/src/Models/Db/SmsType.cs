/*
 * SMS kinds; Unknown comes last with value 4, so the zero default is Reminder, not Unknown.
 */
namespace LannoTix.Core.Models.Db;

public enum SmsType
{
    Reminder,
    ByDay,
    AllPatients,
    Summary,
    Unknown
}
