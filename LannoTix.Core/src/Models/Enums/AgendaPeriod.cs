/*
 * Agenda display periods; OpenWeek is 0 and therefore the default.
 */
namespace LannoTix.Core.Models.Enums
{
    public enum AgendaPeriod
    {
        OpenWeek,
        Day,
        Week,
        Week6Days
    }
}
