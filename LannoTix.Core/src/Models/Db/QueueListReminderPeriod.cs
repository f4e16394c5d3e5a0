/*
 * Reminder intervals for the queue list; None is 0, the default value.
 */
namespace LannoTix.Core.Models.Db;

public enum QueueListReminderPeriod
{
    None,
    EveryWeek,
    Every2Weeks,
    Every3Weeks,
    EveryMonth,
    Every6Weeks,
}
