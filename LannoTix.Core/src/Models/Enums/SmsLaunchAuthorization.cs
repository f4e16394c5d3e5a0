/*
 * SMS sending permission levels; ForAllPatients is 0, the default value.
 */
namespace LannoTix.Core.Models.Enums;

public enum SmsLaunchAuthorization
{
    ForAllPatients,
    ForAuthorizedPatientOnly,
    Blocked
}
