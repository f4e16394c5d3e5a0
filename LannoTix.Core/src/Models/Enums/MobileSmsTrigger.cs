namespace LannoTix.Core.Models.Enums;

/// <summary>
/// Value 2 is skipped, so Today is 3 and the members after it are 4 to 6.
/// OnNewRdv is the name SyncService gives the trigger it lets send from 8:00: the day before from 8h.
/// </summary>
public enum MobileSmsTrigger
{
    LaunchTheDayBeforeAt19,
    LaunchThe2DaysBeforeAt19,
    Today = 3,
    LaunchTheDayBeforeFrom8,
    LaunchThe3DaysBeforeAt19,
    OnNewRdv = LaunchTheDayBeforeFrom8,
    Daily10And17,
}
