/*
 * Weekdays valued like System.DayOfWeek, Sunday 0 to Saturday 6, plus All as 7.
 */
namespace LannoTix.Core.Models.Enums;

public enum DayFilter
{
    Sunday,
    Monday,
    Tuesday,
    Wednesday,
    Thursday,
    Friday,
    Saturday,
    All
}
