namespace LannoTix.Core.Models.Enums;

/// <summary>
/// Value 2 is skipped, so Today is 3 and the members after it are 4 to 7.
/// </summary>
public enum MobileSmsTrigger
{
    LaunchTheDayBeforeAt19,
    LaunchThe2DaysBeforeAt19,
    Today = 3,
    LaunchTheDayBeforeFrom8,
    LaunchThe3DaysBeforeAt19,
    OnNewRdv,
    Daily10And17,
}
