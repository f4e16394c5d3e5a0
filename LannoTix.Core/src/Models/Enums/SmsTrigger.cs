/*
 * SMS send timings, Launch30MinBefore 0 through LaunchThe2DaysBeforeAt19 5.
 */
namespace LannoTix.Core.Models.Enums;

public enum SmsTrigger
{
    Launch30MinBefore,
    Launch1HBefore,
    Launch1H30MinBefore,
    LaunchAt8,
    LaunchTheDayBeforeAt19,
    LaunchThe2DaysBeforeAt19
}
